// Stand-in for Unity's physics queries: there is no physics world. Physics.Raycast tests the ray against
// each active collider of the scene (Collider.Raycast) on the layers asked for and gives the nearest hit;
// LayerMask knows Unity's built-in layer names and gives each other name its own user layer.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Physics
	{
		// Unity's default mask: every layer but "Ignore Raycast".
		const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float nearest = distance;
			foreach (GameObject go in GameObject.sceneObjects.ToArray()) {
				if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) {
					continue;
				}
				foreach (Collider collider in go.GetComponents<Collider>()) {
					RaycastHit hit;
					if (collider.Raycast(ray, out hit, nearest)) {
						float along = Vector3.Distance(ray.origin, hit.point);
						if (!found || along < nearest) {
							nearest = along;
							hitInfo = hit;
							found = true;
						}
					}
				}
			}
			return found;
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
