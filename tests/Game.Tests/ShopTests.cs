using Xunit;

/// <summary>
/// Issue 9: the shop, from my page through the footer, against the server stand-in.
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
			Assert.Contains("_itemNameLabel [label: 回復薬]", show);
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
}
