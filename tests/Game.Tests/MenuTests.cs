using System;
using System.Reflection;
using Xunit;

/// <summary>
/// Issue 5: the menu and its side screens, each job from my page through the Player's commands against
/// the server stand-in.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// A tap on the menu's entry of that key: the entries are clones of one button, told apart by their labels.
	/// </summary>
	static void Entry(GameRun game, string key)
	{
		object menu = game.Type("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { "S120_Menu" });
		MethodInfo buttons = menu.GetType().GetMethod("GetComponentsInChildren", Type.EmptyTypes).MakeGenericMethod(game.Type("S120_Button"));
		foreach (object button in (Array)buttons.Invoke(menu, null))
		{
			if ((string)GameRun.Member(GameRun.Member(button, "localize"), "key") == "S120_Button_Text_" + key)
			{
				game.Type("UICamera").GetMethod("SimulateClick").Invoke(null, new[] { GameRun.Member(button, "gameObject") });
			}
		}
		game.Run("wait");
	}

	static GameRun AtTheMenu()
	{
		GameRun game = GameRun.SignedIn();
		game.Run("click MenuButton");
		return game;
	}

	[Fact]
	public void TheMenuShowsItsEntriesAndEachGoesToItsScreenAndBack()
	{
		using (GameRun game = AtTheMenu())
		{
			Assert.Equal("S120_Menu", game.currentScene);
			string show = game.Run("show");
			foreach (string key in new[] { "Friend", "Item", "CardBook", "NewArrival", "ChangeCountry", "Option", "Help", "Movie", "Credit", "EventCode", "Incentive", "ChangeName", "Push" })
			{
				Assert.Contains("_localize [label: S120_Button_Text_" + key + "]", show);
			}
			foreach (string[] entry in new[] { new[] { "Item", "S122_Item", "itemSelector/BackButton" }, new[] { "Option", "S126_Option", "BackButton" },
				new[] { "Help", "S127_Help", "BackButton" }, new[] { "Credit", "S128_Credit", "BackButton" }, new[] { "ChangeCountry", "S132_ChangeCountry", "_btnBack" } })
			{
				Entry(game, entry[0]);
				Assert.Equal(entry[1], game.currentScene);
				game.Run("click " + entry[2]);
				Assert.Equal("S120_Menu", game.currentScene);
			}
			// The menu's own back leads to my page.
			game.Run("click BackButton");
			Assert.Equal("S102_MyPage", game.currentScene);
		}
	}

	[Fact]
	public void TheItemScreenCountsTheUsersItems()
	{
		using (GameRun game = AtTheMenu())
		{
			Entry(game, "Item");
			// The seed user holds 3 + 1 + 5 items.
			Assert.Contains("itemCountLabel [label: 9個]", game.Run("show"));
		}
	}

	[Fact]
	public void OptionVolumesStayInThePlayerPrefs()
	{
		using (GameRun game = AtTheMenu())
		{
			Entry(game, "Option");
			// A drag moves the slider (the Player has no drag): the option screen hears of it.
			object slider = GameRun.Member(GameRun.Member(game.Type("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { "_bgm_slider" }), "transform"), "gameObject");
			object component = slider.GetType().GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(game.Type("UISlider")).Invoke(slider, null);
			component.GetType().GetProperty("sliderValue").SetValue(component, 0.25f);
			game.Run("click BackButton");
			Type prefs = game.Type("UnityEngine.PlayerPrefs");
			Assert.Equal(0.25f, (float)prefs.GetMethod("GetFloat").Invoke(null, new object[] { "BVolume", 0f }));
		}
	}

	[Fact]
	public void HelpShowsTheTopicsOfHelpMapAndATopicOpensItsPage()
	{
		using (GameRun game = AtTheMenu())
		{
			Entry(game, "Help");
			string show = game.Run("show");
			Assert.Contains("_ui_name [label: 遊び方]", show);
			Assert.Contains("_ui_name [label: カード]", show);
			// The FAQ topic is not on the main list but on the support list.
			Assert.DoesNotContain("_ui_name [label: Q&A]", show);
			game.Run("click MainCategoryTable/0000");
			show = game.Run("show");
			Assert.Contains("_ui_name [label: クエスト]", show);
			Assert.Contains("_ui_name [label: デッキ]", show);
			game.Run("click SubCategoryTable/0001");
			Assert.Contains("Description [label: カードを編成する]", game.Run("show"));
			// Back goes the same way down: to the topic's list, then to the main list, then to the menu.
			game.Run("click BackButton");
			game.Run("click BackButton");
			game.Run("click BackButton");
			Assert.Equal("S120_Menu", game.currentScene);
		}
	}

	[Fact]
	public void TheMoviePlaysAndReturnsToTheMenu()
	{
		using (GameRun game = AtTheMenu())
		{
			Entry(game, "Movie");
			Assert.Equal("S120_Menu", game.currentScene);
			// The movie was downloaded and kept before it played.
			Assert.True((bool)game.Type("TDFileUtility").GetMethod("HasCashFile").Invoke(null, new object[] { "movie_001.mp4" }));
		}
	}
}
