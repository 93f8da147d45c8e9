using System;
using Xunit;

/// <summary>
/// The menu and its side screens, each job from my page through the Player's commands against
/// the server stand-in.
/// </summary>
public class MenuTests
{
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
			// Each button shows the word of its key.
			foreach (string word in new[] { "フレンド", "アイテム", "カード図鑑", "お知らせ", "所属国変更", "オプション", "ヘルプ", "ムービー", "クレジット", "イベントコード", "キャンペーン", "名前変更", "通知設定" })
			{
				Assert.Contains("_localize [label: " + word + "]", show);
			}
			foreach (string[] entry in new[] { new[] { "アイテム", "S122_Item", "itemSelector/BackButton" }, new[] { "オプション", "S126_Option", "BackButton" },
				new[] { "ヘルプ", "S127_Help", "BackButton" }, new[] { "クレジット", "S128_Credit", "BackButton" }, new[] { "所属国変更", "S132_ChangeCountry", "_btnBack" } })
			{
				game.Run("click " + entry[0]);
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
	public void TheItemScreenListsTheUsersItemsWithTheirCounts()
	{
		using (GameRun game = AtTheMenu())
		{
			game.Run("click アイテム");
			string show = game.Run("show");
			// The seed user holds 3 + 1 + 5 items, each a row with its name and count.
			Assert.Contains("itemCountLabel [label: 9個]", show);
			Assert.Contains("itemname [label: 斬撃の書]\n              mFont\n            num [label: 3]", show.Replace("\r", ""));
			Assert.Contains("itemname [label: 連射の書]\n              mFont\n            num [label: 5]", show.Replace("\r", ""));
			// With the fire element unchecked, the book of a fire skill (斬撃) leaves the list.
			game.Run("click fireCheckBox");
			show = game.Run("show");
			Assert.DoesNotContain("斬撃の書", show);
			Assert.Contains("itemname [label: 連射の書]", show);
		}
	}

	[Fact]
	public void TheNewsRowsOpenTheirDetailTheTabsSwitchTheListAndBackLeadsToMyPage()
	{
		using (GameRun game = AtTheMenu())
		{
			// The events' tab lists its event; a row opens its detail, whose close button shuts it.
			game.Run("click お知らせ");
			game.Run("click 新春キャンペーン");
			Assert.Contains("detailLabel [label: 期間中オーブの獲得量が2倍]", game.Run("show"));
			game.Run("click CloseButton");
			Assert.DoesNotContain("detailLabel", game.Run("show"));
			// The management tab lists the other event.
			game.Run("click tabManagement");
			string show = game.Run("show");
			Assert.Contains("label [label: レイドボス出現]", show);
			Assert.DoesNotContain("新春キャンペーン", show);
			game.Run("click BackButton");
			Assert.Equal("S102_MyPage", game.currentScene);
		}
	}

	[Fact]
	public void OptionVolumesStayInThePlayerPrefs()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = GameRun.SignedIn(dataPath))
		{
			game.Run("click MenuButton");
			game.Run("click オプション");
			// The BGM slider's box spans x 280 to 680 at y 320: a finger dragged to its left end turns the music off.
			game.Run("drag 480 320 270 320");
			game.Run("click BackButton");
		}
		using (GameRun game = GameRun.Restarted(dataPath))
		{
			Type prefs = game.Type("UnityEngine.PlayerPrefs");
			Assert.Equal(0f, (float)prefs.GetMethod("GetFloat").Invoke(null, new object[] { "BVolume", 1f }));
			game.Run("click MenuButton");
			game.Run("click オプション");
			// The option screen shows it again on its slider.
			object slider = game.Type("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { "_bgm_slider" });
			object component = slider.GetType().GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(game.Type("UISlider")).Invoke(slider, null);
			Assert.Equal(0f, (float)GameRun.Member(component, "sliderValue"));
		}
	}

	[Fact]
	public void HelpShowsTheTopicsOfHelpMapAndATopicOpensItsPage()
	{
		using (GameRun game = AtTheMenu())
		{
			game.Run("click ヘルプ");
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
			game.Run("click ムービー");
			Assert.Equal("S120_Menu", game.currentScene);
			// The movie was downloaded and kept before it played.
			Assert.True((bool)game.Type("TDFileUtility").GetMethod("HasCashFile").Invoke(null, new object[] { "movie_001.mp4" }));
		}
	}

	[Fact]
	public void AnEventCodeAndAnInviteIdAreSentAndTheirAnswersShown()
	{
		using (GameRun game = AtTheMenu())
		{
			game.Run("click イベントコード");
			game.Run("type input SPRING2014");
			game.Run("click dialog/OkButton");
			Assert.Contains("_titleLabel [label: 活動碼]", game.Run("show"));
			game.Run("click OkButton");
			Assert.Equal("S120_Menu", game.currentScene);
			// Another user's invite id (a user's id).
			game.Run("click キャンペーン");
			game.Run("type input 2000001");
			game.Run("click dialog/OkButton");
			Assert.Contains("_titleLabel [label: 招待特典]", game.Run("show"));
			game.Run("click OkButton");
			Assert.Equal("S120_Menu", game.currentScene);
		}
	}

