// The game-server stand-in's gacha and payment services. A draw (PlayPayGacya, PlayFriendshipGacya, PlayEventGacya:
// count cards; PlayStepupGacha: the step's cardCount) costs the price that GetGacyaPrice's seed gives that gacha,
// times the count, in the currency of its buyType (0 coins, 1 friend points, 2 orbs, 3 event points, 4 live
// points), and gives the cards of the card map in turn (the n-th card of the map, n the number of cards held);
// a price the user cannot pay answers status 1. PaymentStart answers a check id; the payment is the store's.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ProtocolService;
using ProtocolStruct;

public partial class GameServer
{
	private int _lastCheckId;

	private void ServeGacha(Call call)
	{
		User user = call.user;
		switch (call.name)
		{
			case "PlayPayGacya":
			{
				PlayPayGacya.Response r = (PlayPayGacya.Response)call.response;
				r.status = Draw(user, "priceInfo", "gachaId", call.Get<int>("gachaId"), call.Get<int>("count"), out r.cardInfo, out r.remainCash);
				break;
			}
			case "PlayFriendshipGacya":
			{
				PlayFriendshipGacya.Response r = (PlayFriendshipGacya.Response)call.response;
				r.status = Draw(user, "priceInfo", "gachaId", call.Get<int>("gachaId"), call.Get<int>("count"), out r.cardInfo, out r.remainCash);
				break;
			}
			case "PlayEventGacya":
			{
				PlayEventGacya.Response r = (PlayEventGacya.Response)call.response;
				r.status = Draw(user, "priceInfo", "gachaId", call.Get<int>("gachaId"), call.Get<int>("count"), out r.cardInfo, out r.remainCash);
				break;
			}
			case "PlayStepupGacha":
			{
				PlayStepupGacha.Response r = (PlayStepupGacha.Response)call.response;
				r.status = Draw(user, "stepupPriceInfo", "stepupStepId", call.Get<int>("stepupStepId"), 1, out r.cardInfo, out r.remainCash);
				break;
			}
			case "PaymentStart":
				((PaymentStart.Response)call.response).checkId = (++_lastCheckId).ToString();
				break;
		}
	}

	/// <summary>
	/// Pays count times the price of the seed's gacha (in list, where key is id) and gives its cards; 0, or 1 when
	/// there is no such gacha or the user cannot pay.
	/// </summary>
	private int Draw(User user, string list, string key, int id, int count, out CardInfo[] drawn, out RemainCash remainCash)
	{
		drawn = new CardInfo[0];
		remainCash = new RemainCash();
		JToken gacha = null;
		foreach (JToken info in _serviceSeeds["GetGacyaPrice"][list])
		{
			if ((int)info[key] == id)
			{
				gacha = info;
			}
		}
		if (gacha == null)
		{
			return 1;
		}
		if (gacha["cardCount"] != null)
		{
			count = (int)gacha["cardCount"];
		}
		int buyType = (int)gacha["buyType"];
		int price = (int)gacha["price"] * (gacha["cardCount"] != null ? 1 : count);
		UserInfo userInfo = user.userInfo;
		int[] balances = { userInfo.vm, userInfo.friendPt, userInfo.orbCnt, userInfo.eventPt, userInfo.livePt };
		if (buyType < 0 || buyType >= balances.Length || balances[buyType] < price)
		{
			return 1;
		}
		int left = balances[buyType] - price;
		switch (buyType)
		{
			case 0: userInfo.vm = left; break;
			case 1: userInfo.friendPt = left; break;
			case 2: userInfo.orbCnt = left; break;
			case 3: userInfo.eventPt = left; break;
			case 4: userInfo.livePt = left; break;
		}
		remainCash = new RemainCash { type = buyType, cash = left };
		JArray cardMap = JArray.Parse(ReadMapJson(CardMap.FileName) ?? "[]");
		List<CardInfo> cards = new List<CardInfo>();
		for (int i = 0; i < count && cardMap.Count > 0; i++)
		{
			cards.Add(GiveCard(user, (int)cardMap[user.cards.Count % cardMap.Count]["cardId"]));
		}
		drawn = cards.ToArray();
		return 0;
	}
}
