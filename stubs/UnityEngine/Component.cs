// Stand-in for Unity's Component and Behaviour: a part of a GameObject; the shortcuts to the GameObject's
// other components and messages; Behaviour's enabled flag (OnEnable/OnDisable on change). Plain.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] static GameObject _constructingOwner;

		internal GameObject _gameObject;

		public Component()
		{
			_gameObject = _constructingOwner;
		}

		/// Makes a component of that type for the owner (the owner is known during the constructor already).
		internal static Component Create(Type type, GameObject owner)
		{
			GameObject previous = _constructingOwner;
			_constructingOwner = owner;
			try {
				Component c = (Component)Activator.CreateInstance(type, true);
				c._gameObject = owner;
				return c;
			} catch (TargetInvocationException ex) {
				Debug.LogException(ex.InnerException ?? ex);
				return null;
			} catch (Exception ex) {
				Debug.LogException(ex);
				return null;
			} finally {
				_constructingOwner = previous;
			}
		}

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }

		internal override string GetName() { return _gameObject == null ? string.Empty : _gameObject.name; }
		internal override void SetName(string value) { if (_gameObject != null) { _gameObject.name = value; } }

		public string tag
		{
			get { return _gameObject.tag; }
			set { _gameObject.tag = value; }
		}

		/// Brings the component in line with its GameObject's active state (life-cycle calls for scripts).
		internal virtual void SyncState()
		{
		}

		internal override void DestroyNow()
		{
			if (_destroyed) {
				return;
			}
			_destroyed = true;
			if (_gameObject != null) {
				_gameObject._components.Remove(this);
			}
		}

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		// Shortcut properties of Unity 4 (GetComponent of that type).
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) {
					return;
				}
				_enabled = value;
				if (!_destroyed) {
					SyncState();
				}
			}
		}

		internal void SetEnabledFlag(bool value)
		{
			_enabled = value;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}
}