	[Fact]
	public void AnEmptyOrUnknownCodeIsRefusedWithTheStatusDialog()
	{
		using (GameRun game = AtTheMenu())
		{
			game.Run("click イベントコード");
			game.Run("click dialog/OkButton");
			Assert.Contains("StatusCode : 0001", game.Run("show"));
			game.Run("click OkButton");
			Assert.Equal("S131_EventCode", game.currentScene);
			game.Run("click dialog/CancelButton");
			// One's own invite id is no invitation.
			game.Run("click キャンペーン");
			game.Run("type input " + GameRun.Member(game.userData, "inviteId"));
			game.Run("click dialog/OkButton");
			Assert.Contains("StatusCode : 0001", game.Run("show"));
		}
	}

	[Fact]
	public void ANewNameIsKeptAndShownOnMyPage()
	{
		using (GameRun game = AtTheMenu())
		{
			game.Run("click 名前変更");
			game.Run("type _inputLabel Neo");
			game.Run("click _changeButton");
			game.Run("click YesButton");
			Assert.Equal("S120_Menu", game.currentScene);
			game.Run("click BackButton");
			Assert.Contains("_label_Name [label: 二等兵 Neo]", game.Run("show"));
		}
	}

	[Fact]
	public void AnEmptyNameIsRefusedBeforeItIsSent()
	{
		using (GameRun game = AtTheMenu())
		{
			game.Run("click 名前変更");
			game.Run("click _changeButton");
			Assert.Contains("_messageLabel [label: ニックネームを入力してください。]", game.Run("show"));
			Assert.Equal("テスター", GameRun.Member(game.userData, "nickname"));
		}
	}

	[Fact]
	public void ANewCountryIsKeptAndItsAssetsLoadedBeforeTheMenuReturns()
	{
		using (GameRun game = AtTheMenu())
		{
			game.Run("click 所属国変更");
			// From Randim (1), one to the right: Murakumo (4).
			game.Run("click _btnChangeR");
			game.Run("click _btnSelect");
			game.Run("click YesButton");
			Assert.Equal("S120_Menu", game.currentScene);
			// My page asks the server again: it kept the country.
			game.Run("click BackButton");
			Assert.Equal(4, (int)GameRun.Member(game.userData, "affiliation"));
			// The first change was the free one: the second costs one orb.
			game.Run("click MenuButton");
			game.Run("click 所属国変更");
			game.Run("click _btnChangeR");
			game.Run("click _btnSelect");
			Assert.Contains("_messageLabel [label: 消費寶珠１個", game.Run("show"));
			game.Run("click YesButton");
			Assert.Equal(4, (int)GameRun.Member(game.userData, "orbCnt"));
		}
	}

	[Fact]
	public void AChangeWithoutTheOrbItCostsIsRefusedAndItsDialogLeadsBackToTheMenu()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// The premium draw spends the user's 5 orbs; the gacha's return leads to my page.
			game.Run("click GachaButton");
			game.Run("click Button");
			game.Run("click enterButton");
			game.ChangeScene("S102_MyPage");
			game.Run("click MenuButton");
			// The first change is free; the second costs an orb, which the server finds missing.
			for (int i = 0; i < 2; i++)
			{
				game.Run("click 所属国変更");
				game.Run("click _btnChangeR");
				game.Run("click _btnSelect");
				game.Run("click YesButton");
			}
			Assert.Contains("StatusCode : 0001", game.Run("show"));
			game.Run("click OkButton");
			Assert.Equal("S120_Menu", game.currentScene);
		}
	}

	[Fact]
	public void ASerialIsIssuedForACampaignKeptByTheServerAndItsClaimIsAnswered()
	{
		using (GameRun game = AtTheMenu())
		{
			game.Run("click シリアルコード");
			Assert.Contains("_detailText [label: 連動アプリを起動するとオーブをプレゼント]", game.Run("show"));
			// The plug-in issues a serial, which is registered; the partner app is not installed: the store is offered.
			game.Run("click 00001_reward/Row(Clone)/_rightButton");
			Assert.Contains("_titleLabel [label: 連動APP未下載]", game.Run("show"));
			game.Run("click YesButton");
			// A claim: the plug-in's check finds the serial not used, as no partner app is here; the screen says so.
			game.Run("click 00001_reward/Row(Clone)/_leftButton");
			Assert.Contains("_messageLabel [label: APP連動更新失敗。", game.Run("show"));
			game.Run("click OkButton");
			game.Run("click BackButton");
			game.Run("click BackButton");
			object campaign = ((System.Collections.IList)GameRun.Member(game.Static("TDDataManager", "instance"), "appserialData"))[0];
			Assert.Equal(4, (int)GameRun.Member(campaign, "serialStatus"));
			Assert.NotEmpty((string)GameRun.Member(campaign, "appSerial"));
		}
	}

	[Fact]
	public void TheNotificationSwitchIsSentAndKept()
	{
		using (GameRun game = AtTheMenu())
		{
			game.Run("click 通知設定");
			game.Run("click YesButton");
			Assert.Contains("[ff0000][接受推播通知][ffffff]已設定", game.Run("show"));
			game.Run("click OkButton");
			game.Run("click 通知設定");
			game.Run("click NoButton");
			Assert.Contains("[ff0000][不接受推播通知][ffffff]已設定", game.Run("show"));
			Assert.Equal("false", game.Type("UnityEngine.PlayerPrefs").GetMethod("GetString", new[] { typeof(string), typeof(string) }).Invoke(null, new object[] { "IsReceiveRemote", "" }));
		}
	}
}
