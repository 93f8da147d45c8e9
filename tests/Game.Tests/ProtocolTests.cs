/*
 * These tests drive the game's protocol layer by reflection through GameRun. Each request builds a
 * ProtocolService object for a named service and hands it to TDProtocolManager.Request. It then
 * waits so the answer is handled before resultCode or response is read. Failures are forced by
 * stopping Program._server or by setting GameServer.testNextAnswer. Each outcome is then checked
 * in the scene dump that "show" returns.
 */
using System;
using Xunit;

public class ProtocolTests
{
	/// <summary>
	/// Sends a service of the game through TDProtocolManager.Request, as the screens do, and waits until it is done.
	/// </summary>
	static object Request(GameRun game, string service, string accessToken = null)
	{
		// The service type is found by its name under the ProtocolService prefix, and
		// Activator.CreateInstance needs it to have a parameterless constructor.
		object protocol = Activator.CreateInstance(game.Type("ProtocolService." + service));
		if (accessToken != null)
		{
			object request = GameRun.Member(protocol, "request");
			// The token is written into the request's accessToken field before sending, so it goes
			// out with this request.
			request.GetType().GetField("accessToken").SetValue(request, accessToken);
		}
		// IndicatorPosition is built from its value 0 with Enum.ToObject, because the enum type is
		// reachable only by reflection.
		game.Type("TDProtocolManager").GetMethod("Request").Invoke(null, new[] { protocol, Enum.ToObject(game.Type("IndicatorPosition"), 0) });
		// Without this wait the caller would read resultCode before the answer arrived.
		game.Run("wait");
		return protocol;
	}

	[Fact]
	public void ARequestReachesTheServerAndItsAnswerFillsTheResponse()
	{
		using (GameRun game = new GameRun(GameRun.NewDataPath()))
		{
			object protocol = Request(game, "GetRandomUserName");
			Assert.Equal("None", GameRun.Member(protocol, "resultCode").ToString());
			Assert.Contains("ライオネル", (string[])GameRun.Member(GameRun.Member(protocol, "response"), "name"));
		}
	}

	[Fact]
	public void TheApplicationMapLoadsAtBootAndTheOtherMapsFromTheServersAnswer()
	{
		using (GameRun game = new GameRun(GameRun.NewDataPath()))
		{
			object platform = GameRun.Member(game.Static("TDSystemSetting", "instance"), "platform");
			// The platform is passed as an int. The application map needs no tap first, unlike the
			// card map below.
			object application = game.Type("ApplicationMap").GetMethod("GetDlUrl").Invoke(null, new object[] { (int)platform });
			Assert.Equal("http://store.example/app/android", GameRun.Member(application, "DLurl"));

			// The tap fetches the other maps, so CardMap is read only after it.
			game.Run("tap");
			object card = game.Type("CardMap").GetMethod("GetCard").Invoke(null, new object[] { 1 });
			Assert.Equal("炎の剣士", GameRun.Member(card, "cardName"));
		}
	}

	[Fact]
	public void FailedCommunicationShowsTheRetryDialog()
	{
		using (GameRun game = new GameRun(GameRun.NewDataPath()))
		{
			object server = game.Static("Program", "_server");
			// Stopping the server makes the next request fail to connect.
			server.GetType().GetMethod("Stop").Invoke(server, null);
			object protocol = Request(game, "GetRandomUserName");
			Assert.Equal("FailedCommunication", GameRun.Member(protocol, "resultCode").ToString());
			Assert.Contains("_messageLabel [label: 連線失敗", game.Run("show"));
		}
	}

	[Fact]
	public void TheRetryDialogShowsAfterASceneChangeTookAnOpenAlertAway()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			object sceneManager = game.Static("TDSceneManager", "instance");
			sceneManager.GetType().GetMethod("ShowAlertDialog").Invoke(sceneManager, new object[] { Enum.Parse(game.Type("DialogStyle"), "AlertDialog"), null, null, "接続のお知らせ", "確認", false });
			game.Run("wait");
			// The scene change takes the open alert away, and the retry dialog must still appear
			// after it.
			game.ChangeScene("S120_Menu");
			Assert.DoesNotContain("接続のお知らせ", game.Run("show"));
			object server = game.Static("Program", "_server");
			server.GetType().GetMethod("Stop").Invoke(server, null);
			Request(game, "GetRandomUserName");
			Assert.Contains("_messageLabel [label: 連線失敗", game.Run("show"));
		}
	}

	[Fact]
	public void AnAnswerThatIsNoJsonShowsTheErrorDialog()
	{
		using (GameRun game = new GameRun(GameRun.NewDataPath()))
		{
			// The server is set to answer with a body that is not JSON, which is reported as
			// result 1004.
			game.Static("GameServer", "testNextAnswer", "<html>502 Bad Gateway</html>");
			object protocol = Request(game, "GetRandomUserName");
			Assert.Equal("FailedParseResponse", GameRun.Member(protocol, "resultCode").ToString());
			Assert.Contains("ResultCode : 1004", game.Run("show"));
		}
	}

	[Fact]
	public void AServerErrorCodeShowsItsTextFromTheLanguageMapAndLaterRequestsGoOn()
	{
		using (GameRun game = new GameRun(GameRun.NewDataPath()))
		{
			// The tap fetches the maps, the language map among them.
			game.Run("tap");
			// Result 10001's text comes from the language map that the tap loaded.
			game.Static("GameServer", "testNextAnswer", "{\"result\":10001}");
			Request(game, "GetRandomUserName");
			Assert.Contains("エラーが発生しました。", game.Run("show"));
			// A later request succeeds, so the error dialog did not block further requests.
			Assert.Equal("None", GameRun.Member(Request(game, "GetRandomUserName"), "resultCode").ToString());
		}
	}

	[Fact]
	public void ANonZeroStatusShowsTheStatusDialog()
	{
		using (GameRun game = new GameRun(GameRun.NewDataPath()))
		{
			// A sign-in token the server does not know: it answers status 1.
			Request(game, "RalbenorChain", "nobody,none");
			// The status is shown padded to four digits.
			Assert.Contains("StatusCode : 0001", game.Run("show"));
		}
	}
}
