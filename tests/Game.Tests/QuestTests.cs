using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Quests and the quest battle, each job through the Player's commands against the server stand-in.
/// </summary>
public class QuestTests
{
	/// <summary>
	/// From my page to the battle's start: the stage list, the stage's areas, the area's detail and a guest. The areas
	/// list from the last: 000003 is area 1-1.
	/// </summary>
	static void StartArea(GameRun game, string area = "000003")
	{
		game.Run("click QuestButton");
		game.Run("click stage_1");
		game.Run("click " + area);
		game.Run("click _okButton");
		game.Run("click Guest1");
		game.Run("click OkButton");
	}

	/// <summary>
	/// From my page into the battle: past the condition window (a tap), the hand's first card dragged onto the grid's
	/// cell (2, line) summons its unit, which starts the battle.
	/// </summary>
	static void StartBattle(GameRun game, int line, string area = "000003")
	{
		StartArea(game, area);
		game.Run("tap");
		// The playing phase starts on the frame after the dealing.
		game.Run("wait");
		game.Run("drag 262 70 220 " + (147 + line * 86));
	}

	/// <summary>
	/// From an area's start (endless or limited): a guest, past the condition window, the first card dragged onto the grid's
	/// cell (2, 2), and the battle fought for 1000 frames.
	/// </summary>
	static void GuestAndFight(GameRun game)
	{
		foreach (string command in new[] { "click Guest1", "click OkButton", "tap", "wait", "drag 262 70 220 319", "wait 1000" })
		{
			game.Run(command);
		}
	}

	/// <summary>
	/// A returning user whose base has only 30 of life (the user's hp), at my page.
	/// </summary>
	static GameRun WeakUser()
	{
		return EditedUser("\"hp\":1000,", "\"hp\":30,");
	}

