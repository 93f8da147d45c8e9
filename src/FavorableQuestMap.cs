using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// お気に入りクエスト: a card line that is stronger in one quest. Looked up by the base card id of
/// the line, whether the quest is endless (1) or not (0), and the endless quest id or stage id; id
/// 0 is the row for every quest of that kind. Mods are in ten-thousandths (12000 is x1.2).
/// </summary>
public class FavorableQuestMap
{
	private static Dictionary<string, FavorableQuestMap> _dictionary = null;

	public static string FileName {
		get { return "favorableQuest"; }
	}

	public int baseCardId;
	public int endless;
	public int questId;
	public int atkMod;
	public int hpMod;
	public int costMod;

	private static string Key(int baseCardId, int endless, int questId)
	{
		return baseCardId + "/" + endless + "/" + questId;
	}

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("お気に入りクエストマップの読み込みを開始します");
		_dictionary = new Dictionary<string, FavorableQuestMap>();

		FavorableQuestMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<FavorableQuestMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("お気に入りクエストマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[Key(map.baseCardId, map.endless, map.questId)] = map;
		}
	}

	/// <summary>
	/// Returns null when the card line has no row for that quest.
	/// </summary>
	public static FavorableQuestMap GetFavorableQuest(int baseCardId, int endless, int questId)
	{
		FavorableQuestMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(Key(baseCardId, endless, questId), out map) ? map : null;
	}
}
