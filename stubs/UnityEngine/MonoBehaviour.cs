// Stand-in for Unity's MonoBehaviour: the script base. Runs the script's life-cycle methods found by
// reflection (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines and Invoke. Plain.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _awakeQueued;
		internal bool _enableCalled;
		internal bool _started;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		ScriptMethods _methods;
		bool _useGUILayout = true;

		/// Kept only (no GUI is drawn).
		public bool useGUILayout
		{
			get { return _useGUILayout; }
			set { _useGUILayout = value; }
		}

		internal ScriptMethods methods
		{
			get
			{
				if (_methods == null) {
					_methods = ScriptMethods.Get(GetType());
				}
				return _methods;
			}
		}

		internal override void SyncState()
		{
			GameObject go = _gameObject;
			if (_destroyed || go == null) {
				return;
			}
			bool active = go.activeInHierarchy;
			if (active && !_awoken) {
				if (UnityHost.isBuildingLevel) {
					// A level's objects all exist (and their fields are set) before the first Awake, as a loaded scene.
					if (!_awakeQueued) {
						_awakeQueued = true;
						UnityHost.QueueAwake(this);
					}
					return;
				}
				_awoken = true;
				UnityHost.SafeInvoke(methods.awake, this, null);
				if (_destroyed) {
					return;
				}
				active = go.activeInHierarchy;
			}
			bool want = _awoken && active && enabled;
			if (want && !_enableCalled) {
				_enableCalled = true;
				UnityHost.Enlist(this);
				UnityHost.SafeInvoke(methods.onEnable, this, null);
			} else if (!want && _enableCalled) {
				_enableCalled = false;
				UnityHost.SafeInvoke(methods.onDisable, this, null);
			}
			if (!go.activeInHierarchy && _coroutines.Count > 0) {
				// Unity stops the coroutines of a deactivated object (not of a disabled script).
				StopAllCoroutines();
			}
		}

		internal override void DestroyNow()
		{
			if (_destroyed) {
				return;
			}
			if (_enableCalled) {
				_enableCalled = false;
				UnityHost.SafeInvoke(methods.onDisable, this, null);
			}
			StopAllCoroutines();
			Invoker.CancelAll(this);
			if (_awoken) {
				UnityHost.SafeInvoke(methods.onDestroy, this, null);
			}
			base.DestroyNow();
		}

		internal void RunStart()
		{
			_started = true;
			object result = UnityHost.SafeInvoke(methods.start, this, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null) {
				StartCoroutineNamed(routine, "Start");
			}
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutineNamed(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutine(methodName, value, true);
		}

		Coroutine StartCoroutine(string methodName, object value, bool hasValue)
		{
			MethodInfo chosen = null;
			foreach (MethodInfo m in Messages.Find(GetType(), methodName)) {
				if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
					continue;
				}
				int n = m.GetParameters().Length;
				if ((n == 1 && hasValue) || n == 0) {
					chosen = m;
					if (n == 1 || !hasValue) {
						break;
					}
				}
			}
			if (chosen == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started! (" + GetType().Name + ")");
				return null;
			}
			object[] args = chosen.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine = UnityHost.SafeInvoke(chosen, this, args) as IEnumerator;
			if (routine == null) {
				return null;
			}
			return StartCoroutineNamed(routine, methodName);
		}

		internal Coroutine StartCoroutineNamed(IEnumerator routine, string name)
		{
			if (routine == null) {
				return null;
			}
			if (_destroyed || _gameObject == null || !_gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive! (" + GetType().Name + " on " + this.name + ")");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, name);
			_coroutines.Add(co);
			Coroutine.Begin(co);
			return co;
		}

		/// Stops the coroutines started by that method name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in _coroutines.ToArray()) {
				if (co._name == methodName) {
					co.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in _coroutines.ToArray()) {
				co.Stop();
			}
			_coroutines.Clear();
		}

		// ---- invoke ----

		public void Invoke(string methodName, float time)
		{
			Invoker.Add(this, methodName, time);
		}

		public bool IsInvoking(string methodName)
		{
			return Invoker.IsInvoking(this, methodName);
		}
	}

	/// The life-cycle methods of a script type (any visibility, inherited too, no parameters).
	internal sealed class ScriptMethods
	{
		static readonly Dictionary<Type, ScriptMethods> _cache = new Dictionary<Type, ScriptMethods>();

		internal MethodInfo awake, onEnable, start, update, lateUpdate, onGUI, onDisable, onDestroy;

		internal static ScriptMethods Get(Type type)
		{
			ScriptMethods m;
			if (!_cache.TryGetValue(type, out m)) {
				m = new ScriptMethods();
				m.awake = Find(type, "Awake");
				m.onEnable = Find(type, "OnEnable");
				m.start = Find(type, "Start");
				m.update = Find(type, "Update");
				m.lateUpdate = Find(type, "LateUpdate");
				m.onGUI = Find(type, "OnGUI");
				m.onDisable = Find(type, "OnDisable");
				m.onDestroy = Find(type, "OnDestroy");
				_cache[type] = m;
			}
			return m;
		}

		static MethodInfo Find(Type type, string name)
		{
			foreach (MethodInfo mi in Messages.Find(type, name)) {
				if (mi.GetParameters().Length == 0) {
					return mi;
				}
			}
			return null;
		}
	}

	/// Invoke: calls a script method by name after a delay in game time.
	internal static class Invoker
	{
		sealed class Entry
		{
			internal MonoBehaviour target;
			internal string method;
			internal float time;
		}

		static readonly List<Entry> _entries = new List<Entry>();

		internal static bool pending { get { return _entries.Count > 0; } }

		internal static void Add(MonoBehaviour target, string method, float delay)
		{
			_entries.Add(new Entry { target = target, method = method, time = Time.time + Math.Max(0f, delay) });
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			foreach (Entry e in _entries) {
				if ((object)e.target == (object)target && e.method == method) {
					return true;
				}
			}
			return false;
		}

		internal static void CancelAll(MonoBehaviour target)
		{
			_entries.RemoveAll(e => (object)e.target == (object)target);
		}

		/// Calls the due ones (in the order they were asked for).
		internal static void Run()
		{
			float now = Time.time;
			List<Entry> due = _entries.FindAll(e => e.time <= now + Time.epsilon);
			if (due.Count == 0) {
				return;
			}
			_entries.RemoveAll(e => due.Contains(e));
			foreach (Entry e in due) {
				if (e.target._destroyed) {
					continue;
				}
				MethodInfo chosen = null;
				foreach (MethodInfo m in Messages.Find(e.target.GetType(), e.method)) {
					if (m.GetParameters().Length == 0) {
						chosen = m;
						break;
					}
				}
				if (chosen == null) {
					Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				UnityHost.SafeInvoke(chosen, e.target, null);
			}
		}

		internal static void ResetStatics()
		{
			_entries.Clear();
		}
	}
}
