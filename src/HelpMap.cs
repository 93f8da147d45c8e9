using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One topic of the help master table, keyed by its category: a name, a description and the
/// sub topics under it. The topic of category FAQCategory holds the questions and answers.
/// </summary>
public class HelpMap
{
	/// <summary>
	/// Category of the FAQ topic, which the help screen shows on its own list.
	/// </summary>
	public const int FAQCategory = 99;

	public class Sub
	{
		public string name;
		public string description;
	}

	/// <summary>
	/// Every topic in file order, the order of the help screen's list.
	/// </summary>
	public static Dictionary<int, HelpMap> helpMaps = new Dictionary<int, HelpMap>();

	public static string FileName {
		get { return "help"; }
	}

	public int category;
	public string name;
	public string description;
	public Sub[] subs;

	/// <summary>
	/// The table is replaced before parsing. If parsing fails, there are no topics.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("ヘルプマップの読み込みを開始します");
		helpMaps = new Dictionary<int, HelpMap>();

		HelpMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<HelpMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("ヘルプマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			if(map.subs == null) { map.subs = new Sub[0]; }
			helpMaps[map.category] = map;
		}
	}

	/// <summary>
	/// The topic with that name; null when there is none.
	/// </summary>
	public static HelpMap GetHelp(string name)
	{
		foreach(var map in helpMaps.Values) {
			if(map.name == name) {
				return map;
			}
		}
		return null;
	}
}
