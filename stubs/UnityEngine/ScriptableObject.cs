// Stand-in for Unity's ScriptableObject: a data asset object (not on any GameObject).
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
		}
	}
}
