using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One row of the skill master table, looked up by skill id. Rates are stored in ten-thousandths
/// and times in milliseconds (S201_SkillData converts them).
/// </summary>
public class SkillMap
{
	private static Dictionary<int, SkillMap> _dictionary = null;

	public static string FileName {
		get { return "skill"; }
	}

	public int skillId;
	/// <summary>
	/// Skills of one family (levels of the same skill) share mId.
	/// </summary>
	public int mId;
	public int level;
	public int grade;
	public int iconId;
	public string skillName;
	public string text;
	public int attribute;
	public int atkType;
	public int atkRange;
	public int atkBaseRate;
	public int tgtAtb;
	public int tgtWeakRate;
	public int knockback;
	public int stop;
	public int charge;
	public int mp;
	public int skillUser;
	public int passive;
	public int actCondition;
	public int effectId;
	public int addEffectType;
	public int addEffectTime;
	public int addEffectRate;
	public int raidBossType;

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("スキルマップの読み込みを開始します");
		_dictionary = new Dictionary<int, SkillMap>();

		SkillMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<SkillMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("スキルマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[map.skillId] = map;
		}
	}

	/// <summary>
	/// Returns null for no id (a card without a leader skill) or a skill not in the table.
	/// </summary>
	public static SkillMap GetSkill(int? skillId)
	{
		SkillMap map = null;
		return skillId.HasValue && _dictionary != null && _dictionary.TryGetValue(skillId.Value, out map) ? map : null;
	}
}
