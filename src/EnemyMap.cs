using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One row of the enemy master table, looked up by enemy id. A quest script can add or replace
/// rows with AddData.
/// </summary>
public class EnemyMap
{
	private static Dictionary<int, EnemyMap> _dictionary = null;

	public static string FileName {
		get { return "enemy"; }
	}

	public int enemyId;
	public string enemyName;
	public int unitId;
	public int level;
	public float hp;
	public float atk;
	/// <summary>
	/// Attack interval in milliseconds; 0 or less means no attack.
	/// </summary>
	public int atkSpeed;
	public int atkType;
	public int attribute;
	/// <summary>
	/// Milliseconds to move 100 units (S201_UnitData turns it into a speed).
	/// </summary>
	public int speed;
	public int size;
	public int ThrowItemType;

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("敵マップの読み込みを開始します");
		_dictionary = new Dictionary<int, EnemyMap>();

		EnemyMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<EnemyMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("敵マップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[map.enemyId] = map;
		}
	}

	/// <summary>
	/// Returns null for an enemy not in the table.
	/// </summary>
	public static EnemyMap GetEnemy(int enemyId)
	{
		EnemyMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(enemyId, out map) ? map : null;
	}

	/// <summary>
	/// 敵の能力調整 (quest script "addEnemyData"): sets the row of enemyId, keeping its unit, level,
	/// size and throw type when the row exists. range is the attack type and atkSpeed the attack
	/// interval in milliseconds. Defence, magic defence, hit and evasion are not used by the
	/// client and are not kept.
	/// </summary>
	public static void AddData(int enemyId, string enemyName, int attribute, float atk, int range, int speed, float hp, int atkSpeed, int df, int mdf, int hit, int eva)
	{
		if(_dictionary == null) {
			_dictionary = new Dictionary<int, EnemyMap>();
		}
		EnemyMap map = null;
		if(!_dictionary.TryGetValue(enemyId, out map)) {
			map = new EnemyMap();
			map.enemyId = enemyId;
			_dictionary[enemyId] = map;
		}
		map.enemyName = enemyName;
		map.attribute = attribute;
		map.atk = atk;
		map.atkType = range;
		map.speed = speed;
		map.hp = hp;
		map.atkSpeed = atkSpeed;
	}
}
