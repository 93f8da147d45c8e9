// Stand-in for NGUI 2.x's Localization (the strings of the current language, read from "key = value"
// lines of a TextAsset) and UILocalize (sets its label's text, or its sprite's name, from its key).
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInst;

	/// <summary>
	/// The Localization of the scene; one is made when there is none.
	/// </summary>
	public static Localization instance
	{
		get
		{
			if (mInst == null)
			{
				mInst = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInst == null)
				{
					GameObject go = new GameObject("_Localization");
					Object.DontDestroyOnLoad(go);
					mInst = go.AddComponent<Localization>();
				}
			}
			return mInst;
		}
	}

	/// <summary>
	/// The languages on hand, each named after its language.
	/// </summary>
	public TextAsset[] languages;

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	/// <summary>
	/// Name of the language in use. Setting it reads the TextAsset of that name from languages (none:
	/// no strings) and tells every UILocalize.
	/// </summary>
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			if (string.IsNullOrEmpty(value))
			{
				mLanguage = value;
				mDictionary.Clear();
				return;
			}
			TextAsset asset = null;
			if (languages != null)
			{
				foreach (TextAsset a in languages)
				{
					if (a != null && a.name == value) { asset = a; break; }
				}
			}
			mLanguage = value;
			Load(asset);
			UILocalize.LocalizeAll(this);
		}
	}

	void Awake()
	{
		if (mInst == null)
		{
			mInst = this;
			DontDestroyOnLoad(gameObject);
			if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0 && languages[0] != null)
			{
				currentLanguage = languages[0].name;
			}
		}
		else if (mInst != this)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (mInst == this) mInst = null;
	}

	/// <summary>
	/// Reads "key = value" lines; empty lines and lines starting with "//" are skipped, and "\n" in a
	/// value is a new line.
	/// </summary>
	void Load(TextAsset asset)
	{
		mDictionary.Clear();
		string text = (asset != null) ? asset.text : null;
		if (string.IsNullOrEmpty(text)) return;
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq < 0) continue;
			string key = line.Substring(0, eq).Trim();
			string val = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			if (key.Length > 0) mDictionary[key] = val;
		}
	}

	/// <summary>
	/// The string for key, or key itself when the language has none.
	/// </summary>
	public string Get(string key)
	{
		string val;
		if (key != null && mDictionary.TryGetValue(key, out val)) return val;
		return key;
	}

	public bool TryGet(string key, out string val)
	{
		if (key != null && mDictionary.TryGetValue(key, out val)) return true;
		val = null;
		return false;
	}

	public bool Contains(string key)
	{
		return key != null && mDictionary.ContainsKey(key);
	}
}

public class UILocalize : MonoBehaviour
{
	static readonly List<UILocalize> _enabled = new List<UILocalize>();

	/// <summary>
	/// Key of the string; when empty, the label's own text is the key.
	/// </summary>
	public string key;

	string mLanguage;
	bool mStarted = false;

	internal static void LocalizeAll(Localization loc)
	{
		foreach (UILocalize l in _enabled.ToArray())
		{
			if (l != null) l.OnLocalize(loc);
		}
	}

	void OnLocalize(Localization loc)
	{
		if (mLanguage != loc.currentLanguage) Localize();
	}

	void OnEnable()
	{
		if (!_enabled.Contains(this)) _enabled.Add(this);
		if (mStarted) Localize();
	}

	void OnDisable()
	{
		_enabled.Remove(this);
	}

	void Start()
	{
		mStarted = true;
		Localize();
	}

	/// <summary>
	/// Puts the string of key on the UILabel (or, for a UISprite, as its sprite name).
	/// </summary>
	void Localize()
	{
		Localization loc = Localization.instance;
		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		UISprite sp = w as UISprite;
		if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;
		string val = string.IsNullOrEmpty(key) ? "" : loc.Get(key);
		if (lbl != null) lbl.text = val;
		else if (sp != null) sp.spriteName = val;
		mLanguage = loc.currentLanguage;
	}
}
