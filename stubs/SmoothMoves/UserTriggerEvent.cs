// Stand-in for SmoothMoves' UserTriggerEvent: what a user trigger hands to the delegates registered
// on a BoneAnimation.
namespace SmoothMoves
{
	public class UserTriggerEvent
	{
		public BoneAnimation boneAnimation;
		public string animationName;

		public UserTriggerEvent(BoneAnimation boneAnimation, string animationName)
		{
			this.boneAnimation = boneAnimation;
			this.animationName = animationName;
		}
	}
}
