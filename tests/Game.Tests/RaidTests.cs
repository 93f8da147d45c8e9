using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The raids from my page's raid notice (S203_Raid, script Raid), each job through the Player's
/// commands against the server stand-in, then the raid point and damage rules they rest on.
/// </summary>
public class RaidTests
{
	/// <summary>
	/// The user of the server's seed signs in and opens the raids from my page's raid notice (icon 7).
	/// </summary>
	static GameRun AtRaids(string dataPath = null)
	{
		GameRun game = GameRun.SignedIn(dataPath ?? GameRun.NewDataPath());
		game.Run("click _viewIcon/7");
		return game;
	}

	static object RaidData(GameRun game)
	{
		return GameRun.Member(game.Static("TDDataManager", "instance"), "raidData");
	}

	[Fact]
	public void TheRaidNoticeListsTheBossesWithTheirHpAndTimeLeft()
	{
		using (GameRun game = AtRaids())
		{
			Assert.Equal("S203_Raid", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("name [label: 炎竜ヴォルカ]", show);
			Assert.Contains("life [label: 5000/5000]", show);
			Assert.Contains("name [label: 氷の巨人]", show);
			Assert.Contains("life [label: 300/8000]", show);
			Assert.Contains("detail [label: 發現者:アルト 2人参戦中!]", show);
			Assert.Contains("name [label: 雷鳥]", show);
			Assert.Equal(3, Regex.Matches(show, "escape \\[label: BOSS逃亡時間剩餘\\d\\d:\\d\\d:\\d\\d\\]").Count);
			Assert.Contains("_raidpointLabel [label: 3/3]", show);
		}
	}

	[Fact]
	public void AnAttackSpendsItsPointsAndTheBossHpFallsByTheAnswer()
	{
		using (GameRun game = AtRaids())
		{
			game.Run("click 00001/RaidBossTableItemWidget(Clone)");
			Assert.Contains("commandName [label: 全力攻撃]", game.Run("show"));
			game.Run("click 002_command");
			object data = RaidData(game);
			// Three points spent of three; the deck's attack 410 three times kills the boss of 300 HP.
			Assert.Equal(0, (int)game.Type("TDRaidData").GetMethod("GetRaidPoint").Invoke(data, null));
			object status = GameRun.Member(data, "battleStatus");
			Assert.Equal("Win", GameRun.Member(status, "battleResult").ToString());
			Assert.Equal(300L, GameRun.Member(GameRun.Member(status, "raidDirection"), "totalDamage"));
			Assert.Equal(0L, GameRun.Member(GameRun.Member(status, "raidDirection"), "hp"));
			Assert.Equal(1, GameRun.Member(data, "killCount"));
			// The entry reward (100 VM) and the kill reward (an orb) are taken.
			object user = game.userData;
			Assert.Equal(3100, GameRun.Member(user, "vm"));
			Assert.Equal(6, GameRun.Member(user, "orbCnt"));
		}
	}

	[Fact]
	public void TheBattlePlaysToTheRewardWindowWhereTheRewardsAreTaken()
	{
		using (GameRun game = AtRaids())
		{
			game.Run("click 00001/RaidBossTableItemWidget(Clone)");
			game.Run("click 002_command");
			// The battle played (past the navigator's loading line) and its result shows the score.
			object player = GameRun.Member(game.Type("UnityEngine.Object").GetMethod("FindObjectOfType", new[] { typeof(System.Type) }).Invoke(null, new object[] { game.Type("Raid") }), "raidBattlePlayer");
			Assert.Equal("氷の巨人", GameRun.Member(GameRun.Member(player, "_bossNameLabel"), "text"));
			Assert.Contains("textLabel [label: 100→150pt.]", game.Run("show"));
			game.Run("click rewardButton");
			string show = game.Run("show");
			Assert.Contains("label [label: 参加報酬]", show);
			Assert.Contains("_valueLabel [label: 金幣×100]", show);
			Assert.Contains("label [label: 討伐報酬]", show);
			Assert.Contains("_valueLabel [label: 寶珠×1]", show);
			// Taken: the window goes, the slain boss shows.
			game.Run("click rewardButton");
			show = game.Run("show");
			Assert.DoesNotContain("raidRewardWindow", show);
			Assert.Contains("life [label: 0/8000]", show);
		}
	}

	[Fact]
	public void TheBossLogShowsTheAttacks()
	{
		using (GameRun game = AtRaids())
		{
			game.Run("click 00001/RaidBossTableItemWidget(Clone)");
			game.Run("click _detail/LogButton");
			// The MVP's row is red.
			string show = game.Run("show");
			Assert.Contains("text [label: [FF0000]アルト[FFFFFF]因全力攻撃]", show);
			Assert.Contains("value [label: 7700的傷害]", show);
		}
	}

	[Fact]
	public void TheRankingsShow()
	{
		using (GameRun game = AtRaids())
		{
			game.Run("click _memberRankingButton");
			string show = game.Run("show");
			Assert.Contains("_userNickname [label: アルト]", show);
			Assert.Contains("_lblRankingPoint [label: 總共獲得:12,000點數]", show);
			game.Run("click _teamRankingButton");
			show = game.Run("show");
			// The user's own row is green, its team marked.
			Assert.Contains("_userNickname [label: [00FF00]テスター]", show);
			Assert.Contains("_lblRankTeam [label: [00FF00]隊伍]", show);
		}
	}

	[Fact]
	public void AnAttackWithTooFewPointsIsRefusedAndOffersTheRecovery()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = AtRaids(dataPath))
		{
			// The full attack on the bird spends all three points.
			game.Run("click 00002/RaidBossTableItemWidget(Clone)");
			game.Run("click 002_command");
		}
		using (GameRun game = GameRun.Visited(dataPath))
		{
			game.Run("click OkButton");
			game.Run("tap");
			game.Run("click _viewIcon/7");
			string show = game.Run("show");
			// The bird's HP fell by the deck's attack 410 three times.
			Assert.Contains("life [label: 4770/6000]", show);
			Assert.Contains("_raidpointLabel [label: 0/3]", show);
			game.Run("click 00001/RaidBossTableItemWidget(Clone)");
			game.Run("click 001_command");
			object status = GameRun.Member(RaidData(game), "battleStatus");
			Assert.Equal("PointShortage", GameRun.Member(status, "attackStatus").ToString());
			// The raid point recovery is offered as for a shortage, with the attack to send again once bought.
			object raid = game.Type("UnityEngine.Object").GetMethod("FindObjectOfType", new[] { typeof(System.Type) }).Invoke(null, new object[] { game.Type("Raid") });
			object dialog = GameRun.Member(raid, "_purchaseDialog");
			Assert.Equal("RAID_POINT_HEAL", GameRun.Member(dialog, "type").ToString());
			Assert.True((bool)GameRun.Member(dialog, "isShortage"));
			Assert.Equal("RaidBattleService", GameRun.Member(dialog, "data").GetType().Name);
			string dialogShow = game.Run("show");
			Assert.Contains("title [label: 討伐點數回復]", dialogShow);
			Assert.Contains("buttomMessage [label: 所持寶珠數:5→4]", dialogShow);
			// Recovered for an orb (BuyImmediateEffect), the attack sent again lands, spends one of the three points and slays
			// the giant, whose kill reward gives an orb back.
			game.Run("click yesButton");
			Assert.Equal("Success", GameRun.Member(status, "attackStatus").ToString());
			Assert.Equal(2, (int)game.Type("TDRaidData").GetMethod("GetRaidPoint").Invoke(RaidData(game), null));
			Assert.Equal(5 - 1 + 1, GameRun.Member(game.userData, "orbCnt"));
		}
	}

	[Fact]
	public void TheRewardTabListsTheRewardsOfTheServersPage()
	{
		using (GameRun game = AtRaids())
		{
			game.Run("click _rewardButton");
			string show = game.Run("show");
			Assert.Contains("label [label: 参加報酬：攻撃するたびに]", show);
			Assert.Contains("label [label: 討伐数報酬：1体討伐で]", show);
			Assert.Contains("orb [sprite: ]", show);
		}
	}
}
