// Stand-in for Unity's physics queries: there is no physics world. Physics.Raycast hits nothing;
// LayerMask knows Unity's built-in layer names and gives each other name its own user layer.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> _layers = new Dictionary<string, int>();
		static int _nextUserLayer;

		// The project's layer table is not here: a user layer name gets the next free layer from 8
		// on, the same one every time it is asked.
		public static int NameToLayer(string layerName)
		{
			if (layerName == null) return -1;
			if (_layers.Count == 0) ResetStatics();
			int layer;
			if (!_layers.TryGetValue(layerName, out layer)) {
				if (_nextUserLayer > 31) return -1;
				layer = _nextUserLayer++;
				_layers[layerName] = layer;
			}
			return layer;
		}

		internal static void ResetStatics()
		{
			_layers.Clear();
			_layers["Default"] = 0;
			_layers["TransparentFX"] = 1;
			_layers["Ignore Raycast"] = 2;
			_layers["Water"] = 4;
			_nextUserLayer = 8;
		}
	}
}
