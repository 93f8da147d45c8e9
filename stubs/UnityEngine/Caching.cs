// Stand-in for Unity's Caching: the asset-bundle cache of the player; it holds nothing here.
namespace UnityEngine
{
	public sealed class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}
}
