using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// The application master (application.map, read at boot): the store pages of the application,
/// one row per platform (a TDSystemSetting platform value).
/// </summary>
public class ApplicationMap
{
	private static Dictionary<int, ApplicationMap> _dictionary = null;

	public int platform;
	/// <summary>
	/// Download page, opened when the client must be updated.
	/// </summary>
	public string DLurl;
	/// <summary>
	/// Review page.
	/// </summary>
	public string REVIEWurl;

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("アプリケーションマップの読み込みを開始します");
		_dictionary = new Dictionary<int, ApplicationMap>();

		ApplicationMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<ApplicationMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("アプリケーションマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[map.platform] = map;
		}
	}

	/// <summary>
	/// Returns null for a platform not in the table.
	/// </summary>
	public static ApplicationMap GetDlUrl(int platform)
	{
		ApplicationMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(platform, out map) ? map : null;
	}
}
