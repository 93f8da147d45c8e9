using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One row of the stage master table, looked up by stage id.
/// </summary>
public class StageMap
{
	/// <summary>
	/// Values of type. Any other value (0) is a normal stage.
	/// </summary>
	public enum StageType
	{
		LIMIT = 1,	// 期間限定
		STORY = 2,	// ストーリー
	}

	private static Dictionary<int, StageMap> _dictionary = null;

	public static string FileName {
		get { return "stage"; }
	}

	public int stageId;
	public string stageName;
	public int type;
	/// <summary>
	/// Number of areas in the stage.
	/// </summary>
	public int areaNum;
	/// <summary>
	/// Banner image id; 0 or less means no banner.
	/// </summary>
	public int imageId;

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("ステージマップの読み込みを開始します");
		_dictionary = new Dictionary<int, StageMap>();

		StageMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<StageMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("ステージマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[map.stageId] = map;
		}
	}

	/// <summary>
	/// Returns null for a stage not in the table.
	/// </summary>
	public static StageMap GetStage(int stageId)
	{
		StageMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(stageId, out map) ? map : null;
	}
}
