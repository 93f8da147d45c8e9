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

		// The ray is tested against the box in the world, along the box's own axes and its scaled sizes (slab test): a box
		// scaled flat (a scale of 0 on an axis, as a Vector2 scale gives) is still hit across, as in Unity.
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;

			Transform t = transform;
			Quaternion rotation = t.rotation;
			Vector3 scale = t.lossyScale;
			Vector3 centre = t.TransformPoint(_center);
			Vector3 origin = Vector3.zero;
			Vector3 along = Vector3.zero;
			Vector3 max = Vector3.zero;
			for (int axis = 0; axis < 3; axis++) {
				Vector3 unit = Vector3.zero;
				unit[axis] = 1f;
				Vector3 direction = rotation * unit;
				origin[axis] = Vector3.Dot(ray.origin - centre, direction);
				along[axis] = Vector3.Dot(ray.direction, direction);
				max[axis] = Mathf.Abs(_size[axis] * scale[axis]) * 0.5f;
			}
			Vector3 min = max * -1f;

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
