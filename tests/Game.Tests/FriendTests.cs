using System;
using System.Reflection;
using Xunit;

/// <summary>
/// Friends, friend requests and presents, from my page against the server stand-in's friends,
/// requests and presents.
/// </summary>
public class FriendTests
{
	/// <summary>
	/// The friend list from my page: the menu, then its friend entry (the entries are clones of one button,
	/// told apart by their labels).
	/// </summary>
	static void FriendList(GameRun game)
	{
		game.Run("click MenuButton");
		object menu = game.Type("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { "S120_Menu" });
		// GetComponentsInChildren<S120_Button>() is built by reflection over the parameterless
		// overload, since S120_Button is only reachable through game.Type.
		MethodInfo buttons = menu.GetType().GetMethod("GetComponentsInChildren", Type.EmptyTypes).MakeGenericMethod(game.Type("S120_Button"));
		foreach (object button in (Array)buttons.Invoke(menu, null))
		{
			// The entries are matched by their localization key rather than by their shown text.
			// With no match nothing is clicked and the scene check below fails. With several
			// matches, each one is clicked.
			if ((string)GameRun.Member(GameRun.Member(button, "localize"), "key") == "S120_Button_Text_Friend")
			{
				// This click goes through UICamera directly rather than through Run, so the wait
				// command follows before the scene is read.
				game.Type("UICamera").GetMethod("SimulateClick").Invoke(null, new[] { GameRun.Member(button, "gameObject") });
			}
		}
		game.Run("wait");
		Assert.Equal("S124_Friend", game.currentScene);
	}

	[Fact]
	public void AnIncomingRequestIsAcceptedFromMyPage()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			// The third my-page icon opens the incoming requests, listing both requesters by
			// nickname.
			game.Run("click _viewIcon/3");
			Assert.Equal("S106_Friend", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("nickname [label: ゼノ]", show);
			Assert.Contains("nickname [label: ソラ]", show);
			game.Run("click ゼノ");
			Assert.Contains("確認好友申請嗎？", game.Run("show"));
			game.Run("click yesButton");
			Assert.Contains("已成為好友", game.Run("show"));
			// With more than one request the result goes back to the requests, one fewer.
			game.Run("click enterButton");
			Assert.Equal("S106_Friend", game.currentScene);
			show = game.Run("show");
			Assert.Contains("nickname [label: ソラ]", show);
			Assert.DoesNotContain("nickname [label: ゼノ]", show);
		}
	}

