// Stand-in for the scene and prefab data that do not exist here: blank placeholder objects. A component added
// while a level is built, or that a placeholder GameObject answers with (not one a script adds), gets its null serialized fields filled before its
// Awake (a child GameObject holding the component, a blank asset, "", an array holding one blank asset or an empty array, an empty list, a new
// [Serializable] object), at most MaxDepth placeholder levels deep. Also the serialized-field rules that
// Instantiate's copying shares.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Placeholders
	{
		/// Placeholder GameObjects deeper than this get no filled fields (guards cycles and runaway growth).
		const int MaxDepth = 3;
		const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, FieldInfo[]> _serializedFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();
		static readonly HashSet<Type> _failedTypes = new HashSet<Type>();

		/// The fields Unity serializes: public or [SerializeField], not static/const/readonly/[NonSerialized], of a serializable type; base classes first.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (_serializedFields.TryGetValue(type, out fields)) {
				return fields;
			}
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				chain.Insert(0, t);
			}
			List<FieldInfo> list = new List<FieldInfo>();
			foreach (Type t in chain) {
				foreach (FieldInfo f in t.GetFields(DeclaredInstance)) {
					if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) {
						continue;
					}
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) {
						continue;
					}
					if (!IsSerializableType(f.FieldType, true)) {
						continue;
					}
					list.Add(f);
				}
			}
			fields = list.ToArray();
			_serializedFields[type] = fields;
			return fields;
		}

		static bool IsSerializableType(Type t, bool allowContainer)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) {
				return true;
			}
			if (typeof(Object).IsAssignableFrom(t)) {
				return true;
			}
			if (t.IsValueType) {
				return !t.IsGenericType || Nullable.GetUnderlyingType(t) == null;
			}
			if (t.IsArray) {
				return allowContainer && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				return allowContainer && IsSerializableType(t.GetGenericArguments()[0], false);
			}
			return IsSerializableClass(t);
		}

		/// A plain [Serializable] class of the game's (not the runtime library's, not generic, not a delegate).
		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsSerializable
				&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly && !(t.Namespace ?? string.Empty).StartsWith("System");
		}

		internal static object NewInstance(Type t)
		{
			try {
				if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
					return Activator.CreateInstance(t, true);
				}
				return RuntimeHelpers.GetUninitializedObject(t);
			} catch (Exception ex) {
				Debug.LogWarning("placeholder: cannot make a " + t.Name + ": " + (ex.InnerException ?? ex).Message);
				return null;
			}
		}

		static bool IsAssetType(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) && !typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t);
		}

		/// A blank asset of that type (its parameterless constructor, or the one with fewest parameters given defaults).
		internal static Object NewAsset(Type t, string name)
		{
			if (t == null || t.IsAbstract || !IsAssetType(t) || _failedTypes.Contains(t)) {
				return null;
			}
			try {
				ConstructorInfo best = null;
				foreach (ConstructorInfo c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (best == null || c.GetParameters().Length < best.GetParameters().Length) {
						best = c;
					}
				}
				if (best == null) {
					return null;
				}
				ParameterInfo[] ps = best.GetParameters();
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++) {
					Type pt = ps[i].ParameterType;
					args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : (pt.IsValueType ? Activator.CreateInstance(pt) : null);
				}
				Object asset = (Object)best.Invoke(args);
				asset.name = name;
				return asset;
			} catch (Exception ex) {
				_failedTypes.Add(t);
				Debug.LogWarning("placeholder: cannot make a " + t.Name + ": " + (ex.InnerException ?? ex).Message);
				return null;
			}
		}

		/// A blank asset for Resources/AssetBundle loads: a placeholder prefab for GameObject (or no type), else an asset of that type.
		internal static Object Load(string name, Type type)
		{
			if (type == null || type == typeof(Object) || type == typeof(GameObject)) {
				return NewPrefab(name);
			}
			if (typeof(Component).IsAssignableFrom(type)) {
				GameObject prefab = NewPrefab(name);
				return prefab.GetComponent(type);
			}
			return NewAsset(type, name);
		}

		/// A placeholder GameObject that is an asset (a prefab): out of the scene, no scripts run until it is instantiated.
		internal static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name, true);
			go._isPlaceholder = true;
			return go;
		}

		/// A new placeholder child GameObject (one level deeper than its parent).
		internal static GameObject NewChild(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, parent._isAsset);
			go._isPlaceholder = true;
			go._placeholderDepth = parent._placeholderDepth + 1;
			go.layer = parent.layer;
			go.transform.AttachRaw(parent.transform);
			return go;
		}

		/// Fills the component's null serialized fields (before its Awake).
		internal static void Fill(Component c)
		{
			GameObject owner = c.gameObject;
			if (owner == null || owner._placeholderDepth >= MaxDepth) {
				return;
			}
			FillFields(c, c.GetType(), owner, 0);
		}

		static void FillFields(object target, Type type, GameObject owner, int nesting)
		{
			foreach (FieldInfo f in SerializedFields(type)) {
				object value = f.GetValue(target);
				Type ft = f.FieldType;
				if (value != null) {
					if (nesting < MaxDepth && !(value is Object) && IsSerializableClass(value.GetType())) {
						FillFields(value, value.GetType(), owner, nesting + 1);
					}
					continue;
				}
				if (f.IsDefined(typeof(NoPlaceholder), false)) {
					continue;
				}
				object made = Make(ft, f.Name, owner, nesting);
				if (made != null) {
					f.SetValue(target, made);
				}
			}
		}

		static object Make(Type ft, string name, GameObject owner, int nesting)
		{
			if (ft == typeof(string)) {
				return string.Empty;
			}
			if (ft.IsArray) {
				// An array of art or sound holds one blank asset, as a scene's list would hold the missing art.
				Type et = ft.GetElementType();
				bool asset = typeof(Object).IsAssignableFrom(et) && et != typeof(Object) && et != typeof(GameObject) && !typeof(Component).IsAssignableFrom(et);
				Array array = Array.CreateInstance(et, asset ? 1 : 0);
				if (asset) {
					array.SetValue(NewAsset(et, name), 0);
				}
				return array;
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) {
				return Activator.CreateInstance(ft);
			}
			if (ft == typeof(GameObject)) {
				return NewChild(owner, name);
			}
			if (ft == typeof(Transform)) {
				return NewChild(owner, name).transform;
			}
			if (typeof(Component).IsAssignableFrom(ft)) {
				if (ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) {
					return null;
				}
				GameObject child = NewChild(owner, name);
				return child.AddComponent(ft);
			}
			if (typeof(Object).IsAssignableFrom(ft)) {
				return ft == typeof(Object) ? null : NewAsset(ft, name);
			}
			if (IsSerializableClass(ft) && nesting < MaxDepth) {
				object obj = NewInstance(ft);
				if (obj != null) {
					FillFields(obj, ft, owner, nesting + 1);
				}
				return obj;
			}
			return null;
		}

		/// A Component type by its class name (GetComponent(string)).
		internal static Type FindType(string name)
		{
			Type found;
			if (_typesByName.TryGetValue(name, out found)) {
				return found;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				if (a.IsDynamic) {
					continue;
				}
				Type[] types;
				try {
					types = a.GetTypes();
				} catch (ReflectionTypeLoadException ex) {
					types = ex.Types;
				}
				foreach (Type t in types) {
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) {
						found = t;
						break;
					}
				}
				if (found != null) {
					break;
				}
			}
			_typesByName[name] = found;
			return found;
		}
	}
}
