// Stand-in for Unity's GameObject: holds the components and the Transform, the active flags, tag and layer;
// runs the life-cycle calls on activation changes, sends messages by reflection, and the Find helpers.
// Instantiate's copying (Cloner) is at the bottom. Plain, not a rebuilt engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Every scene GameObject that is alive, in creation order (prefab assets are not in the scene).
		static readonly List<GameObject> _sceneObjects = new List<GameObject>();

		internal readonly List<Component> _components = new List<Component>();
		readonly Transform _transform;
		string _name;
		bool _activeSelf = true;
		string _tag = "Untagged";
		int _layer;
		internal bool _beingDestroyed;
		bool _activating;
		internal bool _dontDestroyOnLoad;
		internal bool _isPlaceholder;
		internal int _placeholderDepth;
		/// Above zero while a placeholder answers with a component (it stands for scene or prefab data).
		static int _answering;
		internal bool _isAsset;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool isAsset)
		{
			_name = name;
			_isAsset = isAsset;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (!isAsset) {
				_sceneObjects.Add(this);
			}
		}

		internal static List<GameObject> sceneObjects { get { return _sceneObjects; } }

		internal static void ResetStatics()
		{
			_sceneObjects.Clear();
		}

		internal override string GetName() { return _name ?? string.Empty; }
		internal override void SetName(string value) { _name = value; }

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return _tag; }
			// Null or empty gives "Untagged" and any other string is kept as it is; Unity instead
			// throws for a tag that is not defined in its tag list.
			set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer
		{
			get { return _layer; }
			// Any int is kept here, while Unity logs an error for a layer outside the range 0 to
			// 31.
			set { _layer = value; }
		}

		// ---- active state ----

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (GameObject go = this; go != null; ) {
					if (!go._activeSelf || go._beingDestroyed || go._isAsset || go._destroyed) {
						return false;
					}
					Transform p = go._transform._parent;
					go = (object)p == null ? null : p._gameObject;
				}
				return true;
			}
		}

		/// Unity 4's obsolete flag: reads activeInHierarchy, writes SetActive.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		internal void SetActiveFlag(bool value)
		{
			_activeSelf = value;
		}

		public void SetActive(bool value)
		{
			if (_destroyed || _activeSelf == value || Busy()) {
				return;
			}
			_activeSelf = value;
			SyncActivation();
		}

		public void SetActiveRecursively(bool state)
		{
			if (_destroyed || Busy()) {
				return;
			}
			foreach (GameObject go in Subtree(this)) {
				go._activeSelf = state;
			}
			SyncActivation();
		}

		bool Busy()
		{
			if (_activating) {
				Debug.LogError("GameObject is already being activated or deactivated (" + name + ")");
			}
			return _activating;
		}

		void SyncActivation()
		{
			_activating = true;
			try {
				SyncTree(this);
			} finally {
				_activating = false;
			}
		}

		/// The object and its descendants, parents before children.
		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(root, list);
			return list;
		}

		static void AddSubtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			List<Transform> children = go._transform._children;
			for (int i = 0; i < children.Count; i++) {
				AddSubtree(children[i]._gameObject, list);
			}
		}

		/// Brings every component of the subtree in line with its active state (Awake, OnEnable, OnDisable).
		internal static void SyncTree(GameObject root)
		{
			foreach (GameObject go in Subtree(root)) {
				if (go._destroyed) {
					continue;
				}
				Component[] comps = go._components.ToArray();
				foreach (Component c in comps) {
					if (!c._destroyed) {
						c.SyncState();
					}
				}
			}
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (_destroyed) {
				Debug.LogError("AddComponent on a destroyed GameObject " + name);
				return null;
			}
			if (componentType == typeof(Transform)) {
				return _transform;
			}
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.ContainsGenericParameters) {
				Debug.LogError("AddComponent: cannot add " + componentType + " to " + name);
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
				// Only the first type of each RequireComponent is read, so a second or third type
				// named in the attribute is never added, unlike Unity, which adds all of them.
				Type t = req.m_Type0;
				if (t != null && FindComponent(t) == null && !t.IsAbstract && typeof(Component).IsAssignableFrom(t)) {
					AddComponent(t);
				}
			}
			Component c = Component.Create(componentType, this);
			if (c == null) {
				return null;
			}
			_components.Add(c);
			// As Unity's, a component the scripts add at run time starts with empty fields; only a level being built and a
			// placeholder's answer stand for scene or prefab data.
			if (UnityHost.isBuildingLevel || (_isPlaceholder && _answering > 0)) {
				Placeholders.Fill(c);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				UnityHost.Register(mb);
			}
			if (!c._destroyed) {
				c.SyncState();
			}
			return c;
		}

		/// The first live component of that type, without any placeholder answer.
		internal Component FindComponent(Type type)
		{
			for (int i = 0; i < _components.Count; i++) {
				Component c = _components[i];
				if (!c._destroyed && type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}

		/// The new component that a placeholder answers with, its fields filled.
		Component Answer(Type type)
		{
			_answering++;
			try {
				return AddComponent(type);
			} finally {
				_answering--;
			}
		}

		/// A placeholder answers with a new component of a type it lacks.
		internal bool CanAnswerWith(Type type)
		{
			return _isPlaceholder && !_destroyed && type != null && typeof(Component).IsAssignableFrom(type)
				&& !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters
				&& type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			Component c = FindComponent(type);
			// Unity's GetComponent only looks and gives null when the component is missing; here a
			// placeholder object adds a new component and returns it, its fields filled as scene
			// data.
			if (c == null && CanAnswerWith(type)) {
				// A scene's collider is of a kind: a box, as NGUI's widgets have.
				c = Answer(type == typeof(Collider) ? typeof(BoxCollider) : type);
			}
			return c;
		}

		public Component GetComponent(string type)
		{
			for (int i = 0; i < _components.Count; i++) {
				Component c = _components[i];
				if (c._destroyed) {
					continue;
				}
				for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType) {
					if (t.Name == type) {
						return c;
					}
				}
			}
			// Unity gives null for a component name it does not find on the object; here a
			// placeholder adds a new component when the name resolves to a component type.
			Type found = Placeholders.FindType(type);
			if (found != null && CanAnswerWith(found)) {
				return Answer(found);
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in _components) {
				if (!c._destroyed && c is T) {
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		/// Depth first, only on objects active themselves (as Unity 3.5, which the code is written for: a clone made
		/// under a hidden parent is active itself and found, see UIRoot_S123_CardLibrary.Start); a placeholder answers
		/// with a new one on itself.
		internal Component GetComponentInChildren(Type type)
		{
			foreach (GameObject go in Subtree(this)) {
				if (!go._activeSelf || go._beingDestroyed || go._isAsset || go._destroyed) {
					continue;
				}
				Component c = go.FindComponent(type);
				if (c != null) {
					return c;
				}
			}
			if (CanAnswerWith(type) && activeInHierarchy) {
				return Answer(type);
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Subtree(this)) {
				if (!includeInactive && !go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go._components) {
					if (!c._destroyed && c is T) {
						list.Add((T)(object)c);
					}
				}
			}
			return list.ToArray();
		}

		// Shortcut properties of Unity 4 (GetComponent of that type).
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			SendMessage(methodName, value, true, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, false, options);
		}

		void SendMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Messages.Dispatch(this, methodName, value, hasValue);
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, false, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			BroadcastMessage(methodName, parameter, true, options);
		}

		void BroadcastMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in Subtree(this)) {
				if (!go._destroyed && go.activeInHierarchy && Messages.Dispatch(go, methodName, value, hasValue)) {
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		// ---- finding ----

		/// An active GameObject by name, or by path ("A/B", "/Root/A").
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) {
				return null;
			}
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in _sceneObjects) {
				if (go._destroyed || go.GetName() != parts[parts.Length - 1] || !go.activeInHierarchy) {
					continue;
				}
				Transform t = go._transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--) {
					t = t._parent;
					if (t == null || t._gameObject.GetName() != parts[i]) {
						match = false;
						break;
					}
				}
				if (match && rooted && t._parent != null) {
					match = false;
				}
				if (match) {
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in _sceneObjects) {
				// A tag that is not defined just finds nothing and gives null in this stub, unlike
				// Unity, which throws for such a tag.
				if (!go._destroyed && go._tag == tag && go.activeInHierarchy) {
					return go;
				}
			}
			return null;
		}

		// ---- destroying ----

		internal override void DestroyNow()
		{
			if (_destroyed) {
				return;
			}
			List<GameObject> tree = Subtree(this);
			foreach (GameObject go in tree) {
				go._beingDestroyed = true;
			}
			// OnDisable (and the coroutines stop) for everything that was running.
			foreach (GameObject go in tree) {
				foreach (Component c in go._components.ToArray()) {
					if (!c._destroyed) {
						c.SyncState();
					}
				}
			}
			foreach (GameObject go in tree) {
				foreach (Component c in go._components.ToArray()) {
					if (!c._destroyed) {
						c.DestroyNow();
					}
				}
			}
			Transform parent = _transform._parent;
			if (parent != null) {
				parent._children.Remove(_transform);
				_transform._parent = null;
			}
			foreach (GameObject go in tree) {
				go._destroyed = true;
				_sceneObjects.Remove(go);
			}
		}
	}

	/// Messages by reflection: public and non-public instance methods, inherited too, 0 or 1 parameter.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();

		internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// The methods of that name on the type and its bases (most derived first) with at most one parameter.
		internal static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (_cache.TryGetValue((type, name), out found)) {
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Flags)) {
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) {
						list.Add(m);
					}
				}
			}
			found = list.ToArray();
			_cache[(type, name)] = found;
			return found;
		}

		/// Calls the method on every MonoBehaviour of the object that has it; true if any had it.
		internal static bool Dispatch(GameObject go, string name, object value, bool hasValue)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed) {
					continue;
				}
				MethodInfo[] methods = Find(mb.GetType(), name);
				if (methods.Length == 0) {
					continue;
				}
				received = true;
				Call(mb, methods, name, value, hasValue);
			}
			return received;
		}

		internal static void Call(MonoBehaviour mb, MethodInfo[] methods, string name, object value, bool hasValue)
		{
			MethodInfo chosen = null;
			object[] args = null;
			if (hasValue) {
				foreach (MethodInfo m in methods) {
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && Accepts(ps[0].ParameterType, value)) {
						chosen = m;
						args = new object[] { value };
						break;
					}
				}
			}
			if (chosen == null) {
				foreach (MethodInfo m in methods) {
					if (m.GetParameters().Length == 0) {
						chosen = m;
						break;
					}
				}
			}
			if (chosen == null) {
				Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the parameter does not match");
				return;
			}
			object result = UnityHost.SafeInvoke(chosen, mb, args);
			IEnumerator routine = result as IEnumerator;
			if (routine != null) {
				mb.StartCoroutineNamed(routine, name);
			}
		}

		static bool Accepts(Type t, object value)
		{
			if (value == null) {
				return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
			}
			return t.IsInstanceOfType(value);
		}

		internal static void ResetStatics()
		{
		}
	}

	/// Instantiate's copying: the hierarchy, the components, the fields; references into the original are pointed at the clone.
	internal static class Cloner
	{
		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcRoot = original as GameObject;
			Component srcComp = original as Component;
			if (srcRoot == null && srcComp != null) {
				srcRoot = srcComp.gameObject;
			}
			if (srcRoot == null) {
				Object copy = original.CloneAsset();
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> srcTree = GameObject.Subtree(srcRoot);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			foreach (GameObject src in srcTree) {
				GameObject dst = new GameObject(src == srcRoot ? src.name + "(Clone)" : src.name, false);
				dst._isPlaceholder = src._isPlaceholder;
				dst._placeholderDepth = src._placeholderDepth;
				dst.tag = src.tag;
				dst.layer = src.layer;
				dst.SetActiveFlag(src.activeSelf);
				map[src] = dst;
				map[src.transform] = dst.transform;
				if (src != srcRoot) {
					Transform dstParent = (Transform)map[src.transform._parent];
					dst.transform.AttachRaw(dstParent);
				}
				dst.transform.CopyLocal(src.transform);
				foreach (Component c in src._components) {
					if (c is Transform || c._destroyed) {
						continue;
					}
					Component d = Component.Create(c.GetType(), dst);
					if (d == null) {
						continue;
					}
					dst._components.Add(d);
					map[c] = d;
					pairs.Add(new KeyValuePair<Component, Component>(c, d));
				}
			}
			foreach (KeyValuePair<Component, Component> p in pairs) {
				CopyFields(p.Key, p.Value, map);
			}
			GameObject dstRoot = (GameObject)map[srcRoot];
			if (place) {
				dstRoot.transform.position = position;
				dstRoot.transform.rotation = rotation;
			} else {
				dstRoot.transform.position = srcRoot.transform.position;
				dstRoot.transform.rotation = srcRoot.transform.rotation;
			}
			foreach (KeyValuePair<Component, Component> p in pairs) {
				MonoBehaviour mb = p.Value as MonoBehaviour;
				if (mb != null) {
					UnityHost.Register(mb);
				}
			}
			GameObject.SyncTree(dstRoot);
			if (srcComp != null) {
				Object result;
				return map.TryGetValue(srcComp, out result) ? result : null;
			}
			return dstRoot;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			Behaviour sb = src as Behaviour;
			if (sb != null) {
				((Behaviour)dst).SetEnabledFlag(sb.enabled);
			}
			if (src is MonoBehaviour) {
				// Scripts: Unity's rule, only the serialized fields are copied; the others keep their initial values.
				foreach (FieldInfo f in Placeholders.SerializedFields(src.GetType())) {
					f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
				}
			} else {
				// Engine components keep all their state.
				for (Type t = src.GetType(); t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(Messages.Flags)) {
						if (!f.IsStatic && !f.IsInitOnly) {
							f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
						}
					}
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) {
				return null;
			}
			if (value is Object) {
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsValueType || t == typeof(string)) {
				return value;
			}
			if (depth > 7) {
				return null;
			}
			Array array = value as Array;
			if (array != null && array.Rank == 1) {
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList src = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in src) {
					copy.Add(CopyValue(item, map, depth + 1));
				}
				return copy;
			}
			if (Placeholders.IsSerializableClass(t)) {
				object copy = Placeholders.NewInstance(t);
				if (copy == null) {
					return value;
				}
				foreach (FieldInfo f in Placeholders.SerializedFields(t)) {
					f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				}
				return copy;
			}
			return value;
		}
	}
}
