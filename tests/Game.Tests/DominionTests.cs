using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The dominion (menu, ranking, daily and weekly results, enemy choice, the battle and its
/// result), each job from my page through the Player's commands against the server stand-in; then the
/// rules the battle rests on.
/// </summary>
public class DominionTests
{
	/// <summary>
	/// From my page, the battle timer opens the dominion menu.
	/// </summary>
	static GameRun AtMenu()
	{
		GameRun game = GameRun.SignedIn();
		game.Run("click _viewBattle");
		Assert.Equal("S107_Dominion_001_Menu", game.currentScene);
		return game;
	}

	[Fact]
	public void MenuShowsTheUsersFactionTheLeaderAndEachFactionsPoints()
	{
		using (GameRun game = AtMenu())
		{
			string show = game.Run("show");
			// The seed user is of Ferarudo; Gritennia leads the week with 21300 points.
			Assert.Matches("\n  _team_icon\n    Ferarudo \\[", show);
			Assert.Matches("\n  _first_icon\n    Gritennia \\[", show);
			string digits = string.Join("", Regex.Matches(Regex.Match(show, "\n    Gritennia\n(.*\n)*?    Murakumo").Value, "digit_\\d \\[sprite: (\\d)\\]").Select(o => o.Groups[1].Value));
			Assert.Equal("21300", digits);
			Assert.Contains("_ranklabel [label: 二等兵]", show);
			game.Run("click _btnReturn");
			Assert.Equal("S102_MyPage", game.currentScene);
		}
	}

	[Fact]
	public void RankingShowsTenRanksALineAndMyRankScrollsToMine()
	{
		using (GameRun game = AtMenu())
		{
			game.Run("click _btnRanking");
			string show = game.Run("show");
			Assert.Contains("_label_Rank [label: 1位]", show);
			Assert.Contains("_label_Name [label: ヴァルター]", show);
			Assert.Contains("_label_Rank [label: 10位]", show);
			Assert.Contains("_label_Record [label: 40勝2敗]", show);
			// My rank (12) is on the second line: 11 and 12 fill it, the other cells hide.
			game.Run("click _btn_MyRank");
			show = game.Run("show");
			Assert.Contains("_label_Rank [label: 12位]", show);
			Assert.DoesNotContain("_label_Rank [label: 1位]", show);
			Assert.DoesNotContain("_label_Rank [label: 3位]", show);
			game.Run("click _btnBack");
			Assert.Equal("S107_Dominion_001_Menu", game.currentScene);
		}
	}

	[Fact]
	public void DailyResultsLeadToTheWeeklyResultsAndTheirRewards()
	{
		using (GameRun game = AtMenu())
		{
			game.Run("click _btnDaily");
			string show = game.Run("show");
			Assert.Contains("_label_DayBp [label: 120]", show);
			Assert.Contains("_label_Record [label: 6勝3敗]", show);
			Assert.Contains("_label_Rank [label: 12位]", show);
			Assert.Contains("_word_WeekBp [label: 本週獲得BP]", show);
			// No weekly result was seen on this device yet: the daily results go on to it.
			game.Run("click _btnNext");
			Assert.Equal("S107_Dominion_004_Weekly", game.currentScene);
			show = game.Run("show");
			Assert.Contains("_labelReward [label: 金幣 500]", show);
			Assert.Contains("_labelReward [label: 友情點數 30]", show);
			Assert.Contains("_labelReward [label: 召喚卡片 『闇の暗殺者』]", show);
			// Randim (71000) won the week.
			Assert.Matches("\n  _first_icon\n    Randim \\[", show);
		}
	}

	[Fact]
	public void TheSecondVisitOfTheDailyResultsGoesBackToMyPage()
	{
		using (GameRun game = AtMenu())
		{
			game.Run("click _btnDaily");
			game.Run("click _btnNext");
			game.Run("click _btnBack");
			game.Run("click _btnDaily");
			Assert.Contains("_lbl_NextScene [label: 主頁]", game.Run("show"));
			game.Run("click _btnNext");
			Assert.Equal("S102_MyPage", game.currentScene);
		}
	}

	[Fact]
	public void EnemyChoiceListsThePlayersAndConfirmsTheOneChosen()
	{
		using (GameRun game = AtMenu())
		{
			game.Run("click _btnBattle");
			Assert.Equal("S107_Dominion_005_SelectEnemy", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("_label_Name [label: アルト]", show);
			Assert.Contains("_label_Name [label: ミリア]", show);
			Assert.Contains("_label_Record [label: 4勝9敗]", show);
			game.Run("click _prefab_PlayerPanel(Clone)");
			show = game.Run("show");
			Assert.Matches("_preBattlePlayer_Me\n    _label_Name \\[label: テスター\\]", show);
			Assert.Matches("_preBattlePlayer_Enemy\n    _label_Name \\[label: ゼノ\\]", show);
			Assert.Contains("_label_Record [label: 6勝3敗]", show);
			// Back leaves the confirmation for the list, then the list for the menu.
			game.Run("click _btnBack");
			Assert.Contains("_titleSelect", game.Run("show"));
			game.Run("click _btnBack");
			Assert.Equal("S107_Dominion_001_Menu", game.currentScene);
		}
	}

	/// <summary>
	/// The menu's battle, the enemy chosen and the battle scene's formation ready.
	/// </summary>
	static GameRun AtFormation()
	{
		GameRun game = AtMenu();
		game.Run("click _btnBattle");
		game.Run("click _prefab_PlayerPanel(Clone)");
		game.Run("click _btnBattle");
		Assert.Equal("S202_DominionBattle", game.currentScene);
		return game;
	}

	[Fact]
	public void TheBattleIsFormedAutomaticallyFoughtAndShowsItsResult()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = GameRun.SignedIn(dataPath))
		{
			game.Run("click _viewBattle");
			game.Run("click _btnBattle");
			game.Run("click _prefab_PlayerPanel(Clone)");
			game.Run("click _btnBattle");
			game.Run("click _button_Auto");
			string show = game.Run("show");
			// The three cards of deck 1 stand on the grid; the hand is empty.
			Assert.Equal(3, Regex.Matches(show, "\n    AllyUnit_0\\d_u0000\\d\n").Count);
			// The war is fought, watched, line by line to its end; then its result shows.
			game.Run("click _button_Start");
			Assert.Equal("S202_DominionBattleResult", game.currentScene);
			show = game.Run("show");
			Assert.Contains("_label_getBP_Now [label: 200]", show);
			Assert.Contains("_label_HasBP [label: 2600]", show);
			Assert.Contains("_label_Reward [label: 400金幣]", show);
			Assert.Contains("_effectSprite [sprite: lbl_win_perfect]", show);
			game.Run("click _button_Back");
			Assert.Equal("S107_Dominion_001_Menu", game.currentScene);
		}
		// The server kept the positions' battle: the user's points are the ones it answered.
		Assert.Contains("\"battlePt\":2600", File.ReadAllText(Path.Combine(dataPath, "GameServer.json")));
	}

	[Fact]
	public void AnEnemyChosenByNameIsFoughtAndTheServersLossShows()
	{
		using (GameRun game = AtMenu())
		{
			// The second enemy, chosen by its name, wins four of the five lines (the server's answer for 2000002).
			game.Run("click _btnBattle");
			game.Run("click ミリア");
			game.Run("click _btnBattle");
			game.Run("click _button_Auto");
			game.Run("click _button_Start");
			string show = game.Run("show");
			Assert.Contains("_effectSprite [sprite: lbl_lose]", show);
			Assert.Contains("_label_HasBP [label: 2420]", show);
		}
	}

	[Fact]
	public void LeavingTheFormationAsksFirst()
	{
		using (GameRun game = AtFormation())
		{
			game.Run("click _button_Back");
			Assert.Contains("S010_AlertDialog", game.Run("show"));
			game.Run("click NoButton");
			Assert.Equal("S202_DominionBattle", game.currentScene);
			game.Run("click _button_Back");
			game.Run("click YesButton");
			Assert.Equal("S107_Dominion_001_Menu", game.currentScene);
		}
	}

	/// <summary>
	/// A line's status as the formation shows it: attack/HP.
	/// </summary>
	static string LineStatus(string show, int line)
	{
		Match status = Regex.Match(show, "line_" + line + "\n\\s+_label_Atk \\[label: (\\d+)\\]\n(.*\n)*?\\s+_label_HP \\[label: (\\d+)\\]");
		return status.Groups[1].Value + "/" + status.Groups[3].Value;
	}

	[Fact]
	public void CardsDraggedOntoTheGridRateTheirLinesAndEachSideCountsTheLinesItEmpties()
	{
		using (GameRun game = AtFormation())
		{
			// The hand's three cards lie at the screen's foot (x 240, 360, 480); the ally grid's cells are 64 wide
			// from x 224 (its front column at x 384) and 80 high, line 1 at y 480 and line 5 at y 160.
			game.Run("drag 480 70 384 320");
			string show = game.Run("show");
			Assert.Equal("150/570", LineStatus(show, 3));
			game.Run("drag 360 70 384 240");
			// A line's status sums its cards, each rated for its column: the third card stands a column back.
			game.Run("drag 240 70 320 320");
			show = game.Run("show");
			Assert.Equal("290/1090", LineStatus(show, 3));
			Assert.Equal("120/410", LineStatus(show, 4));
			object player = game.Type("UnityEngine.Object").GetMethod("FindObjectOfType").Invoke(null, new object[] { game.Type("DominionBattlePlayer") });
			object allyCounter = GameRun.Member(GameRun.Member(player, "allySummoner"), "winCounter");
			object enemyCounter = GameRun.Member(GameRun.Member(player, "enemySummoner"), "winCounter");
			game.Run("click _button_Start");
			Assert.Equal("S202_DominionBattleResult", game.currentScene);
			// The enemy stands on lines 3 and 4, both of which the server's answer gives the user: the user's side
			// fights each until it empties it, and counts it.
			Assert.Equal(2, GameRun.Member(allyCounter, "_count"));
			Assert.Equal(0, GameRun.Member(enemyCounter, "_count"));
		}
	}

	/// <summary>
	/// The result of lines (self atk, self hp, enemy atk, enemy hp each) as the battle's resources rate it.
	/// </summary>
	static string Result(GameRun game, params int[][] lines)
	{
		Type battle = game.Type("ProtocolService.DominionBattle");
		object response = Activator.CreateInstance(battle.GetNestedType("Response"));
		Type lineType = battle.GetNestedType("Line");
		Array array = Array.CreateInstance(lineType, lines.Length);
		for (int i = 0; i < lines.Length; i++)
		{
			object line = Activator.CreateInstance(lineType);
			lineType.GetField("selfAtk").SetValue(line, lines[i][0]);
			lineType.GetField("selfHp").SetValue(line, lines[i][1]);
			lineType.GetField("enemyAtk").SetValue(line, lines[i][2]);
			lineType.GetField("enemyHp").SetValue(line, lines[i][3]);
			array.SetValue(line, i);
		}
		response.GetType().GetField("lines").SetValue(response, array);
		Type resourceType = game.Type("DominionBattleResource");
		object resource = Activator.CreateInstance(resourceType);
		resourceType.GetField("_protocolResponse", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(resource, response);
		object result = resourceType.GetMethod("BuildDominionResultResouce").Invoke(resource, null);
		return GameRun.Member(result, "resultCode").ToString();
	}

	[Fact]
	public void ALineIsWonOnAtLeastTheEnemysAtkAndHpAndTheWonLinesRateTheBattle()
	{
		using (GameRun game = new GameRun(GameRun.NewDataPath()))
		{
			int[] won = { 300, 900, 200, 600 };
			int[] tie = { 500, 500, 600, 400 };
			int[] lost = { 100, 300, 250, 700 };
			Assert.Equal("WinPerfect", Result(game, won, tie, won, won, won));
			Assert.Equal("Win", Result(game, won, won, won, lost, lost));
			Assert.Equal("Lose", Result(game, won, won, lost, lost, lost));
			Assert.Equal("LosePerfect", Result(game, lost, lost, lost, lost, lost));
		}
	}
}
