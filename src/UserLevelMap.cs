/*
 * Loads the per-level user limits table from JSON into a static dictionary keyed by level, and
 * looks up one level's row.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class UserLevelMap
{
	private static Dictionary<int, UserLevelMap> _dictionary = null;

	public static string FileName {
		get { return "userLevel"; }
	}

	public int level;
	public int nextExp;
	public int maxCost;
	public int maxActPt;
	public int maxHp;
	public int maxMp;
	public int maxFriends;
	
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("ユーザーレベルマップの読み込みを開始します");
		// The dictionary is replaced before parsing, so if parsing fails the table becomes empty
		// rather than keeping the old data.
		_dictionary = new Dictionary<int, UserLevelMap>();

		UserLevelMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<UserLevelMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("ユーザーレベルマップのパースに失敗しました:" + e.ToString());
			return;
		}
		
		foreach(var map in maps) {
			// If a level appears twice, the later row wins.
			_dictionary[map.level] = map;
		}
	}

	public static UserLevelMap GetUserLevel(int level)
	{
		UserLevelMap map = null;
		// Returns null for an unknown level. It needs ReadMapFile to have run first, because
		// _dictionary starts out null.
		return _dictionary.TryGetValue(level, out map) ? map : null;
	}
}
