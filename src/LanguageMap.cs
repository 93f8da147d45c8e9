using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One text of the language master table, looked up by category and id (an error code's message
/// is category ErrorCode, id the code).
/// </summary>
public class LanguageMap
{
	private static Dictionary<long, LanguageMap> _dictionary = null;

	public static string FileName {
		get { return "language"; }
	}

	public TDLanguageCategory category;
	public int id;
	public string text;

	private static long Key(TDLanguageCategory category, int id)
	{
		return ((long)category << 32) | (uint)id;
	}

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("言語マップの読み込みを開始します");
		_dictionary = new Dictionary<long, LanguageMap>();

		LanguageMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<LanguageMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("言語マップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[Key(map.category, map.id)] = map;
		}
	}

	/// <summary>
	/// Returns null for a text not in the table.
	/// </summary>
	public static LanguageMap GetLanguage(TDLanguageCategory category, int id)
	{
		LanguageMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(Key(category, id), out map) ? map : null;
	}
}
