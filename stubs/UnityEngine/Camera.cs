// Stand-in for Unity's Camera: draws nothing; keeps its settings and converts between screen,
// viewport and world points with plain orthographic or perspective math from its transform.
// Camera.main is the first enabled camera tagged "MainCamera", else the first enabled camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> _cameras = new List<Camera>();

		const float FieldOfView = 60f;
		const float NearClipPlane = 0.3f;

		// A camera starts orthographic with size 1, as NGUI's UI cameras are set up.
		bool _orthographic = true;
		float _orthographicSize = 1f;
		float _farClipPlane = 1000f;
		Rect _rect = new Rect(0f, 0f, 1f, 1f);
		TransparencySortMode _transparencySortMode = TransparencySortMode.Default;

		public Camera()
		{
			_cameras.Add(this);
		}

		public static Camera main
		{
			get
			{
				Camera first = null;
				_cameras.RemoveAll(c => c == null);
				foreach (Camera c in _cameras) {
					if (!c.enabled || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		// Unity 3.x name of Camera.main.
		public static Camera mainCamera { get { return main; } }

		// Unity 3.x name of orthographic.
		public bool isOrthoGraphic
		{
			get { return _orthographic; }
			set { _orthographic = value; }
		}

		public float orthographicSize
		{
			get { return _orthographicSize; }
			set { _orthographicSize = value; }
		}

		public float farClipPlane
		{
			get { return _farClipPlane; }
			set { _farClipPlane = value; }
		}

		public Rect rect
		{
			get { return _rect; }
			set { _rect = value; }
		}

		Rect pixelRect
		{
			get { return new Rect(_rect.x * Screen.width, _rect.y * Screen.height, _rect.width * Screen.width, _rect.height * Screen.height); }
		}

		float aspect
		{
			get
			{
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		public TransparencySortMode transparencySortMode
		{
			get { return _transparencySortMode; }
			set { _transparencySortMode = value; }
		}

		Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		// z of the viewport point is the distance in front of the camera.
		Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfSize(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfSize(local.z);
			float vx = half.x != 0f ? local.x / half.x * 0.5f + 0.5f : 0.5f;
			float vy = half.y != 0f ? local.y / half.y * 0.5f + 0.5f : 0.5f;
			return new Vector3(vx, vy, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 viewport = ScreenToViewportPoint(position);
			if (_orthographic) {
				viewport.z = NearClipPlane;
				return new Ray(ViewportToWorldPoint(viewport), transform.rotation * Vector3.forward);
			}
			viewport.z = 1f;
			Vector3 through = ViewportToWorldPoint(viewport);
			return new Ray(transform.position, through - transform.position);
		}

		internal static void ResetStatics()
		{
			_cameras.Clear();
		}

		// Half the width and height of the view at distance z in front of the camera.
		Vector2 HalfSize(float z)
		{
			float halfHeight = _orthographic ? _orthographicSize : z * (float)Math.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfHeight * aspect, halfHeight);
		}
	}
}
