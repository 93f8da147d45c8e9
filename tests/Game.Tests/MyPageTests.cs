using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// From the start to my page (title, account, asset download, root and my page, login bonus,
/// alert dialog), each job through the Player's commands against the server stand-in.
/// </summary>
public class MyPageTests
{
	[Fact]
	public void TitleGoesOnToTheAccountScreenForANewUser()
	{
		using (GameRun game = GameRun.Visited(GameRun.NewDataPath()))
		{
			Assert.Equal("S100_Title", game.currentScene);
			game.Run("tap");
			Assert.Equal("S100_Title_Account", game.currentScene);
		}
	}

	[Fact]
	public void AssetLoadSavesTheServersListAndLoadsItsBundles()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = GameRun.Visited(dataPath))
		{
			game.Run("tap");
			// The new list is kept as the current one once every bundle of the user's set is loaded.
			Assert.Equal(8, File.ReadAllLines(Path.Combine(dataPath, "downloadList.dl")).Length);
			Assert.False(File.Exists(Path.Combine(dataPath, "downloadList_new.dl")));
			Assert.Contains("Atlas_Character_001", File.ReadAllText(Path.Combine(dataPath, "downloadList.dl")));
		}
	}

	[Fact]
	public void AnEmptyNameIsRefused()
	{
		using (GameRun game = GameRun.Visited(GameRun.NewDataPath()))
		{
			game.Run("tap");
			game.Run("click NoButton");
			game.Run("click _agreement/AgreeButton");
			game.Run("type _input ");
			game.Run("click OkButton");
			string show = game.Run("show");
			Assert.Contains("S010_AlertDialog", show);
			Assert.Contains("[label: ニックネームを入力してください。]", show);
			Assert.Contains("_setName", show);
		}
	}

	[Fact]
	public void SignInReachesMyPageWithTheHeaderFeedsEventsAndNotices()
	{
		using (GameRun game = GameRun.SignedIn(GameRun.NewDataPath()))
		{
			Assert.Equal("S102_MyPage", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("_labelCurrentLevel [label: 1]", show);
			Assert.Contains("_labelOrb [label: 5]", show);
			// The seed's 2500 coins and the 500 of the first day's login bonus.
			Assert.Contains("_labelVM [label: 3000]", show);
			Assert.Contains("_lbl_currentPt [label: 20", show);
			Assert.Matches("_label_Feed \\[label: .*レイドボス出現.*ミリアがレアカードを手に入れました", show);
			Assert.Contains("    banner_00001", show);
			Assert.Contains("    banner_00002", show);
			// Two friend requests and four presents wait.
			Assert.Contains("icon_number_2", show);
			Assert.Contains("icon_number_4", show);
			// The banners take turns; a tap opens the news of the one shown.
			game.Run("click _eventBanner");
			Assert.Equal("S102_NewArrival", game.currentScene);
			Assert.Matches(" detailLabel \\[label: (期間中オーブの獲得量が2倍|強大なボスが出現中)\\]", game.Run("show"));
		}
	}

	[Fact]
	public void ATapOnTheNavigatorShowsOneOfHerTouchLines()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// She stands at the screen's right foot; a tap on her puts a touch line in her balloon in place of her greeting.
			Regex balloon = new Regex("_label_Balloon \\[label: (.+)\\]");
			string greeting = balloon.Match(game.Run("show")).Groups[1].Value;
			game.Run("tap 835 30");
			Match line = balloon.Match(game.Run("show"));
			Assert.True(line.Success && line.Groups[1].Value != greeting);
		}
	}

	[Fact]
	public void TheNextDayInARowTheLoginBonusStampsItsDayAndOpensItsDetail()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = GameRun.SignedIn(dataPath))
		{
			Assert.Equal("S102_MyPage", game.currentScene);
		}
		// A day later: the server's state file says the bonus was last taken long ago, the device that it signed in
		// yesterday, so the fairy speaks her line for a chain of logins before the stamp.
		string state = Path.Combine(dataPath, "GameServer.json");
		File.WriteAllText(state, Regex.Replace(File.ReadAllText(state), "\"loginBonusDate\":\"[^\"]*\"", "\"loginBonusDate\":\"2000-01-01\""));
		string prefs = Path.Combine(dataPath, "PlayerPrefs.json");
		File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"strings\": {", "\"strings\": { \"lastLoginDate\": \"" + DateTime.Now.AddDays(-1) + "\","));
		using (GameRun game = GameRun.Visited(dataPath))
		{
			game.Run("click OkButton");
			game.Run("tap");
			Assert.Equal("S108_LoginBonus", game.currentScene);
			Assert.Equal(1, game.Type("UnityEngine.PlayerPrefs").GetMethod("GetInt").Invoke(null, new object[] { "chainLoginCount", 0 }));
			string show = game.Run("show");
			// Day 1 is stamped; day 2 of the sheet gives one item, shown in the detail dialog.
			Assert.Equal(30, Regex.Matches(show, "_prefabIcons\\(Clone\\)").Count);
			Assert.Contains("S108_BonusDetailDialog", show);
			// The sheet's item days show the skill of their item (item 1 teaches skill 101).
			object sceneManager = game.Static("TDSceneManager", "instance");
			object scene = sceneManager.GetType().GetMethod("GetScene").Invoke(sceneManager, new[] { Enum.Parse(game.Type("TDSceneId"), "S108_LoginBonus") });
			object[] days = (object[])scene.GetType().GetMethod("GetComponentsInChildren", Type.EmptyTypes).MakeGenericMethod(game.Type("S108_LoginBonusIcons")).Invoke(scene, null);
			Assert.Contains(days, o => GameRun.Member(o, "data") is object day && GameRun.Member(day, "type").ToString() == "Item" && (int)GameRun.Member(GameRun.Member(o, "skill"), "skillId") == 101);
			// That item (item 1, of which the seed holds 3) is the user's.
			Assert.Contains(((System.Collections.IEnumerable)GameRun.Member(game.userData, "itemData")).Cast<object>(),
				o => (int)GameRun.Member(o, "itemId") == 1 && (int)GameRun.Member(o, "itemCnt") == 4);
			game.Run("click OkButton");
			game.Run("click _okButton");
			Assert.Equal("S107_Dominion_003_Daily", game.currentScene);
		}
	}

	[Fact]
	public void AStoredUserTheServerDoesNotKnowGetsTheLoginErrorThatQuits()
	{
		string dataPath = GameRun.NewDataPath();
		File.WriteAllText(Path.Combine(dataPath, "PlayerPrefs.json"), "{\"strings\":{\"TDuserId\":\"4242\"}}");
		using (GameRun game = new GameRun(dataPath))
		{
			string show = game.Run("show");
			Assert.Contains("S010_AlertDialog", show);
			Assert.Contains("[label: 登入失敗。\n結束遊戲。]", show);
			game.Run("click OkButton");
			Assert.True((bool)game.Static("UnityEngine.UnityHost", "quitRequested"));
		}
	}

	[Fact]
	public void TheServerKnowsTheUserAgainInTheNextRun()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = GameRun.SignedIn(dataPath))
		{
		}
		using (GameRun game = GameRun.Visited(dataPath))
		{
			// A known user: the notice shows, then a tap leads to the root and my page.
			game.Run("click OkButton");
			game.Run("tap");
			Assert.Equal("S102_MyPage", game.currentScene);
		}
	}

	[Fact]
	public void TheAssistIconSendsFriendPointsToAllAndShowsTheResult()
	{
		using (GameRun game = GameRun.SignedIn(GameRun.NewDataPath()))
		{
			// The assist icon (the first in the grid) opens my page's friend dialog; its yes sends the assist.
			game.Run("click _viewIcon/0");
			Assert.Contains("全部發送友情點數？", game.Run("show"));
			game.Run("click yesButton");
			string show = game.Run("show");
			Assert.Contains("全部發送友情點數", show);
			Assert.DoesNotContain("全部發送友情點數？", show);
		}
	}
}
