using System.Collections;
using Xunit;

/// <summary>
/// Issue 8: the card screens, from my page through the footer's card menu, against the server stand-in's cards
/// (fourteen of nine kinds; the deck holds the first three).
/// </summary>
public class CardTests
{
	const string Tile = "CardTableItemWidget(Clone)";

	static GameRun CardMenu(string dataPath = null)
	{
		GameRun game = GameRun.SignedIn(dataPath);
		game.Run("click CardButton");
		return game;
	}

	static object UserData(GameRun game)
	{
		return GameRun.Member(game.Static("TDDataManager", "instance"), "userData");
	}

	[Fact]
	public void CardMenuShowsTheDeckCostCoinsAndCards()
	{
		using (GameRun game = CardMenu())
		{
			Assert.Equal("S104_Card", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("costLabel [label: 18/30]", show);
			Assert.Contains("vmLabel [label: 3000]", show);
			Assert.Contains("cardCountLabel [label: 14/100]", show);
		}
	}

	[Fact]
	public void ACardSwappedIntoTheDeckIsSavedAndShowsSoAfterARestart()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = CardMenu(dataPath))
		{
			game.Run("click BuildButton");
			Assert.Contains("skill [label: 氷結]", game.Run("show"));
			// The second slot's card opens the selector at it; the sixth tile (光の僧侶) is picked.
			game.Run("click Slot02");
			game.Run("click 00005/" + Tile);
			Assert.Contains("cardNameLabel [label: 光の僧侶]", game.Run("show"));
			game.Run("click okButton");
			Assert.Contains("skill [label: 回復]", game.Run("show"));
			game.Run("click DeckBuildButton");
			Assert.Equal("S104_Card", game.currentScene);
		}
		using (GameRun game = GameRun.Visited(dataPath))
		{
			game.Run("tap");
			for (int i = 0; i < 3 && game.currentScene != "S102_MyPage"; i++)
			{
				game.Run("click OkButton");
				game.Run("tap");
			}
			game.Run("click CardButton");
			game.Run("click BuildButton");
			string show = game.Run("show");
			Assert.Contains("skill [label: 回復]", show);
			Assert.DoesNotContain("skill [label: 氷結]", show);
		}
	}

	[Fact]
	public void ADeckOverTheUsersCostIsRefused()
	{
		using (GameRun game = CardMenu())
		{
			UserData(game).GetType().GetProperty("deckCost").SetValue(UserData(game), 19);
			game.Run("click BuildButton");
			// 水の精霊 (cost 8, the eleventh tile) for 氷の魔導士 (6) makes 20.
			game.Run("click Slot02");
			game.Run("click 00010/" + Tile);
			game.Run("click okButton");
			Assert.Contains("costLabel [label: [FF0000]20/19[FFFFFF]]", game.Run("show"));
			game.Run("click DeckBuildButton");
			string show = game.Run("show");
			Assert.Contains("S010_AlertDialog", show);
			Assert.Contains("已超過最大COST", show);
			Assert.Equal("S104_Card_Build", game.currentScene);
		}
	}

	[Fact]
	public void SoldCardsRaiseTheCoinsByTheirPriceSum()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click SellButton");
			// Many can be chosen at once: a tap chooses the tile's card.
			game.Run("click 00000/" + Tile);
			game.Run("click 00001/" + Tile);
			string show = game.Run("show");
			Assert.Contains("label [label: +500]", show);
			Assert.Contains("label [label: 2張選擇中]", show);
			game.Run("click _sellButton");
			Assert.Contains("_beforeAfterLabel [label: 卡片張數：14 → 12]", game.Run("show"));
			game.Run("click SellConfirm/OkButton");
			Assert.Contains("所持金幣:3000->3500", game.Run("show"));
			Assert.Equal(3500, GameRun.Member(UserData(game), "vm"));
			Assert.Equal(12, ((ICollection)GameRun.Member(UserData(game), "cardData")).Count);
		}
	}

	[Fact]
	public void TheSellListLeavesOutTheDeckCards()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click SellButton");
			string show = game.Run("show");
			Assert.Contains("00010", show);
			Assert.DoesNotContain("00011", show);
		}
	}
}
