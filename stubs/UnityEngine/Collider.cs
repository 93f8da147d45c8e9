// Stand-in for Unity's colliders (Collider, BoxCollider): no physics world; a collider keeps its
// box and answers a ray cast against itself (Collider.Raycast) with plain geometry.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 _center = Vector3.zero;
		Vector3 _size = Vector3.one;

		public Vector3 center
		{
			get { return _center; }
			set { _center = value; }
		}

		public Vector3 size
		{
			get { return _size; }
			set { _size = value; }
		}

		// Unity 3.x: half the size.
		public Vector3 extents
		{
			get { return _size * 0.5f; }
			set { _size = value * 2f; }
		}

		// The ray is taken into the collider's own space and tested against the box (slab test).
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;

			Transform t = transform;
			Vector3 origin = t.InverseTransformPoint(ray.origin);
			Vector3 along = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
			Vector3 min = _center - _size * 0.5f;
			Vector3 max = _center + _size * 0.5f;

			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			int enterAxis = -1;
			for (int axis = 0; axis < 3; axis++) {
				float o = origin[axis];
				float d = along[axis];
				if (Mathf.Abs(d) < 1E-12f) {
					if (o < min[axis] || o > max[axis]) return false;
					continue;
				}
				float t1 = (min[axis] - o) / d;
				float t2 = (max[axis] - o) / d;
				if (t1 > t2) {
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > enter) {
					enter = t1;
					enterAxis = axis;
				}
				if (t2 < exit) exit = t2;
				if (enter > exit) return false;
			}
			// A ray starting inside the box does not hit it, as in Unity.
			if (enter < 0f || enterAxis < 0) return false;

			if (enter > distance) return false;

			hitInfo = new RaycastHit(ray.GetPoint(enter), this);
			return true;
		}
	}
}
