using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// The login bonus sheet of one month: for each login day, the rewards of that day. The file holds
/// one sheet per month; thisMonthMap is the sheet of the month of the server's date.
/// </summary>
public class LoginRewardMap
{
	/// <summary>
	/// One reward: a RewardType, the id it names (card id, item id...) and the count.
	/// </summary>
	public class Item
	{
		public int type;
		public int reward;
		public int count;
	}

	private static List<LoginRewardMap> _list = null;

	public static string FileName {
		get { return "loginReward"; }
	}

	public int year;
	public int month;
	/// <summary>
	/// loginCnt[n] holds the rewards of login day n + 1.
	/// </summary>
	public Item[][] loginCnt;

	/// <summary>
	/// The sheet of the current month of the server's date; null when the file has none or was
	/// not read.
	/// </summary>
	public static LoginRewardMap thisMonthMap {
		get {
			if(_list == null) {
				return null;
			}
			System.DateTime now = TDDataManager.instance.systemData.currentSystemDate;
			return _list.Find(o => o.year == now.Year && o.month == now.Month);
		}
	}

	/// <summary>
	/// The list is replaced before parsing. If parsing fails, no month has a sheet.
	/// </summary>
	public static void ReadMapFile(string json)
	{
		CommonDebug.Log("ログインボーナスマップの読み込みを開始します");
		_list = new List<LoginRewardMap>();

		LoginRewardMap[] maps = null;
		try
		{
			maps = JsonConvert.DeserializeObject<LoginRewardMap[]>(json, new JsonSerializerSettings() {
				NullValueHandling = NullValueHandling.Ignore,
			});
		} catch(System.Exception e) {
			CommonDebug.Log("ログインボーナスマップのパースに失敗しました:" + e.ToString());
			return;
		}

		foreach(var map in maps) {
			if(map.loginCnt == null) { map.loginCnt = new Item[0][]; }
			_list.Add(map);
		}
	}
}
