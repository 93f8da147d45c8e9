// Stand-in for Unity's AssetBundle: the downloaded bundles hold no real assets here, so loading gives blank
// placeholders (a placeholder prefab for a GameObject or no type, a blank asset of the asked type otherwise).
// A bundle file that the server serves with a body is taken as a bundle of one text file (a scenario script):
// that text is its main asset, a TextAsset. A body that is a zip archive holds the bundle's assets as its
// entries (no main asset), each by its file name: its extension gives the asset's type (a sound file a blank
// AudioClip, an image a blank Texture2D, any other a TextAsset of its text and bytes), and loading the name without
// the extension gives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		readonly TextAsset _mainText;

		readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>();

		readonly Dictionary<string, Type> _entryTypes = new Dictionary<string, Type>();

		static readonly HashSet<string> Sounds = new HashSet<string> { ".ogg", ".wav", ".mp3", ".aif", ".aiff" };

		static readonly HashSet<string> Images = new HashSet<string> { ".png", ".jpg", ".jpeg" };

		internal AssetBundle(string name, byte[] bytes = null)
		{
			this.name = name;
			if (bytes == null || bytes.Length == 0) {
				return;
			}
			if (bytes.Length > 4 && bytes[0] == 'P' && bytes[1] == 'K' && bytes[2] == 3 && bytes[3] == 4) {
				try {
					using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read)) {
						foreach (ZipArchiveEntry entry in zip.Entries) {
							using (Stream stream = entry.Open())
							using (MemoryStream copy = new MemoryStream()) {
								stream.CopyTo(copy);
								_entries[entry.FullName] = copy.ToArray();
								_entries[Path.ChangeExtension(entry.FullName, null)] = _entries[entry.FullName];
								string extension = Path.GetExtension(entry.FullName).ToLowerInvariant();
								_entryTypes[Path.ChangeExtension(entry.FullName, null)] = Sounds.Contains(extension) ? typeof(AudioClip)
									: Images.Contains(extension) ? typeof(Texture2D) : typeof(TextAsset);
							}
						}
					}
					return;
				} catch (InvalidDataException) {
					_entries.Clear();
				}
			}
			_mainText = NewText(name, bytes);
		}

		static TextAsset NewText(string name, byte[] bytes)
		{
			TextAsset asset = new TextAsset();
			asset.text = new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
			asset.bytes = bytes;
			asset.name = name;
			return asset;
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
				byte[] entry;
				Type entryType;
				if (!_entries.TryGetValue(name, out entry) || !_entryTypes.TryGetValue(Path.ChangeExtension(name, null), out entryType)
					|| (type != null && !type.IsAssignableFrom(entryType))) {
					asset = Placeholders.Load(name, type);
				} else {
					asset = entryType == typeof(TextAsset) ? NewText(name, entry) : Placeholders.NewAsset(entryType, name);
				}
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