	[Fact]
	public void TheFriendListShowsFriendsAndReleasesOne()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			FriendList(game);
			string show = game.Run("show");
			Assert.Contains("friendNum [label: 2/20]", show);
			Assert.Contains("nickname [label: アルト]", show);
			Assert.Contains("nickname [label: ミリア]", show);
			Assert.Contains("level [label: 25]", show);
			// The list opens on the friends tab, so the sent-requests tab starts unchecked.
			Assert.Contains("tabRequestFriend [checkbox: off]", show);
			game.Run("click アルト");
			Assert.Contains("解除此玩家的好友關係嗎？", game.Run("show"));
			game.Run("click yesButton");
			game.Run("click enterButton");
			// The reloaded list draws the friend left.
			show = game.Run("show");
			Assert.Contains("friendNum [label: 1/20]", show);
			Assert.Contains("nickname [label: ミリア]", show);
			Assert.DoesNotContain("nickname [label: アルト]", show);
			// A sent request's row withdraws it; its tab is the one on.
			game.Run("click tabRequestFriend");
			show = game.Run("show");
			Assert.Contains("nickname [label: ルカ]", show);
			Assert.Contains("tabFriend [checkbox: off]", show);
			game.Run("click ルカ");
			game.Run("click yesButton");
			game.Run("click enterButton");
			show = game.Run("show");
			Assert.Contains("friendNum [label: 0]", show);
			Assert.DoesNotContain("ルカ", show);
		}
	}

	[Fact]
	public void AnEmptyCodeIsRefusedAndAFoundUserIsSentARequest()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			FriendList(game);
			game.Run("click searchButton");
			// Confirming with no code typed raises the 未輸入ID alert, and its OK closes it before a
			// code is typed.
			game.Run("click yesButton");
			Assert.Contains("未輸入ID", game.Run("show"));
			game.Run("click OkButton");
			// This code finds the user カイ, whose confirmation names them before the request is
			// sent.
			game.Run("type input 2000006");
			game.Run("click yesButton");
			Assert.Contains("カイ發送好友申請嗎？", game.Run("show"));
			// The request goes out; its answer shows.
			game.Run("click yesButton");
			Assert.Contains("messageLabel [label: カイ的好友申請]", game.Run("show"));
		}
	}

	[Fact]
	public void TheCommentPassesTheWordCheckAndIsKeptByTheServer()
	{
		// The path is kept so the restarted run reads the comment the server stored.
		string dataPath = GameRun.NewDataPath();
		using (GameRun game = GameRun.SignedIn(dataPath))
		{
			FriendList(game);
			game.Run("click commentButton");
			game.Run("type input よろしくお願いします");
			// The device's word check answers a frame later; then the comment goes to the server.
			game.Run("click yesButton");
			Assert.Contains("自我簡介編輯]", game.Run("show"));
		}
		using (GameRun game = GameRun.Restarted(dataPath))
		{
			FriendList(game);
			game.Run("click commentButton");
			Assert.Contains("label [label: よろしくお願いします]", game.Run("show"));
		}
	}

	[Fact]
	public void AnAssistShowsTheNextAssistTimeAndDisablesItsButton()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			FriendList(game);
			// Before any assist is sent, the next time shows dashes.
			Assert.Contains("nextAssistTime [label: -- : -- : --]", game.Run("show"));
			game.Run("click assistButton");
			game.Run("click yesButton");
			// The server's answer (FriendAssist) is the next time the assist may be sent: the list shows it and the button
			// opens no dialog until then.
			Assert.Matches("nextAssistTime \\[label: \\d{4}/\\d\\d/\\d\\d \\d\\d:\\d\\d:\\d\\d\\]", game.Run("show"));
			game.Run("click enterButton");
			game.Run("click assistButton");
			// Once an assist has been sent, the button no longer opens the send-all confirmation.
			Assert.DoesNotContain("全部發送友情點數？", game.Run("show"));
		}
	}

	[Fact]
	public void OnePresentThenAllAreReceived()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			game.Run("click _viewIcon/2");
			Assert.Equal("S109_Present", game.currentScene);
			Assert.Contains("message [label: フレンドから]", game.Run("show"));
			// Receiving the first row shows its quantity of 1000, and that present leaves the
			// list.
			game.Run("click 00000/Row(Clone)");
			game.Run("click yesButton");
			string show = game.Run("show");
			Assert.Contains("middleMessage [label: 數量：1000]", show);
			game.Run("click okButton");
			Assert.DoesNotContain("message [label: ようこそ]", game.Run("show"));
			// Receiving everything confirms, and its OK returns to my page. There the coins read
			// 4000 and the present count badge is gone.
			game.Run("click allRecieveButon");
			game.Run("click yesButton");
			Assert.Contains("全部道具收取", game.Run("show"));
			game.Run("click okButton");
			Assert.Equal("S102_MyPage", game.currentScene);
			show = game.Run("show");
			Assert.Contains("_labelVM [label: 4000]", show);
			Assert.DoesNotContain("icon_number_4", show);
		}
	}

	[Fact]
	public void TheMissionButtonFetchesTheBeginnersMissions()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			game.Run("click _viewIcon/10");
			Assert.Equal("S501_ShoshinsyaMission", game.currentScene);
			game.Run("click MissionButton");
			// The mission data is read from TDDataManager.instance's missionData property after
			// the button's fetch.
			object missions = game.Static("TDDataManager", "instance").GetType().GetProperty("missionData").GetValue(game.Static("TDDataManager", "instance"));
			Assert.Equal("はじめてのミッション", GameRun.Member(missions, "seetName"));
			Assert.Equal(3, ((System.Collections.ICollection)GameRun.Member(missions, "missionPanel")).Count);
		}
	}

	[Fact]
	public void TheCollaborationShowsItsScriptAndTakesASerialCode()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			game.Run("click _viewIcon/9");
			Assert.Equal("S204_Collabo", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("label [label: コラボキャンペーン開催中！]", show);
			Assert.Contains("label [label: あなたのシリアルコード：TDC-2014-0501]", show);
			game.Run("click inputButton");
			Assert.Equal("S204_SerialCode", game.currentScene);
			// A wrong serial code is answered with status 0001 in an alert. After its OK, the
			// right code is typed and its reward message points to my page's present box.
			game.Run("type input WRONG");
			game.Run("click okButton");
			Assert.Contains("StatusCode : 0001]", game.Run("show"));
			game.Run("click OkButton");
			game.Run("type input COLLABO2014");
			game.Run("click okButton");
			Assert.Contains("主頁的禮物箱中收取。]", game.Run("show"));
			game.Run("click OkButton");
			Assert.Equal("S204_Collabo", game.currentScene);
		}
	}
}
