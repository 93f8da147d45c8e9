// Stand-in for Unity's UnityEngine.Object: the base of everything the engine keeps (objects, components,
// assets). Keeps Unity's rule that a destroyed object compares equal to null; Destroy, Instantiate and the
// Find helpers. Plain, not a rebuilt engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int _nextInstanceId = 1;
		static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();

		int _instanceId;
		string _name;
		internal bool _destroyed;
		internal bool _destroyPending;

		public Object()
		{
			_instanceId = _nextInstanceId++;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return _name ?? string.Empty; }
		internal virtual void SetName(string value) { _name = value; }

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null) {
				return false;
			}
			return CompareObjects(this, o);
		}

		static bool CompareObjects(Object a, Object b)
		{
			bool aNull = (object)a == null;
			bool bNull = (object)b == null;
			if (aNull && bNull) {
				return true;
			}
			if (bNull) {
				return a._destroyed;
			}
			if (aNull) {
				return b._destroyed;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return CompareObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareObjects(x, y); }
		public static implicit operator bool(Object exists) { return !CompareObjects(exists, null); }

		// ---- destroying ----

		/// Destroys the object after the frame's Update loop, before LateUpdate (or t seconds later); asked for later in the frame, at its end. A GameObject takes its children and components along.
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj == null) {
				return;
			}
			if (obj is Transform) {
				Debug.LogError("Destroying the Transform component is not allowed: destroy the GameObject instead (" + obj.name + ")");
				return;
			}
			_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
			if (t <= 0f) {
				obj._destroyPending = true;
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null) {
				return;
			}
			if (obj is Transform) {
				Debug.LogError("Destroying the Transform component is not allowed: destroy the GameObject instead (" + obj.name + ")");
				return;
			}
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			_destroyed = true;
		}

		/// Runs the destroys that are due (end of frame).
		internal static void RunPendingDestroys()
		{
			if (_pendingDestroys.Count == 0) {
				return;
			}
			float now = Time.time;
			List<Object> due = new List<Object>();
			for (int i = 0; i < _pendingDestroys.Count; i++) {
				if (_pendingDestroys[i].Value <= now + Time.epsilon) {
					due.Add(_pendingDestroys[i].Key);
					_pendingDestroys.RemoveAt(i);
					i--;
				}
			}
			foreach (Object o in due) {
				if (!o._destroyed) {
					o.DestroyNow();
				}
			}
		}

		internal static void ResetStatics()
		{
			_pendingDestroys.Clear();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) {
				go = ((Component)target).gameObject;
			}
			if (go != null) {
				go.transform.root.gameObject._dontDestroyOnLoad = true;
			}
		}

		// ---- instantiating ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, true, position, rotation);
		}

		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy._instanceId = _nextInstanceId++;
			copy._destroyPending = false;
			copy._name = GetName() + "(Clone)";
			return copy;
		}

		// ---- finding ----

		/// The first component of that type on an active GameObject (creation order).
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in GameObject.sceneObjects) {
				if (!go.activeInHierarchy) {
					continue;
				}
				if (type.IsAssignableFrom(typeof(GameObject))) {
					return go;
				}
				foreach (Component c in go._components) {
					if (!c._destroyed && type.IsInstanceOfType(c)) {
						return c;
					}
				}
			}
			return null;
		}
	}
}
