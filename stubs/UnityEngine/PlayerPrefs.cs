// Stand-in for Unity's PlayerPrefs: int, float and string values by key, kept in a JSON file in
// Application.persistentDataPath (read when first needed, written on every change and on Save).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";

		sealed class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static Store _store;
		static string _path;

		static Store store
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, FileName);
				if (_store == null || _path != path) {
					_path = path;
					_store = null;
					if (File.Exists(path)) {
						try {
							_store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
						} catch (Exception ex) {
							Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + ex.Message);
						}
					}
					if (_store == null) {
						_store = new Store();
					}
					if (_store.ints == null) { _store.ints = new Dictionary<string, int>(); }
					if (_store.floats == null) { _store.floats = new Dictionary<string, float>(); }
					if (_store.strings == null) { _store.strings = new Dictionary<string, string>(); }
				}
				return _store;
			}
		}

		static void Remove(Store s, string key)
		{
			s.ints.Remove(key);
			s.floats.Remove(key);
			s.strings.Remove(key);
		}

		/// <summary>
		/// Each setter removes the key from all three tables before storing it, so a key keeps one
		/// type at a time, and then writes the whole file; Unity writes preferences to disk on Save
		/// or when the application quits, not on every set.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			Store s = store;
			Remove(s, key);
			s.ints[key] = value;
			Save();
		}

		public static void SetFloat(string key, float value)
		{
			Store s = store;
			Remove(s, key);
			s.floats[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Store s = store;
			Remove(s, key);
			s.strings[key] = value ?? string.Empty;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return store.ints.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			float v;
			return store.floats.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return store.strings.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			Store s = store;
			return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Remove(store, key);
			Save();
		}

		public static void DeleteAll()
		{
			Store s = store;
			s.ints.Clear();
			s.floats.Clear();
			s.strings.Clear();
			Save();
		}

		/// Writes the file (through a temporary file, so a killed process leaves the old or the new one).
		public static void Save()
		{
			Store s = store;
			try {
				string tmp = _path + ".tmp";
				File.WriteAllText(tmp, JsonConvert.SerializeObject(s, Formatting.Indented));
				File.Move(tmp, _path, true);
			} catch (Exception ex) {
				Debug.LogWarning("PlayerPrefs: cannot write " + _path + ": " + ex.Message);
			}
		}

		internal static void ResetStatics()
		{
			_store = null;
			_path = null;
		}
	}
}
