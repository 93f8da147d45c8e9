using UnityEngine;

/// <summary>
/// On click, tells its listeners (onTriggerHandler) and then plays the target's clip through
/// TDActiveAnimation; by default the way the game's panels slide in (reverse, activating the
/// target, hiding it after its forward play). When the clip ends, callWhenFinished is sent to eventReceiver,
/// as NGUI's UIButtonPlayAnimation does (the gacha's buttons release their input block so).
/// </summary>
public class TDButtonPlayAnimation : MonoBehaviour
{
	public delegate void OnTrigger(TDButtonPlayAnimation anim);

	public Animation target;
	public string clipName;
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Reverse;
	public AnimationOrTween.EnableCondition ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
	public AnimationOrTween.DisableCondition disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterForward;
	public GameObject eventReceiver;
	public string callWhenFinished;

	/// <summary>
	/// Called before the clip plays, so a listener can fill the target in before it shows.
	/// </summary>
	public event OnTrigger onTriggerHandler;

	void OnClick()
	{
		if (!enabled) return;
		if (onTriggerHandler != null) onTriggerHandler(this);
		if (target != null)
		{
			TDActiveAnimation anim = TDActiveAnimation.Play(target, clipName, playDirection, ifDisabledOnPlay, disableWhenFinished);
			if (anim != null && eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				anim.onFinished = OnFinished;
			}
		}
	}

	void OnFinished(TDActiveAnimation anim)
	{
		if (eventReceiver != null)
		{
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
	}
}
