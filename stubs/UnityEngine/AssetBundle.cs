// Stand-in for Unity's AssetBundle: the downloaded bundles hold no real assets here, so loading gives blank
// placeholders (a placeholder prefab for a GameObject or no type, a blank asset of the asked type otherwise).
// A bundle file that the server serves with a body is taken as a bundle of one text file (a scenario script):
// that text is its main asset, a TextAsset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		readonly TextAsset _mainText;

		internal AssetBundle(string name, string text = null)
		{
			this.name = name;
			if (text != null) {
				_mainText = new TextAsset();
				_mainText.text = text;
				_mainText.name = name;
			}
		}

		/// A blank bundle carries no main asset (callers fall back to Load(name)); a bundle of text, that text.
		public Object mainAsset { get { return _destroyed ? null : _mainText; } }

		public Object Load(string name)
		{
			return Load(name, null);
		}

		/// The same placeholder for the same name and type each time, as a bundle gives the same asset.
		public Object Load(string name, Type type)
		{
			if (_destroyed) {
				return null;
			}
			string key = (type == null ? string.Empty : type.FullName) + "|" + name;
			Object asset;
			if (!_loaded.TryGetValue(key, out asset) || asset == null) {
				asset = Placeholders.Load(name, type);
				_loaded[key] = asset;
			}
			return asset;
		}

		/// The assets known so far (those loaded by name); a blank bundle lists nothing else.
		public Object[] LoadAll()
		{
			List<Object> list = new List<Object>();
			foreach (Object asset in _loaded.Values) {
				if (asset != null) {
					list.Add(asset);
				}
			}
			return list.ToArray();
		}

		/// Frees the bundle; with true the assets loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) {
				foreach (Object asset in _loaded.Values) {
					if (asset != null) {
						asset.DestroyNow();
					}
				}
			}
			_loaded.Clear();
			_destroyed = true;
		}
	}
}
