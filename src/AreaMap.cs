using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One row of the area master table, looked up by stage id and area id.
/// </summary>
public class AreaMap
{
	/// <summary>
	/// Values of ProtocolStruct.AreaInfo.enabled. Close is 3, as for stages: the area is listed
	/// grayed out.
	/// </summary>
	public static class Status
	{
		public const int Close = 3;
	}

	private static Dictionary<long, AreaMap> _dictionary = null;

	public static string FileName {
		get { return "area"; }
	}

	public int stageId;
	public int areaId;
	public string areaName;
	/// <summary>
	/// 1 is a story area; any other value a normal one.
	/// </summary>
	public int type;
	/// <summary>
	/// Stamina cost.
	/// </summary>
	public int actPt;
	public int contFlag;
	public EndInfo[] endInfo;
	public LimitInfo[] limitInfo;
	public Reward[] rewards;

	private static long Key(int stageId, int areaId)
	{
		return ((long)stageId << 32) | (uint)areaId;
	}

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// Missing lists read as empty, so callers can walk them.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("エリアマップの読み込みを開始します");
		_dictionary = new Dictionary<long, AreaMap>();

		AreaMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<AreaMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("エリアマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			if(map.endInfo == null) { map.endInfo = new EndInfo[0]; }
			if(map.limitInfo == null) { map.limitInfo = new LimitInfo[0]; }
			if(map.rewards == null) { map.rewards = new Reward[0]; }
			_dictionary[Key(map.stageId, map.areaId)] = map;
		}
	}

	/// <summary>
	/// Returns null for an area not in the table.
	/// </summary>
	public static AreaMap GetArea(int stageId, int areaId)
	{
		AreaMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(Key(stageId, areaId), out map) ? map : null;
	}
}
