using System.IO;
using Xunit;

/// <summary>
/// The tutorial of a brand-new user, stage after stage, through the Player's commands against the
/// server stand-in (the guide's lines each wait for a tap).
/// </summary>
public class TutorialTests
{
	/// <summary>
	/// A brand-new user registers (name, faction) and reaches the first gacha (S4001) under the tutorial's root.
	/// </summary>
	static GameRun Registered(string dataPath)
	{
		GameRun game = new GameRun(dataPath);
		foreach (string command in new[] { "tap", "click NoButton", "click _agreement/AgreeButton", "type _input Tester",
			"click OkButton", "click _btnSelect", "click YesButton" })
		{
			game.Run(command);
		}
		return game;
	}

	/// <summary>
	/// The first gacha: after the guide's three lines, the free draw; its result closed, two more lines, then the
	/// advice button makes the deck of the drawn cards and the step goes to the first quest battle.
	/// </summary>
	static void FirstGacha(GameRun game)
	{
		foreach (string command in new[] { "tap", "tap", "tap", "tap", "click gacyaButton", "click _gacyaResult/ReturnButton",
			"tap", "tap", "tap", "click _adviceButton", "tap" })
		{
			game.Run(command);
		}
	}

	[Fact]
	public void TheFirstGachaGivesTheDrawnCardsAndTheDeckIsMadeOfThem()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = Registered(dataPath))
		{
			Assert.Equal("S4001_Tutorial_Gacya", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("[label: ようこそ、召喚士さん！わたしが案内するね。]", show);
			// The gacha button waits for the guide's lines.
			Assert.DoesNotContain("gacyaButton", show);
			FirstGacha(game);
			Assert.Equal("S4011_Tutorial_Mypage", game.currentScene);
			// The drawn ten cards (a leader and nine) make the deck; the header counts them.
			Assert.Contains("_labelCard [label: 10 / 100]", game.Run("show"));
		}
		Assert.Contains("\"tutorialStep\":2", File.ReadAllText(Path.Combine(dataPath, "GameServer.json")).Replace(" ", string.Empty));
	}

	[Fact]
	public void OnTheTutorialMyPageOnlyTheButtonTheGuidanceAsksForMovesOn()
	{
		using (GameRun game = Registered(GameRun.NewDataPath()))
		{
			FirstGacha(game);
			// The card button is off until the guidance asks for it: a tap does nothing.
			game.Run("click CardButton");
			Assert.Equal("S4011_Tutorial_Mypage", game.currentScene);
			game.Run("click QuestButton");
			Assert.Equal("S4020_Tutorial_QuestSelect", game.currentScene);
		}
	}

	[Fact]
	public void TheTutorialQuestSelectLeadsFromTheStageToTheGuestAndTheBattle()
	{
		using (GameRun game = Registered(GameRun.NewDataPath()))
		{
			FirstGacha(game);
			game.Run("click QuestButton");
			game.Run("click stage_1");
			game.Run("click _listItemPrefab(Clone)");
			// The area's detail: the guide's line first; its OK button waits for the tap that ends it.
			Assert.Contains("[label: 容]", game.Run("show"));
			game.Run("click _okButton");
			Assert.DoesNotContain("S4023_Tutorial_QuestSelect_Guest", game.Run("show"));
			game.Run("tap");
			game.Run("click _okButton");
			// The guest: the area leader of the user's faction, whose detail's OK starts the battle with it.
			Assert.Contains("S4023_Tutorial_QuestSelect_Guest", game.Run("show"));
			game.Run("click Guest1");
			game.Run("click OkButton");
			Assert.Contains("S4030_Tutorial_QuestBattle", game.Run("show"));
		}
	}

	[Fact]
	public void TheGuidedTutorialBattleRunsToItsWinLevelUpAndFriendRequestAndFinishesTheTutorial()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = Registered(dataPath))
		{
			FirstGacha(game);
			foreach (string command in new[] { "click QuestButton", "click stage_1", "click _listItemPrefab(Clone)", "click _okButton",
				"tap", "click _okButton", "click Guest1", "click OkButton",
				// The battle's conditions, the guide's five opening lines, the leader dragged onto the open line; the first
				// enemy's line, the leader's fight with it, two more lines.
				"tap", "wait", "tap", "tap", "tap", "tap", "tap", "wait", "drag 262 70 220 319", "wait 300", "tap", "wait 1000",
				"tap", "tap",
				// A card of each attack type onto the cells now open (each with its type's line), then the leader's skill line
				// and a tap on the leader, which uses its skill on the enemy before it.
				"drag 262 70 134 147", "tap", "drag 262 70 220 147", "tap", "drag 262 70 307 147", "tap",
				"drag 262 70 134 233", "tap", "drag 262 70 220 233", "tap", "tap", "wait 300", "tap 220 319", "wait" })
			{
				game.Run(command);
			}
			// Five enemies on the field: the leader skill's button does nothing until the guide's three lines ask for it.
			game.Run("click _leaderSkill");
			Assert.Contains("_winCondEnemyCountLabel [label: 5]", game.Run("show"));
			game.Run("tap");
			game.Run("tap");
			game.Run("tap");
			game.Run("click _leaderSkill");
			// The leader skill strikes every enemy: the area is won.
			string show = game.Run("show");
			Assert.Contains("_winCondEnemyCountLabel [label: 0]", show);
			Assert.Contains("_loadingStatusLabel [label: Playing:Result]", show);
			// The win, the guide's line, the five reward cards one by one: the level-up window and its line.
			for (int i = 0; i < 10; i++)
			{
				game.Run("tap");
			}
			Assert.Contains("label_header [label: Congratulation！", game.Run("show"));
			// Closed, the guide's line; the friend request to the guest, which the guide asks for, and its dialog's OK.
			foreach (string command in new[] { "click _closeButton", "tap", "tap", "click _yesButton", "click OkButton" })
			{
				game.Run(command);
			}
			Assert.Equal("S4011_Tutorial_Mypage", game.currentScene);
			// The tutorial's end: the guide's line, then the finishing presents; closed, the first mission leads out of the
			// tutorial to the main root, whose first screen is the day's login bonus.
			game.Run("tap");
			string presents = game.Run("show");
			Assert.Contains("titleName [label: 恭喜完成新手教學]", presents);
			Assert.Contains("_valueLabel [label: 金幣×5000]", presents);
			game.Run("click rewardButton");
			game.Run("click _firstMissionDialog/ReturnButton");
			Assert.Equal("S108_LoginBonus", game.currentScene);
		}
		// UpdateTutorialStep took the step to the tutorial's end: the next start goes to my page.
		Assert.Contains("\"tutorialStep\":10", File.ReadAllText(Path.Combine(dataPath, "GameServer.json")).Replace(" ", string.Empty));
		using (GameRun game = GameRun.Visited(dataPath))
		{
			game.Run("tap");
			game.Run("click OkButton");
			game.Run("tap");
			Assert.Equal("S102_MyPage", game.currentScene);
		}
	}
}
