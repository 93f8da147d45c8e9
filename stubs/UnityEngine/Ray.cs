// Stand-in for Unity's Ray and RaycastHit: a ray (origin, direction) and what a ray cast hit.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 _origin;
		Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		/// <summary>
		/// These are read-only here, while Unity's Ray also lets origin and direction be set.
		/// </summary>
		public Vector3 origin { get { return _origin; } }
		public Vector3 direction { get { return _direction; } }

		public Vector3 GetPoint(float distance)
		{
			return _origin + _direction * distance;
		}

		public override string ToString()
		{
			return string.Format("Origin: {0}, Dir: {1}", _origin, _direction);
		}
	}

	public struct RaycastHit
	{
		Vector3 _point;
		Collider _collider;

		internal RaycastHit(Vector3 point, Collider collider)
		{
			_point = point;
			_collider = collider;
		}

		public Vector3 point { get { return _point; } set { _point = value; } }
		public Collider collider { get { return _collider; } }
	}
}
