using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// One row of the item master table, looked up by item id.
/// </summary>
public class ItemMap
{
	/// <summary>
	/// Every item of the master in file order. The shop lists the buyable ones.
	/// </summary>
	public static Dictionary<int, ItemMap> _dictionary = null;

	public static string FileName {
		get { return "item"; }
	}

	public int itemId;
	public string name;
	public string desc;
	/// <summary>
	/// A TDItemType: 0 is a skill item, whose value is the skill id.
	/// </summary>
	public int type;
	public int value;
	/// <summary>
	/// 0: paid in VM, 1: paid in orbs, -1: not sold in the shop.
	/// </summary>
	public int buyType;
	public int buyPrice;
	public int sellVm;
	/// <summary>
	/// Sale period; endDate is null for no end.
	/// </summary>
	public string startDate;
	public string endDate;
	/// <summary>
	/// 1: can be traded / given as a present; 0: cannot.
	/// </summary>
	public int trade;
	public int present;

	/// <summary>
	/// The dictionary is replaced before parsing. If parsing fails, lookups find an empty table.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("アイテムマップの読み込みを開始します");
		_dictionary = new Dictionary<int, ItemMap>();

		ItemMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<ItemMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("アイテムマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			_dictionary[map.itemId] = map;
		}
	}

	/// <summary>
	/// Returns null for an item not in the table.
	/// </summary>
	public static ItemMap GetItem(int itemId)
	{
		ItemMap map = null;
		return _dictionary != null && _dictionary.TryGetValue(itemId, out map) ? map : null;
	}
}
