using Xunit;

/// <summary>
/// The shop, from my page through the footer, against the server stand-in.
/// </summary>
public class ShopTests
{
	[Fact]
	public void AnItemBoughtInTheShopCostsItsPriceAndIsHeldOnceMore()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			game.Run("click ShopButton");
			Assert.Equal("S105_Shop", game.currentScene);
			Assert.Contains("_label_ShopLevel [label: 商店　Lv.2]", game.Run("show"));
			// The recommended products (GetShopInfo) stand in the list, each with its price and count held.
			game.Run("click Category1");
			string show = game.Run("show");
			Assert.Contains("_itemNameLabel [label: 斬撃の書]", show);
			Assert.Contains("_value [label: 1]", show);
			Assert.Contains("_itemCountLabel [label: [000000]所持×3]", show);
			// A product the user can pay for opens the buy dialog with the balance before and after.
			game.Run("click ProductItemsWidget(Clone)");
			show = game.Run("show");
			Assert.Contains("_title [label: 道具購買]", show);
			Assert.Contains("_confirmMessageLabel [label: 確認購買？\n所持金幣數:3000→2999]", show);
			// Bought (BuyProductsItems), the result dialog says so; the coins are down, one more is held.
			game.Run("click _buyButton");
			Assert.Contains("_topMessageLabel [label: 已購買道具。]", game.Run("show"));
			game.Run("click _shopResultDialog/_noButton");
			game.Run("click ReturnButton");
			Assert.Contains("_labelVM [label: 2999]", game.Run("show"));
			game.Run("click Category1");
			Assert.Contains("_itemCountLabel [label: [000000]所持×4]", game.Run("show"));
		}
	}

	[Fact]
	public void AProductDearerThanTheOrbsHeldIsRefusedAndOffersTheOrbList()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// The sand costs 10 orbs; the user holds 5.
			game.Run("click ShopButton");
			game.Run("click Category2");
			game.Run("click 00001/ProductItemsWidget(Clone)");
			string show = game.Run("show");
			Assert.Contains("_title [label: 寶珠不足]", show);
			Assert.DoesNotContain("_buyButton", show);
			// Its orb button slides in the orb list (GetPaymentItems), each pack with its price.
			game.Run("click _orbButton");
			show = game.Run("show");
			Assert.DoesNotContain("_shopConfirmDialog", show);
			Assert.Contains("2 [label: 30個 500元]", show);
		}
	}

	[Fact]
	public void AnOrbPackChosenAsksTheServerForACheckIdAndLeavesTheOrbsToTheStore()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			game.Run("click ShopButton");
			game.Run("click Category2");
			game.Run("click 00001/ProductItemsWidget(Clone)");
			game.Run("click _orbButton");
			// The pack (PaymentStart) is handed to the store with the server's check id, kept for a recovery;
			// the store (PurchasePlugin) records the request only: no orbs are added.
			game.Run("click 2");
			object plugin = game.Static("PurchasePlugin", "instance");
			Assert.Equal("1", plugin.GetType().GetMethod("GetReqId").Invoke(plugin, null));
			object user = game.userData;
			Assert.Equal(5, GameRun.Member(user, "orbCnt"));
		}
	}

	[Fact]
	public void ADrawConfirmedInTheGachaCostsItsPriceAndGivesTheCard()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// The gacha menu (GetGacyaPrice) shows each draw with its price; the premium draw costs 5 orbs.
			game.Run("click GachaButton");
			Assert.Equal("S105_Gacha", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("_onceValue [label: ×5]", show);
			Assert.Contains("cardCountLabel [label: 14/100]", show);
			// Its button slides in the confirm panel with the balance before and after.
			game.Run("click Button");
			show = game.Run("show");
			Assert.Contains("title [label: 召喚確認]", show);
			Assert.Contains("onceAfterLabel [label: 寶珠：5→0]", show);
			// Drawn (PlayPayGacya): the orbs are spent and the card stands in the user's cards.
			game.Run("click enterButton");
			show = game.Run("show");
			Assert.Contains("orbLabel [label: 0]", show);
			Assert.Contains("cardCountLabel [label: 15/100]", show);
			// The result's card list (S105_GachaCardResult) shows the drawn card in its detail.
			Assert.Contains("nameLabel [label: 見習い槍兵]", show);
			// Its return button slides the list out and the menu back, rebuilt; with no orbs left a second
			// draw is refused: no enter button, the orb purchase button instead.
			game.Run("click CardSelector/ReturnButton");
			Assert.Contains("GachaMenuButton(Clone)", game.Run("show"));
			game.Run("click Button");
			show = game.Run("show");
			Assert.Contains("message [label: \n寶珠不足。]", show);
			Assert.DoesNotContain("enterButton", show);
			// The orb purchase button opens the orb list (S105_Shop_Orb).
			game.Run("click orbPurchaseButton");
			Assert.Equal("S105_Shop_Orb", game.currentScene);
			Assert.Contains("2 [label: 30個 500円]", game.Run("show"));
			// Its mask leads back to the gacha.
			game.Run("click mask");
			Assert.Equal("S105_Gacha", game.currentScene);
		}
	}

	[Fact]
	public void TheFriendDrawChosenByItsPriceDrawsTenCards()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// The friend draw's menu button, chosen by the price it shows, offers ten cards for 1000 of the 1100 friend points.
			game.Run("click GachaButton");
			game.Run("click ×100");
			Assert.Contains("tenAfterLabel [label: 友情：1100→100]", game.Run("show"));
			game.Run("click enter10Button");
			string show = game.Run("show");
			Assert.Contains("frindPointLabel [label: 100]", show);
			Assert.Contains("cardCountLabel [label: 24/100]", show);
		}
	}

	[Fact]
	public void ASkillBookChosenFromTheSkillPurchaseListIsBoughtForItsPriceAndKept()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = GameRun.SignedIn(dataPath))
		{
			// The shop's skill purchase card lists the skill books, each with its price.
			game.Run("click ShopButton");
			game.Run("click ITEMButton");
			Assert.Matches("itemname \\[label: 氷結の書\\]\n *mFont\n *value \\[label: 800\\]", game.Run("show").Replace("\r", ""));
			// One chosen opens the purchase dialog; bought (BuyShopItemOne), the result offers to learn its skill.
			game.Run("click 氷結の書");
			Assert.Contains("buttomMessage [label: 確認購買？\n所持金幣數:3000→2200]", game.Run("show"));
			game.Run("click yesButton");
			Assert.Contains("topMessage [label: 已購買道具\n馬上學習技能？]", game.Run("show"));
			Assert.Equal(2200, GameRun.Member(game.userData, "vm"));
		}
		// The server kept the purchase: on a later start the coins are still spent and the book held twice.
		using (GameRun game = GameRun.Restarted(dataPath))
		{
			Assert.Contains("_labelVM [label: 2200]", game.Run("show"));
			game.Run("click MenuButton");
			game.Run("click アイテム");
			Assert.Contains("itemname [label: 氷結の書]\n              mFont\n            num [label: 2]", game.Run("show").Replace("\r", ""));
		}
	}

	[Fact]
	public void AnItemUsedInTheExchangeIsHeldOnceLess()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// My page's item icon opens the exchange (GetPossessedItems): the items held, each with its count.
			game.Run("click _viewIcon/11");
			Assert.Equal("S105_PossessedItems", game.currentScene);
			Assert.Contains("_value [label: × 3]", game.Run("show"));
			// One chosen opens the use dialog with the count before and after; used (UsePossessedItems), the result
			// dialog says so and the list shows one less.
			game.Run("click 00000/PossessedItemsWidget(Clone)");
			Assert.Contains("_confirmMessageLabel [label: 確認使用？\n所持數:3→2]", game.Run("show"));
			game.Run("click _useButton");
			string show = game.Run("show");
			Assert.Contains("_topMessageLabel [label: 已使用道具。]", show);
			Assert.Contains("_value [label: × 2]", show);
			game.Run("click ReturnButton");
			Assert.Equal("S102_MyPage", game.currentScene);
		}
	}

	[Fact]
	public void TheShopLevelsPresentsShowInTheirWindowAndAreReceivedFromThePresentBox()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// The shop opens with its level's presents in their window; the reward button takes them.
			game.Run("click ShopButton");
			string show = game.Run("show");
			Assert.Contains("titleName [label: 商店LV提升！]", show);
			Assert.Contains("_valueLabel [label: 金幣×500]", show);
			game.Run("click rewardButton");
			Assert.DoesNotContain("gachaPresentPanel", game.Run("show"));
			// They wait in the present box, the fifth and sixth of its presents. Its pool of five rows draws no sixth
			// until a drag up over the list (from its fourth row, at y 170) scrolls it in; then it is received.
			game.Run("click _firstShopDialog");
			game.Run("click ReturnButton");
			game.Run("click _viewIcon/2");
			Assert.Contains("message [label: ショップLv.2]", game.Run("show"));
			Assert.StartsWith("no such object", game.Run("click 00005/Row(Clone)"));
			game.Run("drag 480 170 480 420");
			game.Run("click 00005/Row(Clone)");
			game.Run("click yesButton");
			Assert.Contains("middleMessage [label: 數量：1]", game.Run("show"));
		}
	}
}
