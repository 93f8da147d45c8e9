using UnityEngine;

/// <summary>
/// 購入手段の拡張メソッド
/// The currency behind each BuyType: its name, the user's balance and the price icon.
/// NONE has no currency: empty name, balance 0 and no icon.
/// </summary>
public static class BuyTypeExt
{
	/// <summary>
	/// 通貨名. The names are the ones RewardTypeExt shows for the same currencies.
	/// </summary>
	public static string buyTypeString(this BuyType type)
	{
		switch (type)
		{
			case BuyType.VM:		return "金幣";
			case BuyType.FriendPt:	return "友情";
			case BuyType.Orb:		return "寶珠";
			case BuyType.EventPt:	return "活動點數";
			case BuyType.LivePt:	return "LP點數";
			default:				return string.Empty;
		}
	}

	/// <summary>
	/// 所持数
	/// </summary>
	public static int userCurrentPoint(this BuyType type)
	{
		var userData = TDDataManager.instance.userData;
		switch (type)
		{
			case BuyType.VM:		return userData.vm;
			case BuyType.FriendPt:	return userData.friendPt;
			case BuyType.Orb:		return userData.orbCnt;
			case BuyType.EventPt:	return userData.eventPt;
			case BuyType.LivePt:	return userData.livePt;
			default:				return 0;
		}
	}

	/// <summary>
	/// 実行可能回数: how many draws the balance pays for at this price, uncapped (1000 at price
	/// 100 gives 10). A price of 0 is a free draw and gives 1; a negative price (unset) gives 0.
	/// </summary>
	public static int executeNum(this BuyType type, int price)
	{
		if (price < 0 || type == BuyType.NONE)
		{
			return 0;
		}
		if (price == 0)
		{
			return 1;
		}
		return type.userCurrentPoint() / price;
	}

	/// <summary>
	/// 価格アイコンのスプライト名. An empty name hides the icon.
	/// </summary>
	public static string GetIconName(BuyType type)
	{
		switch (type)
		{
			case BuyType.VM:		return "icon_sol_s";
			case BuyType.FriendPt:	return "icon_friend_s";
			case BuyType.Orb:		return "icon_orb_s";
			case BuyType.EventPt:	return "ep_icon";
			case BuyType.LivePt:	return "icon_lp";
			default:				return string.Empty;
		}
	}

	/// <summary>
	/// 価格アイコンの大きさ (localScale of the sprite), the sizes RewardTypeExt gives the same
	/// currencies.
	/// </summary>
	public static Vector3 GetIconSize(BuyType type)
	{
		switch (type)
		{
			case BuyType.VM:		return new Vector3(39.0f, 42.0f, 1.0f);
			case BuyType.FriendPt:	return new Vector3(49.0f, 36.0f, 1.0f);
			case BuyType.Orb:		return new Vector3(42.0f, 42.0f, 1.0f);
			case BuyType.EventPt:	return new Vector3(70.0f, 60.0f, 1.0f);
			case BuyType.LivePt:	return new Vector3(70.0f, 60.0f, 1.0f);
			default:				return Vector3.one;
		}
	}
}
