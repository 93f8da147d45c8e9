using System;
using System.Reflection;
using Xunit;

/// <summary>
/// The scenario player: stories play from the scripts that the server serves.
/// </summary>
public class ScenarioTests
{
	[Fact]
	public void AStoryChosenFromTheListPlaysItsScriptToTheEnd()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// No screen opens the story list (the menu has no entry for it, my page no story notice): the scene
			// manager opens it as they would.
			game.ChangeScene("S121_Scenario");
			string list = game.Run("show");
			Assert.Contains("_labelScenarioName [label: 旅立ち]", list);
			Assert.Contains("_labelScenarioName [label: 霧の向こう]", list);

			// Story 1 uses each act. Its text shows the tags applied, unknown tags dropped, symbols decoded.
			game.Run("click _scenarioPanelRefab(Clone)");
			Assert.Equal("S301_Adventure", game.currentScene);
			string first = game.Run("show");
			Assert.Contains("_label [label: 始まりの森]", first);
			Assert.Contains("_nameLabel [label: アリス]", first);
			Assert.Contains("label_0006 [label: 旅]", first);
			Assert.Contains("line_2\n              label_0011 [label: 森]", first.Replace("\r", ""));
			Assert.Contains("label_0013 [label: &]", first);
			Assert.DoesNotContain("[label: <]", first);

			game.Run("click _scenarioPlayer");
			Assert.Contains("label_0022 [label: ？]", game.Run("show"));
			game.Run("click _scenarioPlayer");
			Assert.Contains("label_0011 [label: 。]", game.Run("show"));
			game.Run("click _scenarioPlayer");
			Assert.Equal("S121_Scenario", game.currentScene);
			object key = game.Static("TDPlayerPrefKey", "scenarioWatched");
			Assert.Equal("1", game.Type("UnityEngine.PlayerPrefs").GetMethod("GetString", new[] { typeof(string), typeof(string) }).Invoke(null, new[] { key, "" }));
		}
	}

	[Fact]
	public void TheParserKeepsTheActsItKnowsAndFailsOnBrokenXml()
	{
		using (GameRun game = new GameRun(GameRun.NewDataPath()))
		{
			MethodInfo parse = game.Type("TDScenarioScriptParser").GetMethod("SerializeXML");
			object script = parse.Invoke(null, new object[] { "<scenario><step><dance/><text name=\"A\">x</text></step></scenario>" });
			object definition = game.Type("TDFileUtility").GetMethod("SerializeXML").MakeGenericMethod(game.Type("TDScenarioDefinition"))
				.Invoke(null, new object[] { "<scenario><step progress=\"auto\"><text characterId=\"*\" rate=\"0.5\"/></step></scenario>" });
			object step = ((Array)GameRun.Member(script, "steps")).GetValue(0);
			step.GetType().GetMethod("Build").Invoke(step, new[] { definition });

			Assert.Equal(1, GameRun.Member(step, "actsCount"));
			Assert.Equal("auto", GameRun.Member(step, "progress"));
			object text = ((Array)GameRun.Member(step, "acts")).GetValue(0);
			Assert.Equal("0.5", GameRun.Member(text, "rate"));
			Assert.Null(parse.Invoke(null, new object[] { "<scenario><step>" }));
		}
	}

	[Fact]
	public void TheChainNoticeLinksTheSignInAccountAndTellsItIsBoundAlready()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// My page's chain notice (a notify icon goes by its type's number) opens the chain dialog.
			game.Run("click _viewIcon/6");
			Assert.Equal("S110_Chain", game.currentScene);
			Assert.Contains("yesLabel [label: 連動]", game.Run("show"));
			// Yes signs in on the sign-in page; the server knows that account as the seed user's.
			game.Run("click yesButton");
			Assert.Contains("message [label: 您這組GT會員帳號已經綁定過禁斷召喚帳號囉！]", game.Run("show"));
			game.Run("click okButton");
			Assert.Equal("S102_MyPage", game.currentScene);
		}
	}

	[Fact]
	public void TheTwitterLinkShowsItsFailureWhenTheServiceRefusesIt()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// No screen names a "twitter" banner: the scene opens with the data such a banner gives.
			game.ChangeScene("S110_Chain", "twitter");
			game.Run("click yesButton");
			Assert.Contains("[label: 連動失敗。]", game.Run("show"));
			game.Run("click OkButton");
			game.Run("click noButton");
			Assert.Equal("S102_MyPage", game.currentScene);
		}
	}

	[Fact]
	public void TheNavigatorShowsTaggedTextInOrder()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			object navi = GameRun.Member(game.Static("TDSceneManager", "instance"), "naviMessage");
			navi.GetType().GetMethod("TalkMessage", new[] { typeof(string) })
				.Invoke(navi, new object[] { "<font color=\"#FF0000\">赤</font><wait duration=\"1\"/>後&amp;<b>" });
			game.Run("wait 10");
			string show = game.Run("show");
			Assert.Contains("[label: 赤]", show);
			Assert.DoesNotContain("[label: 後]", show);
			game.Run("wait");
			show = game.Run("show");
			Assert.Contains("[label: 後]", show);
			Assert.Contains("[label: &]", show);
			Assert.DoesNotContain("[label: <]", show);
			object label = GameRun.Member(navi, "label");
			object[] chars = (object[])label.GetType().GetMethod("GetComponentsInChildren", Type.EmptyTypes).MakeGenericMethod(game.Type("UILabel")).Invoke(label, null);
			Assert.Contains(chars, c => (string)GameRun.Member(c, "text") == "赤" && GameRun.Member(c, "color").ToString() == "RGBA(1.000, 0.000, 0.000, 1.000)");
		}
	}
}
