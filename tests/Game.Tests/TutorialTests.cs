using System.IO;
using Xunit;

/// <summary>
/// Issue 13: the tutorial of a brand-new user, stage after stage, through the Player's commands against the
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
}