	/// <summary>
	/// A returning user, at my page, whose data the server keeps has one part replaced.
	/// </summary>
	static GameRun EditedUser(string pattern, string replacement)
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = GameRun.SignedIn(dataPath))
		{
		}
		string state = Path.Combine(dataPath, "GameServer.json");
		File.WriteAllText(state, Regex.Replace(File.ReadAllText(state), pattern, replacement));
		GameRun edited = GameRun.Visited(dataPath);
		edited.Run("click OkButton");
		edited.Run("tap");
		return edited;
	}

	[Fact]
	public void QuestSelectLeadsFromTheStagesThroughAreaAndGuestToTheBattle()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			game.Run("click QuestButton");
			Assert.Equal("S103_QuestStage", game.currentScene);
			// The story stages, with the areas cleared of each.
			string show = game.Run("show");
			Assert.Contains("stage_1", show);
			Assert.Contains("_clearCount [label: 2/3]", show);
			Assert.Contains("_clearCount [label: 0/3]", show);
			game.Run("click stage_1");
			show = game.Run("show");
			Assert.Contains("_areaNumber [label: エリア1-1]", show);
			Assert.Contains("_areaCost [label: 消費體力:4]", show);
			Assert.Contains("_isClearObject [sprite: clear_s]", show);
			game.Run("click 000003");
			show = game.Run("show");
			Assert.Contains("_staminaLabel [label: 消費體力：4]", show);
			Assert.Contains("_winLabel [label: 勝利條件：敵を全滅させる ]", show);
			game.Run("click _okButton");
			game.Run("click Guest1");
			Assert.Contains("guestNameLabel [label: アルト的]", game.Run("show"));
			game.Run("click OkButton");
			// StartQuest took the area's stamina, and the battle scene is on.
			Assert.Contains("\nS201_Quest\n", game.Run("show"));
			object userData = game.userData;
			Assert.Equal(16, GameRun.Member(userData, "actPt"));
			Assert.Equal("AreaScript_001_001", GameRun.Member(game.Static("TDQuestManager", "instance"), "scriptName"));
			// Each effect the battle asks for is in the effect map, so each has its preloaded copies.
			object effects = game.Static("TDEffectManager", "instance");
			foreach (int id in new[] { 12, 13, 21, 24, 31, 32, 33, 42, 43, 44, 45, 46, 64 })
			{
				Assert.True((int)effects.GetType().GetMethod("GeCreatedCount").Invoke(effects, new object[] { id }) > 0);
			}
		}
	}

	[Fact]
	public void AnAreaBeyondTheUsersStaminaIsRefusedWithTheServersStatus()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = GameRun.SignedIn(dataPath))
		{
		}
		string state = Path.Combine(dataPath, "GameServer.json");
		File.WriteAllText(state, Regex.Replace(File.ReadAllText(state), "\"actPt\":20,", "\"actPt\":3,"));
		using (GameRun game = GameRun.Visited(dataPath))
		{
			game.Run("click OkButton");
			game.Run("tap");
			StartArea(game);
			string show = game.Run("show");
			Assert.Contains("S010_AlertDialog", show);
			Assert.Contains("StatusCode : 0001", show);
			Assert.DoesNotContain("\nS201_Quest\n", show);
		}
	}

	[Fact]
	public void ACardDraggedOntoTheGridFightsTheWavesToAWinWhoseDropsGoToTheUser()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			StartBattle(game, 2);
			string show = game.Run("show");
			Assert.Contains("Unit00001", show);
			// The unit holds its six status icons (hidden while no enchantment is on it).
			object unit = game.Type("UnityEngine.Object").GetMethod("FindObjectOfType", new[] { typeof(System.Type) }).Invoke(null, new object[] { game.Type("SMUnit") });
			System.Collections.IList icons = (System.Collections.IList)GameRun.Member(unit, "statusIcon");
			Assert.Equal(6, icons.Count);
			foreach (object icon in icons)
			{
				Assert.Same(GameRun.Member(unit, "transform"), GameRun.Member(GameRun.Member(icon, "transform"), "parent"));
			}
			// The area script's three enemies come in two waves; the unit stops the one on its line, the others reach
			// the base: none is left, which wins the area (enemy annihilation).
			game.Run("wait 1000");
			show = game.Run("show");
			Assert.Contains("_winCondEnemyCountLabel [label: 0]", show);
			Assert.Contains("_loadingStatusLabel [label: Playing:Result]", show);
			Assert.Contains("_lifeLabel [label: 821/1000]", show);
			// A tap after the win sends FinishQuest: the coins the fallen enemy dropped go to the user and show as the
			// result window's reward.
			game.Run("tap");
			int vm = (int)GameRun.Member(game.userData, "vm");
			Assert.True(vm > 3000);
			Assert.Contains("dropItemContentPrefab(Clone)", game.Run("show"));
			// A tap past the experience and one past the coins: the result's labels show this battle's points.
			game.Run("tap");
			game.Run("tap");
			show = game.Run("show");
			Assert.Contains("getVM [label: " + (vm - 3000) + "]", show);
			Assert.Contains("getExp [label: 40]", show);
			// The guest's friend request is declined and the area list is back.
			game.Run("click _noButton");
			show = game.Run("show");
			Assert.DoesNotContain("\nS201_Quest\n", show);
			Assert.Contains("UIRoot_S103_QuestStage_002_SelectArea", show);
		}
	}

	[Fact]
	public void TheBasesLifeRunningOutLosesAndARetireFinishesTheQuestWithoutDrops()
	{
		using (GameRun game = WeakUser())
		{
			// The unit stands on the first line, where no enemy comes: the first enemy reaches the base.
			StartBattle(game, 0);
			game.Run("wait 1000");
			string show = game.Run("show");
			Assert.Contains("_lifeLabel [label: 0/30]", show);
			Assert.Contains("_orbLabel [label: 所持寶珠數：5個]", show);
			game.Run("click _retireButton");
			Assert.DoesNotContain("\nS201_Quest\n", game.Run("show"));
			Assert.Equal(3000, GameRun.Member(game.userData, "vm"));
		}
	}

	[Fact]
	public void AContinueAfterALossSpendsAnOrbAndTheBattleGoesOn()
	{
		using (GameRun game = WeakUser())
		{
			StartBattle(game, 0);
			game.Run("wait 1000");
			game.Run("click _continueButton");
			Assert.Equal(4, GameRun.Member(game.userData, "orbCnt"));
			// The base is whole again and the battle goes on, until the next enemy reaches it: the window asks again.
			game.Run("wait 1000");
			Assert.Contains("_orbLabel [label: 所持寶珠數：4個]", game.Run("show"));
		}
	}

	[Fact]
	public void AWinGivesTheStagesExperienceWhichRaisesAUserAtALevelsEdgeALevel()
	{
		// The user has 80 of the 100 experience that ends level 1.
		using (GameRun game = EditedUser("\"level\":1,\"exp\":0,", "\"level\":1,\"exp\":80,"))
		{
			StartBattle(game, 2);
			game.Run("wait 1000");
			// FinishQuest gives stage 1's 40 of experience: the result shows it before the coins, a tap each.
			game.Run("tap");
			Assert.Equal(2, Regex.Matches(game.Run("show"), @"dropItemContentPrefab\(Clone\)").Count);
			game.Run("tap");
			game.Run("tap");
			// 120 passes level 1's end: the level up window shows level 2 from the level table.
			string show = game.Run("show");
			Assert.Contains("LV2提升", show);
			Assert.Contains("編成COST:30→[FF0000]35", show);
			Assert.Equal(2, GameRun.Member(game.userData, "level"));
			Assert.Equal(120, GameRun.Member(game.userData, "exp"));
			game.Run("click _closeButton");
			game.Run("click _noButton");
			Assert.Contains("UIRoot_S103_QuestStage_002_SelectArea", game.Run("show"));
		}
	}

	[Fact]
	public void TheTimeLimitPassingLosesTheBattleThoughTheBaseStands()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// Area 1-2 (the list's second) ends in a loss after 60 seconds (3000 frames); its second enemy comes later.
			StartBattle(game, 0, "000002");
			game.Run("wait 2900");
			Assert.Contains("_orbLabel [label: ]", game.Run("show"));
			game.Run("wait 200");
			// The continue window asks, though the first enemy left the base most of its life.
			string show = game.Run("show");
			Assert.Contains("_orbLabel [label: 所持寶珠數：5個]", show);
			Assert.Contains("_lifeLabel [label: 920/1000]", show);
		}
	}

	[Fact]
	public void ClearingTheLastAreaOfAStageShowsTheStageClearWithItsReward()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// The user has cleared areas 1-1 and 1-2: a win in 1-3 (the list's first) clears the stage.
			StartBattle(game, 2, "000001");
			game.Run("wait 1000");
			game.Run("tap");
			game.Run("tap");
			game.Run("click _noButton");
			string show = game.Run("show");
			Assert.Contains("\nS103_QuestStage_004_StageClear\n", show);
			Assert.Contains("rewardCount [label: x 3]", show);
			// Back to the stages, which count every area of stage 1 cleared.
			game.Run("click ReturnButton");
			Assert.Contains("_clearCount [label: 3/3]", game.Run("show"));
		}
	}

	[Fact]
	public void TheEndlessQuestsTabsShowItsQuestRankingAndRewardsAndARunEndsBackAtTheQuestTab()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			game.Run("click QuestButton");
			game.Run("click _endlessQuest");
			string show = game.Run("show");
			Assert.Contains("title [label: 無限の回廊]", show);
			Assert.Contains("useStamina [label: 消費體力:5]", show);
			Assert.Contains("rewardCond [label: 尚有6匹GET!]", show);
			game.Run("click RankingTabButton");
			Assert.Contains("_userNickname [label: アルト]", game.Run("show"));
			game.Run("click RewardTabButton");
			Assert.Contains("_condLabel [label: レベル10到達]", game.Run("show"));
			// The quest tab's start, a guest, and StartEndlessQuest took the quest's stamina for its script's battle.
			game.Run("click QuestTabButton");
			game.Run("click playQuest");
			GuestAndFight(game);
			Assert.Equal(15, GameRun.Member(game.userData, "actPt"));
			Assert.Equal("EndlessScript_000001", GameRun.Member(game.Static("TDQuestManager", "instance"), "scriptName"));
			Assert.Contains("_loadingStatusLabel [label: Playing:Result]", game.Run("show"));
			// FinishEndlessQuest, the result, and the endless tab is back. The unit felled two slimes, the quest's target: the
			// reach of 2 kept, the next reward is two kills nearer.
			game.Run("tap");
			game.Run("tap");
			game.Run("click _noButton");
			show = game.Run("show");
			Assert.DoesNotContain("\nS201_Quest\n", show);
			Assert.Contains("title [label: 無限の回廊]", show);
			Assert.Contains("rewardCond [label: 尚有4匹GET!]", show);
			// A second run with the same guest and placement is won as the first: the first's camera shake and the
			// enemies' units, pooled again, leave nothing that changes it.
			game.Run("click playQuest");
			GuestAndFight(game);
			show = game.Run("show");
			Assert.Contains("_loadingStatusLabel [label: Playing:Result]", show);
			Assert.Contains("_lifeLabel [label: 284/1000]", show);
		}
	}

	[Fact]
	public void AStoryAreaPlaysItsStoryATapStepsItAndASkipEndsItCleared()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// Stage 2's areas are stories: area 2-1 asks to open its chapter, and StartQuest takes its stamina.
			game.Run("click QuestButton");
			game.Run("click stage_2");
			game.Run("click 000003");
			game.Run("click YesButton");
			Assert.Equal(16, GameRun.Member(game.userData, "actPt"));
			// The area's script from the server: its first line, a tap shows the next, the skip runs to the end.
			string show = game.Run("show");
			Assert.Contains("_nameLabel [label: ボブ]", show);
			Assert.Contains("label_0001 [label: 湖]", show);
			game.Run("click _scenarioPlayerPrefab(Clone)");
			show = game.Run("show");
			Assert.Contains("_nameLabel [label: アリス]", show);
			Assert.Contains("label_0010 [label: 足]", show);
			game.Run("click _btnSkip");
			show = game.Run("show");
			Assert.DoesNotContain("_scenarioPlayerPrefab(Clone)", show);
			// The rebuilt list's new mark stands on the two unplayed chapters, not on the played one.
			Assert.Equal(3, show.Split("_isNewObject").Length);
			// FinishQuest cleared the area: one of stage 2's three.
			game.Run("click BackButton");
			Assert.Contains("_clearCount [label: 1/3]", game.Run("show"));
		}
	}

	[Fact]
	public void ALimitedQuestAreaFightsItsScriptToTheResult()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			foreach (string command in new[] { "click QuestButton", "click _limitQuest", "click stage_101", "click 000003", "click _okButton" })
			{
				game.Run(command);
			}
			GuestAndFight(game);
			Assert.Equal("AreaScript_101_001", GameRun.Member(game.Static("TDQuestManager", "instance"), "scriptName"));
			Assert.Contains("_loadingStatusLabel [label: Playing:Result]", game.Run("show"));
			game.Run("tap");
			game.Run("tap");
			game.Run("click _noButton");
			Assert.Contains("_isClearObject [sprite: clear_c]", game.Run("show"));
		}
	}
}
