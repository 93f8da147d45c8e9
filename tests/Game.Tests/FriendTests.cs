using System;
using Xunit;

/// <summary>
/// Issue 10: friends, friend requests and presents, from my page against the server stand-in's friends,
/// requests and presents.
/// </summary>
public class FriendTests
{
	/// <summary>
	/// Opens a screen as the menu's button does (the scene manager's change).
	/// </summary>
	static void Open(GameRun game, string scene)
	{
		Type manager = game.Type("TDSceneManager");
		object instance = game.Static("TDSceneManager", "instance");
		manager.GetMethod("ChangeScene").Invoke(instance, new object[] { Enum.Parse(game.Type("TDSceneId"), scene), null });
		game.Run("wait");
	}

	[Fact]
	public void AnIncomingRequestIsAcceptedFromMyPage()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			game.Run("click _viewIcon/3");
			Assert.Equal("S106_Friend", game.currentScene);
			string show = game.Run("show");
			Assert.Contains("nickname [label: ゼノ]", show);
			Assert.Contains("nickname [label: ソラ]", show);
			game.Run("click Row(Clone)");
			Assert.Contains("確認好友申請嗎？", game.Run("show"));
			game.Run("click yesButton");
			Assert.Contains("已成為好友", game.Run("show"));
			// With more than one request the result goes back to the requests, one fewer.
			game.Run("click enterButton");
			Assert.Equal("S106_Friend", game.currentScene);
			show = game.Run("show");
			Assert.Contains("nickname [label: ゼノ]", show);
			Assert.DoesNotContain("nickname [label: ソラ]", show);
		}
	}

	[Fact]
	public void TheFriendListShowsFriendsAndReleasesOne()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			Open(game, "S124_Friend");
			string show = game.Run("show");
			Assert.Contains("friendNum [label: 2/20]", show);
			Assert.Contains("nickname [label: アルト]", show);
			Assert.Contains("level [label: 25]", show);
			game.Run("click Row(Clone)");
			Assert.Contains("解除此玩家的好友關係嗎？", game.Run("show"));
			game.Run("click yesButton");
			game.Run("click enterButton");
			Assert.Contains("friendNum [label: 1/20]", game.Run("show"));
		}
	}

	[Fact]
	public void AnUnknownOrEmptyFriendCodeIsRefused()
	{
		using (GameRun game = GameRun.SignedIn())
		{
			Open(game, "S124_Friend");
			game.Run("click searchButton");
			game.Run("click yesButton");
			Assert.Contains("未輸入ID", game.Run("show"));
			game.Run("click OkButton");
			game.Run("type input 2000004");
			game.Run("click yesButton");
			Assert.Contains("ルカ發送好友申請嗎？", game.Run("show"));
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
			game.Run("click 00000/Row(Clone)");
			game.Run("click yesButton");
			string show = game.Run("show");
			Assert.Contains("middleMessage [label: 數量：1000]", show);
			game.Run("click okButton");
			Assert.DoesNotContain("message [label: ようこそ]", game.Run("show"));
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
}
