// The game-server stand-in's shop services. The products are the seed of services.json (GetShopInfo), each
// showing the count of it the user holds (the user's items). A product bought is paid with its price in the
// currency of its buyType (1 coins, 2 orbs, 3 friend points, 6 ruru), as the client shows it, and one more of it
// is held; a price the user cannot pay answers status 1. The exchange's items (GetPossessedItems) are the seed's
// items that the user holds; one used (UsePossessedItems) is held once less, one not held answers status 1.
// The presents of the shop's level (GetShopInfo's shopPresents) are answered the first time only, and put in the
// user's present box then. A skill book (BuyShopItemOne) is paid with the item map's price, in coins for its buyType 0, else
// in orbs, and held once more. An immediate effect (BuyImmediateEffect) costs one orb, as the purchase dialog shows: the stamina
// heal (type 1) fills the stamina, the battle time clear (2) ends the wait for the next dominion battle, the raid point heal
// (7) fills the raid points; without an orb, or for another type, status 1.
using System;
using System.Collections.Generic;
using ProtocolService;
using ProtocolStruct;

public partial class GameServer
{
	private void ServeShop(Call call)
	{
		User user = call.user;
		switch (call.name)
		{
			case "GetShopInfo":
			{
				GetShopInfoService.Response r = (GetShopInfoService.Response)call.response;
				r.productItems = ProductsOf(user);
				// The presents of the shop's level are answered once, as they are put in the present box.
				if (r.shopInfo == null || user.shopPresentsLevel >= r.shopInfo.level)
				{
					r.shopPresents = new ProtocolStruct.shopPresents[0];
					break;
				}
				user.shopPresentsLevel = r.shopInfo.level;
				foreach (ProtocolStruct.shopPresents present in r.shopPresents)
				{
					user.presents.Add(new PresentInfo { presentId = _nextPresentId, id = _nextPresentId++, userName = "ショップ", itemType = present.type,
						itemId = present.value, itemNum = present.count, date = Now(), reason = "ショップLv." + r.shopInfo.level });
				}
				break;
			}
			case "BuyProductsItems":
			{
				BuyProductsItemsService.Response r = (BuyProductsItemsService.Response)call.response;
				ProtocolStruct.ProductItems product = Array.Find(ProductsOf(user), o => o.itemId == call.Get<int>("itemId") && o.category == call.Get<int>("category"));
				if (product == null || !Pay(user.userInfo, product.buyType, product.buyPrice))
				{
					r.status = 1;
				}
				else
				{
					GiveItem(user, product.itemId, 1);
				}
				r.productItems = ProductsOf(user);
				break;
			}
			case "BuyShopItemOne":
			{
				BuyShopItemOne.Response r = (BuyShopItemOne.Response)call.response;
				int buyType = (int?)MapValue(ItemMap.FileName, "itemId", r.buyInfo.shopId, "buyType") ?? -1;
				int price = r.buyInfo.cnt * ((int?)MapValue(ItemMap.FileName, "itemId", r.buyInfo.shopId, "buyPrice") ?? 0);
				if (buyType == -1 || !Pay(user.userInfo, buyType == 0 ? 1 : 2, price))
				{
					r.status = 1;
				}
				else
				{
					GiveItem(user, r.buyInfo.shopId, r.buyInfo.cnt);
				}
				break;
			}
			case "GetPossessedItems":
				((GetPossessedItemsService.Response)call.response).possessedItems = PossessedOf(user);
				break;
			case "UsePossessedItems":
			{
				UsePossessedItemsService.Response r = (UsePossessedItemsService.Response)call.response;
				ItemInfo owned = user.items.Find(o => o.itemId == call.Get<int>("itemId"));
				if (owned == null || owned.itemCnt <= 0)
				{
					r.status = 1;
				}
				else
				{
					owned.itemCnt--;
				}
				r.possessedItems = PossessedOf(user);
				break;
			}
			case "BuyImmediateEffect":
			{
				BuyImmediateEffect.Response r = (BuyImmediateEffect.Response)call.response;
				int type = call.Get<int>("type");
				if (Array.IndexOf(new[] { 1, 2, 7 }, type) < 0 || !Pay(user.userInfo, 2, 1))
				{
					r.status = 1;
				}
				else if (type == 1)
				{
					user.userInfo.actPt = user.userInfo.maxActPt;
				}
				else if (type == 2)
				{
					user.userInfo.nextBtTime = Now();
				}
				else
				{
					user.userInfo.raidPointData.recoveryTime = Now();
					user.userInfo.raidPointData.pt = user.userInfo.raidPointData.maxPt;
				}
				break;
			}
		}
	}

	/// <summary>
	/// The seed's exchangeable items (GetPossessedItems) that the user holds, each with the count held.
	/// </summary>
	private ProtocolStruct.PossessedItems[] PossessedOf(User user)
	{
		List<ProtocolStruct.PossessedItems> held = new List<ProtocolStruct.PossessedItems>();
		foreach (ProtocolStruct.PossessedItems item in _serviceSeeds["GetPossessedItems"]["possessedItems"].ToObject<ProtocolStruct.PossessedItems[]>())
		{
			ItemInfo owned = user.items.Find(o => o.itemId == item.itemId);
			if (owned != null && owned.itemCnt > 0)
			{
				item.possessNum = owned.itemCnt;
				held.Add(item);
			}
		}
		return held.ToArray();
	}

	/// <summary>
	/// The seed's products, each with the count the user holds.
	/// </summary>
	private ProtocolStruct.ProductItems[] ProductsOf(User user)
	{
		ProtocolStruct.ProductItems[] products = _serviceSeeds["GetShopInfo"]["productItems"].ToObject<ProtocolStruct.ProductItems[]>();
		foreach (ProtocolStruct.ProductItems product in products)
		{
			ItemInfo owned = user.items.Find(o => o.itemId == product.itemId);
			product.possessNum = owned != null ? owned.itemCnt : 0;
		}
		return products;
	}

	/// <summary>
	/// The user holds count more of that item.
	/// </summary>
	private static void GiveItem(User user, int itemId, int count)
	{
		ItemInfo owned = user.items.Find(o => o.itemId == itemId);
		if (owned == null)
		{
			owned = new ItemInfo { itemId = itemId };
			user.items.Add(owned);
		}
		owned.itemCnt += count;
	}

	/// <summary>
	/// Takes the price from the balance of that currency; false, taking nothing, when it is short.
	/// </summary>
	private static bool Pay(UserInfo info, int buyType, int price)
	{
		switch (buyType)
		{
			case 1:
				if (info.vm < price) return false;
				info.vm -= price;
				return true;
			case 2:
				if (info.orbCnt < price) return false;
				info.orbCnt -= price;
				return true;
			case 3:
				if (info.friendPt < price) return false;
				info.friendPt -= price;
				return true;
			case 6:
				if (info.ruru < price) return false;
				info.ruru -= price;
				return true;
		}
		return false;
	}
}
