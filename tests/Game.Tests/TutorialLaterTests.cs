using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The tutorial's later stages (the card menu and synthesis, the dominion), each from the tutorial step its
/// stage starts at. The game never reaches them: its first quest battle ends the tutorial, nothing sets the steps
/// 3 to 9 on the way, and the tutorial's root sets a step of 3 to 9 back to the first gacha on every start (the
/// later stages were cut). So, as the story list in ScenarioTests, they are opened through the scene manager: the
/// returning user, started again short of the tutorial's end, comes to the tutorial's root (its header, footer and
/// guide), and with the stage's step set again the tutorial's my page is opened under it.
/// </summary>
public class TutorialLaterTests
{
	/// <summary>
	/// The returning user at that tutorial step on the tutorial's my page, under the tutorial's root.
	/// </summary>
	static GameRun AtStep(string dataPath, int step)
	{
		GameRun.SignedIn(dataPath).Dispose();
		GameRun game = GameRun.Visited(dataPath);
		game.Run("tap");
		game.Run("click OkButton");
		SetStep(game, step);
		game.Run("tap");
		// The title sends the user to the tutorial's root, which sets the step back to the first gacha.
		Assert.Equal("S4001_Tutorial_Gacya", game.currentScene);
		SetStep(game, step);
		game.ChangeScene("S4011_Tutorial_Mypage");
		return game;
	}

	static void SetStep(GameRun game, int step)
	{
		FieldInfo field = game.userData.GetType().GetField("tutorialStep");
		field.SetValue(game.userData, Enum.ToObject(field.FieldType, step));
	}

	static string TutorialStep(string dataPath)
	{
		string state = File.ReadAllText(Path.Combine(dataPath, "GameServer.json"));
		int at = state.IndexOf("\"tutorialStep\":") + "\"tutorialStep\":".Length;
		return state.Substring(at, state.IndexOfAny(new[] { ',', '}' }, at) - at);
	}

	[Fact]
	public void TheTutorialSynthesisFeedsFourCardsToTheLeaderAndStepsOn()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = AtStep(dataPath, 6))
		{
			game.Run("click CardButton");
			Assert.Equal("S4040_Tutorial_CardMenu", game.currentScene);
			// Only the synthesis button, which the guidance asks for, takes a tap.
			game.Run("click BuildButton");
			Assert.Equal("S4040_Tutorial_CardMenu", game.currentScene);
			game.Run("click SynthesisButton");
			Assert.Equal("S4041_Tutorial_CardSynthesis", game.currentScene);
			// The guide's two lines, then the base (only the leader is offered) and four materials.
			foreach (string command in new[] { "tap", "tap", "click _btnSelectBase", "click 00000/CardTableItemWidget(Clone)", "click okButton",
				"click _btnSelectMaterial", "click 00000/CardTableItemWidget(Clone)", "click 00001/CardTableItemWidget(Clone)",
				"click 00002/CardTableItemWidget(Clone)", "click 00003/CardTableItemWidget(Clone)", "click CardSelector/ReturnButton",
				"click synthesisButton" })
			{
				game.Run(command);
			}
			string show = game.Run("show");
			Assert.Matches("before\n(.*\n)*?      levelLabel \\[label: 5\\]", show);
			Assert.Matches("after\n(.*\n)*?      levelLabel \\[label: 8\\]", show);
			Assert.Equal("7", TutorialStep(dataPath));
			// The guide's lines over the result, then its back button leads to the tutorial's my page.
			game.Run("tap");
			game.Run("tap");
			game.Run("click _btnBack");
			Assert.Equal("S4011_Tutorial_Mypage", game.currentScene);
		}
	}

	[Fact]
	public void TheTutorialDominionBattleIsFormedAutomaticallyFoughtAndStepsOn()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = AtStep(dataPath, 8))
		{
			game.Run("click BattleButton");
			Assert.Equal("S4050_Tutorial_DominionMenu", game.currentScene);
			// The guide's lines about the points run, then the arrow points at the battle button.
			game.Run("click _btnBattle");
			Assert.Equal("S4051_Tutorial_DominionSelectEnemy", game.currentScene);
			game.Run("click _prefab_PlayerPanel(Clone)");
			game.Run("click _btnBattle");
			Assert.Equal("S4060_Tutorial_DominionBattle", game.currentScene);
			// The guide's six lines, then the auto button forms the deck's three cards against their copies.
			for (int i = 0; i < 6; i++)
			{
				game.Run("tap");
			}
			game.Run("click _btnAuto");
			Assert.Equal(3, Regex.Matches(game.Run("show"), "\n    AllyUnit_0\\d_u0000\\d\n").Count);
			// The war is fought to its end; after the guide's line, its result.
			game.Run("click _button_Start");
			game.Run("tap");
			Assert.Equal("S4061_Tutorial_DominionBattleResult", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("_label_getBP_Now [label: 200]", show);
			Assert.Contains("_effectSprite [sprite: lbl_win_perfect]", show);
			game.Run("click _button_Back");
			Assert.Equal("S4011_Tutorial_Mypage", game.currentScene);
		}
		Assert.Equal("9", TutorialStep(dataPath));
	}
}
