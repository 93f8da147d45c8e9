using System;
using System.Collections;
using System.Linq;
using Xunit;

/// <summary>
/// The card screens, from my page through the footer's card menu, against the server stand-in's cards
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
		using (GameRun game = GameRun.Restarted(dataPath))
		{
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
			game.userData.GetType().GetProperty("deckCost").SetValue(game.userData, 19);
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
			Assert.Equal(3500, GameRun.Member(game.userData, "vm"));
			Assert.Equal(12, ((ICollection)GameRun.Member(game.userData, "cardData")).Count);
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

	[Fact]
	public void SynthesisRaisesTheBaseCardAndUsesUpTheMaterials()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click SynthesisButton");
			// The base (風の弓使い, level 3, 40 exp) is picked in its detail; two level-1 materials at a tap each.
			game.Run("click BaseSelectButton");
			game.Run("click 00000/" + Tile);
			game.Run("click okButton");
			game.Run("click MaterialSelectButton");
			game.Run("click 00004/" + Tile);
			game.Run("click 00008/" + Tile);
			game.Run("click CardSelector/ReturnButton");
			Assert.Contains("expLabel [label: 120]", game.Run("show"));
			game.Run("click cardMainWindow/synthesisButton");
			string show = game.Run("show");
			Assert.Contains("levelLabel [label: [FF8800]4[FFFFFF]]", show);
			Assert.Contains("expLabel [label: [FF8800]60[FFFFFF]]", show);
			Assert.Equal(12, ((ICollection)GameRun.Member(game.userData, "cardData")).Count);
			Assert.Equal(2800, GameRun.Member(game.userData, "vm"));
		}
	}

	[Fact]
	public void NeitherTheDecksCardsNorTheBaseAreSynthesisMaterial()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click SynthesisButton");
			// The base is 光の僧侶 of no deck, the last of the fourteen tiles.
			game.Run("click BaseSelectButton");
			game.Run("click 00013/" + Tile);
			game.Run("click okButton");
			game.Run("click MaterialSelectButton");
			// Ten materials: the fourteen but the deck's three and the base.
			string show = game.Run("show");
			Assert.Contains("00009", show);
			Assert.DoesNotContain("00010", show);
		}
	}

	[Fact]
	public void TheSortDropDownReordersTheCardList()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click ListButton");
			// A tap on the shown sort opens the list, a tap on a sort picks it, the apply button sorts by it.
			game.Run("click sortList/DDL_SortContent(Clone)(Clone)");
			game.Run("click 稀有度最高順序");
			game.Run("click applyButton");
			game.Run("click 00000/" + Tile);
			Assert.Contains("cardNameLabel [label: 水の精霊]", game.Run("show"));
		}
	}

	static GameRun ClassChange()
	{
		GameRun game = CardMenu();
		game.Run("click ClassButton");
		// The first visit's talk goes on at a tap each.
		for (int i = 0; i < 4; i++)
		{
			game.Run("tap");
		}
		return game;
	}

	[Fact]
	public void ClassChangeEvolvesTheBaseCardWithItsTwin()
	{
		using (GameRun game = ClassChange())
		{
			// 氷の魔導士 of the deck, evolved with its twin outside the deck.
			game.Run("click _mainBaseButton");
			game.Run("click 00000/" + Tile);
			game.Run("click okButton");
			game.Run("click _mainMaterialButton");
			game.Run("click 00001/" + Tile);
			game.Run("click okButton");
			game.Run("click _classchangeButton");
			string show = game.Run("show");
			Assert.Contains("nameLabel [label: 氷の大魔導士]", show);
			Assert.Contains("cardCountlabel [label: 13/100張]", show);
		}
	}

	[Fact]
	public void ACardOfTheDeckIsNoEvolutionMaterialAndACardWithoutEvolutionNoBase()
	{
		using (GameRun game = ClassChange())
		{
			game.Run("click _mainBaseButton");
			// Only the two 氷の魔導士 can evolve.
			Assert.Contains("no such object", game.Run("click 00002/" + Tile));
			game.Run("click 00001/" + Tile);
			game.Run("click okButton");
			game.Run("click _mainMaterialButton");
			game.Run("click 00000/" + Tile);
			game.Run("click okButton");
			game.Run("click _classchangeButton");
			Assert.DoesNotContain("氷の大魔導士", game.Run("show"));
			Assert.Equal(14, ((ICollection)GameRun.Member(game.userData, "cardData")).Count);
		}
	}

	[Fact]
	public void ASkillBookTeachesTheChosenCardItsSkill()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click SkillButton");
			// The first visit's talk goes on at a tap each.
			for (int i = 0; i < 4; i++)
			{
				game.Run("tap");
			}
			// The item list shows the skill books; the second row is chosen by its name (氷結の書, one of them).
			game.Run("click _selectButton");
			game.Run("wait 3");
			game.Run("click 氷結の書");
			Assert.Contains("label [label: 氷結の書]", game.Run("show"));
			// 炎の剣士 (斬撃) is the target card; the confirmation warns that the skill is replaced.
			game.Run("click _targetCardButton");
			game.Run("click 00000/" + Tile);
			game.Run("click okButton");
			game.Run("click _learnSkillButton");
			Assert.Contains("※當前技能將會消失", game.Run("show"));
			game.Run("click confirmDialog/YesButton");
			string show = game.Run("show");
			Assert.Contains("normalSkillLabel [label: 斬撃]", show);
			Assert.Contains("normalSkillLabel [label: 氷結]", show);
			// The one book is used up: it leaves the user's items.
			Assert.Equal(2, ((IList)GameRun.Member(game.userData, "itemData")).Count);
		}
	}

	[Fact]
	public void TransformedCardsGiveTheirRuruAndGo()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click TransformButton");
			// 大地の騎士 (40) and 雷の槍兵 (10), outside the deck.
			game.Run("click 00000/" + Tile);
			game.Run("click 00001/" + Tile);
			Assert.Contains("label [label: +50]", game.Run("show"));
			game.Run("click _sellButton");
			Assert.Contains("[FF0000]含有稀有卡片[FFFFFF]", game.Run("show"));
			game.Run("click SellConfirm/OkButton");
			Assert.Contains("所持露露之涙:0->50", game.Run("show"));
			Assert.Equal(50, GameRun.Member(game.userData, "ruru"));
			Assert.Equal(12, ((ICollection)GameRun.Member(game.userData, "cardData")).Count);
		}
	}

	[Fact]
	public void TheCardListShowsACardsDetailAndItsSkill()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click ListButton");
			// Every card is listed (the deck's too); a tap opens the card's detail, a tap on its skill the skill's.
			game.Run("click 00002/" + Tile);
			game.Run("click normalSkillLabel");
			string show = game.Run("show");
			Assert.Contains("cardNameLabel [label: 炎の剣士]", show);
			Assert.Contains("levelLabel [label: 1/30]", show);
			Assert.Contains("0_lbl [label: 斬撃で攻撃する]", show);
			Assert.Contains("label [label: 14/100張]", show);
		}
	}

	[Fact]
	public void AChosenSortReordersTheLibrary()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click CatalogButton");
			game.Run("wait 5");
			// The sort panel has a row a sort; by rarity the rarest come first, by card id within a rarity.
			game.Run("click SortButton");
			game.Run("click 稀有度最高順序");
			game.Run("click _sortRoot/CloseButton");
			Assert.Contains("_currentSortLabel [label: 稀有度\n最高順序]", game.Run("show"));
			object library = game.Type("UnityEngine.Object").GetMethod("FindObjectOfType", new[] { typeof(Type) })
				.Invoke(null, new object[] { game.Type("UIRoot_S123_CardLibrary") });
			// The cards that the table's drawn rows show, in the rows' order.
			object table = GameRun.Member(GameRun.Member(library, "_container"), "table");
			// Every card of the map is listed after the sort: each has an attack type of a listed category.
			Assert.Equal(18, ((Array)GameRun.Member(GameRun.Member(library, "_container"), "contentDatas")).Length);
			Func<int[]> drawnCards = () => ((Array)table.GetType().GetMethod("GetComponentsInChildren", Type.EmptyTypes)
				.MakeGenericMethod(game.Type("S123_LibraryListItemWidget")).Invoke(table, null)).Cast<object>()
				.Select(row => (int)GameRun.Member(GameRun.Member(GameRun.Member(row, "cardData"), "map"), "cardId")).ToArray();
			Assert.Equal(new[] { 4, 8, 3, 7, 9 }, drawnCards().Take(5));
			// Owned only: a drawn row for each owned card, the seen card 9 left out.
			game.Run("click FilterButton");
			game.Run("click _checkFound");
			game.Run("click _filtersRoot/CloseButton");
			game.Run("wait 5");
			Assert.Equal(new[] { 4, 8, 3, 7, 2, 6, 1, 5 }, drawnCards());
		}
	}

	[Fact]
	public void TheCatalogShowsGottenAndSeenCardsAndTheSeenCardsDetailHidesItsStatus()
	{
		using (GameRun game = CardMenu())
		{
			game.Run("click CatalogButton");
			game.Run("wait 5");
			// Met (the eight kinds owned and card 9 seen) and owned, of the eighteen cards.
			Assert.Contains("_currentCount [label: 9/18\n8/18]", game.Run("show"));
			// Filtered to the seen cards, the one left shows its mask; its detail shows its name, not its status.
			game.Run("click FilterButton");
			game.Run("click _checkGotten");
			game.Run("click _filtersRoot/CloseButton");
			game.Run("wait 5");
			game.Run("click Row(Clone)");
			game.Run("wait 5");
			string show = game.Run("show");
			Assert.Contains("nameLabel [label: 氷の大魔導士]", show);
			Assert.Contains("atkLabel [label: ？？？？？]", show);
			Assert.DoesNotContain("unknownMark", show);
		}
	}
}
