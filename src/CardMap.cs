using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One row of the card master table, looked up by card id.
/// </summary>
public class CardMap
{
	/// <summary>
	/// Every card of the master in file order. The card library lists all of them.
	/// </summary>
	public static Dictionary<int, CardMap> _dictionary = null;

	public static string FileName {
		get { return "card"; }
	}

	public int cardId;
	public string cardName;
	public int cardType;
	public int rarity;
	public int hp;
	public int atk;
	public int atkType;
	public int atkSpeed;
	public int maxLv;
	public int deckCost;
	public int summonCost;
	public int sellVm;
	public int ruruValue;
	public int unitId;
	/// <summary>
	/// Null for a card without a leader skill.
	/// </summary>
	public int? leaderSkillId;
	public int nomalSkillId;
	/// <summary>
	/// The first card of this card's evolution line, and the card it evolves into (0: none).
	/// </summary>
	public int baseCardId;
	public int evolutionId;
	public int ThrowItemType;

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("カードマップの読み込みを開始します");
		_dictionary = new Dictionary<int, CardMap>();

		CardMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<CardMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("カードマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[map.cardId] = map;
		}
	}

	/// <summary>
	/// Returns null for a card not in the table.
	/// </summary>
	public static CardMap GetCard(int cardId)
	{
		CardMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(cardId, out map) ? map : null;
	}

	/// <summary>
	/// Number of evolutions from the base card of the card's line to the card: 0 for a base card
	/// or an unknown card. Follows evolutionId from baseCardId, as the card library does.
	/// </summary>
	public static int GetEvolutionCnt(int cardId)
	{
		CardMap map = GetCard(cardId);
		if(map == null) {
			return 0;
		}
		int count = 0;
		CardMap step = GetCard(map.baseCardId);
		// Stops at the end of the line, so a card missing from its base's line cannot loop forever.
		while(step != null && step.cardId != cardId && step.evolutionId != 0 && count < _dictionary.Count) {
			step = GetCard(step.evolutionId);
			count++;
		}
		return step != null && step.cardId == cardId ? count : 0;
	}
}
