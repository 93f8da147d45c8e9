using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One row of the scenario master table, looked up by scenario id.
/// </summary>
public class ScenarioMap
{
	private static Dictionary<int, ScenarioMap> _dictionary = null;

	public static string FileName {
		get { return "scenario"; }
	}

	public int scenarioId;
	/// <summary>
	/// Chapter caption, shown as it is.
	/// </summary>
	public string chapter;
	public string name;

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("シナリオマップの読み込みを開始します");
		_dictionary = new Dictionary<int, ScenarioMap>();

		ScenarioMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<ScenarioMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("シナリオマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[map.scenarioId] = map;
		}
	}

	/// <summary>
	/// Returns null for a scenario not in the table.
	/// </summary>
	public static ScenarioMap GetScenario(int scenarioId)
	{
		ScenarioMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(scenarioId, out map) ? map : null;
	}
}
