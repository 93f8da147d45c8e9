using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Issue 7: quests and the quest battle, each job through the Player's commands against the server stand-in.
/// </summary>
public class QuestTests
{
	/// <summary>
	/// From my page to the battle's start: the stage list, the stage's areas, the area's detail and a guest.
	/// </summary>
	static void StartArea(GameRun game)
	{
		game.Run("click QuestButton");
		game.Run("click stage_1");
		game.Run("click 000003");
		game.Run("click _okButton");
		game.Run("click Guest1");
		game.Run("click OkButton");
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
			Assert.Contains("_clearCount [label: 3/3]", show);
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
			object userData = GameRun.Member(game.Static("TDDataManager", "instance"), "userData");
			Assert.Equal(16, GameRun.Member(userData, "actPt"));
			Assert.Equal("AreaScript_001_001", GameRun.Member(game.Static("TDQuestManager", "instance"), "scriptName"));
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
}
