// Stand-in for Unity's Resources: the project's resources do not exist here, so a load gives a blank
// placeholder (the same one for the same path); there is no asset memory to free, so unloading is done at once.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		/// A placeholder prefab (the type of a resource loaded without a type is not known).
		public static Object Load(string path)
		{
			Object asset;
			if (!_loaded.TryGetValue(path, out asset) || asset == null) {
				asset = Placeholders.Load(path, null);
				_loaded[path] = asset;
			}
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { _isDone = true };
		}

		internal static void ResetStatics()
		{
			_loaded.Clear();
		}
	}
}
