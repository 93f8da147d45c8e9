using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One row of the effect master table, looked up by effect id.
/// </summary>
public class EffectMap
{
	private static Dictionary<int, EffectMap> _dictionary = null;

	public static string FileName {
		get { return "effect"; }
	}

	public int effectId;
	/// <summary>
	/// Play time in milliseconds; 0 means the effect has no animation.
	/// </summary>
	public int time;
	/// <summary>
	/// Sound effect asset played with the effect; empty for none.
	/// </summary>
	public string seName;
	/// <summary>
	/// 1: the effect is drawn in front (its prefab moves toward the camera).
	/// </summary>
	public int parallelFlag;

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("エフェクトマップの読み込みを開始します");
		_dictionary = new Dictionary<int, EffectMap>();

		EffectMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<EffectMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("エフェクトマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[map.effectId] = map;
		}
	}

	/// <summary>
	/// Returns null for an effect not in the table.
	/// </summary>
	public static EffectMap GetEffect(int effectId)
	{
		EffectMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(effectId, out map) ? map : null;
	}
}
