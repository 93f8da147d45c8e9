// Stand-in for Unity's Transform: the parent/children tree and the local position, rotation and scale; world
// values are computed through the parents (world position = parent.TransformPoint(localPosition)). Plain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition = Vector3.zero;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		// ---- tree ----

		/// Setting keeps the world position, rotation and scale, as Unity does.
		public Transform parent
		{
			get { return _parent; }
			set { SetParentKeepWorld(value); }
		}

		void SetParentKeepWorld(Transform value)
		{
			if ((object)value == (object)_parent) {
				return;
			}
			if ((object)value != null && (value == this || value.IsChildOf(this))) {
				Debug.LogError("Cannot make " + name + " a child of its own descendant " + value.name);
				return;
			}
			GameObject go = _gameObject;
			if (go != null && (object)value != null && go._isAsset != value._gameObject._isAsset) {
				// A prefab asset and the scene stay apart (Unity refuses this too).
				Debug.LogError("Setting the parent of a transform which resides in a prefab is disabled (" + name + ")");
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			AttachRaw(value);
			if (value == null) {
				_localPosition = worldPosition;
				_localRotation = worldRotation;
				_localScale = worldScale;
			} else {
				_localPosition = value.InverseTransformPoint(worldPosition);
				_localRotation = Quaternion.Inverse(value.rotation) * worldRotation;
				Vector3 ps = value.lossyScale;
				_localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			if (go != null && !go._destroyed) {
				GameObject.SyncTree(go);
			}
		}

		/// Links the parent without touching the local values or the life cycle.
		internal void AttachRaw(Transform value)
		{
			if (_parent != null) {
				_parent._children.Remove(this);
			}
			_parent = value;
			if (value != null) {
				value._children.Add(this);
			}
		}

		internal void CopyLocal(Transform src)
		{
			_localPosition = src._localPosition;
			_localRotation = src._localRotation;
			_localScale = src._localScale;
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null) {
					t = t._parent;
				}
				return t;
			}
		}

		public int childCount { get { return _children.Count; } }

		public int GetChildCount()
		{
			return _children.Count;
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= _children.Count) {
				throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
			}
			return _children[index];
		}

		internal bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t._parent) {
				if ((object)t == (object)parent) {
					return true;
				}
			}
			return false;
		}

		/// A child by name or by path ("A/B"); a placeholder makes the missing ones.
		public Transform Find(string name)
		{
			if (name == null) {
				return null;
			}
			Transform t = this;
			foreach (string part in name.Split('/')) {
				if (part.Length == 0) {
					continue;
				}
				// ".." steps up to the parent, as Unity's Find does.
				if (part == "..") {
					t = t._parent;
					if (t == null) {
						return null;
					}
					continue;
				}
				Transform next = null;
				foreach (Transform c in t._children) {
					if (!c._destroyed && c._gameObject.name == part) {
						next = c;
						break;
					}
				}
				if (next == null && t._gameObject._isPlaceholder && !t._gameObject._destroyed) {
					next = Placeholders.NewChild(t._gameObject, part).transform;
				}
				if (next == null) {
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			// A copy, so children may be moved or destroyed while enumerating.
			return _children.ToArray().GetEnumerator();
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// World scale, ignoring the skew that rotated parents give (as Unity's is approximate too).
		internal Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		/// A point from local space to world space.
		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		/// A point from world space to local space.
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
		}

		/// Moves along the object's own axes (Unity's default, Space.Self).
		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		/// Turns about the object's own axes (Unity's default, Space.Self).
		public void Rotate(Vector3 eulerAngles)
		{
			_localRotation = _localRotation * Quaternion.Euler(eulerAngles);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z));
		}
	}
}
