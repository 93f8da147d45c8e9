/*
 * Drives one page of the linking flow; pages are chained through nextDialog. OnEnable builds the
 * page from type using ChainTypeExt. On the Twitter path, Yes fetches a request token, opens the
 * authorization page and slides in the next page as the PIN step. Yes there exchanges the typed
 * PIN for an access token, saves it, sends LinkTwitter, posts a tweet and then shows RESULT. On
 * the RALBENOR path, Yes opens the ObraRo login, and a successful login sends RalbenorChain, whose
 * reply shows RESULT or RALBENOR_EXIST. Failures show an alert and re-enable the buttons.
 */
using FenvaVel;
using System;
using UnityEngine;

public class S110_ChainDialog : MonoBehaviour
{
	/// <summary>
	/// These are the PlayerPrefs keys for the linked Twitter account. OnAccessTokenCallback writes
	/// the same keys as literals.
	/// </summary>
	private const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";

	private const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";

	private const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";

	private const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

	/// <summary>
	/// The consumer key and secret are passed to every Twitter.API call on this page.
	/// </summary>
	public string CONSUMER_KEY;

	public string CONSUMER_SECRET;

	/// <summary>
	/// OnEnable reads this value, so it must be set before the page is enabled.
	/// </summary>
	public ChainType type = ChainType.TWITTER_CHAIN_START;

	public Twitter.RequestTokenResponse m_RequestTokenResponse;

	public Twitter.AccessTokenResponse m_AccessTokenResponse;

	public UILabel message;

	public UILabel yesLabel;

	public UILabel noLabel;

	public UILabel okLabel;

	public UIButton yesButton;

	public UIButton noButton;

	public UIButton okButton;

	public UIInput input;

	/// <summary>
	/// Written by the previous page; Message reads it to choose the RESULT text.
	/// </summary>
	public ChainType prevType;

	/// <summary>
	/// Holds "userId,token" from the ObraRo login and is sent with RalbenorChain.
	/// </summary>
	public string accessToken = string.Empty;

	public GameObject ralbenorBackground;

	public GameObject background;

	/// <summary>
	/// Before sliding the next page in, the flow writes its type, prevType and, on the Twitter
	/// path, both token responses into it.
	/// </summary>
	public S110_ChainDialog nextDialog;

	private void OnEnable()
	{
		// The buttons are re-enabled here because a page's earlier use can leave them disabled.
		this.EnableButton();
		this.message.text = this.type.Message(this);
		this.type.SetupButton(this);
		this.type.SetupInput(this);
		// RALBENOR shows its own background and hides the message label. Every other step shows
		// the message over the normal background.
		this.message.gameObject.SetActiveRecursively(this.type != ChainType.RALBENOR);
		this.ralbenorBackground.SetActiveRecursively(this.type == ChainType.RALBENOR);
		this.background.SetActiveRecursively(this.type != ChainType.RALBENOR);
	}

	private void OnDisable()
	{
	}

	/// <summary>
	/// This is the login callback registered in OnYes. Only an OK result continues; any other
	/// result is only logged.
	/// </summary>
	public void OnLoginFinish(ObraRo_RESULT result, string value, string message)
	{
		CommonDebug.Log(string.Concat(new object[]
		{
			"ObraRo_RESULT = ",
			result,
			", value = ",
			value,
			" , message = ",
			message
		}));
		if (result == ObraRo_RESULT.OK)
		{
			// The user id and token are joined with a comma; for example, 123 and abc become
			// "123,abc".
			this.OnReceiveAccessToken(ObraRo.Ins.userId + "," + ObraRo.Ins.token);
		}
	}

	private void OnYes()
	{
		// RALBENOR skips ChainTypeExt.OnYes and does not disable the buttons. The login callback
		// continues the flow.
		if (this.type == ChainType.RALBENOR)
		{
			ObraRo.Ins.RegisterCallBack(ObraRo_PROTOCOL.LOGIN, new CMMessageDelegate(this.OnLoginFinish));
			ObraRo.Ins.Open(ObraRo_PROTOCOL.LOGIN, null);
			return;
		}
		// The buttons stay disabled only when RETURN changes the scene. For NONE they are
		// re-enabled straight away, while the asynchronous call continues.
		this.DisableButton();
		ChainType chainType = this.type.OnYes(base.gameObject, this);
		if (chainType == ChainType.RETURN)
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
		}
		else
		{
			this.EnableButton();
		}
	}

	private void OnNo()
	{
		// ChainTypeExt.OnNo always returns RETURN, so this always leaves for My Page.
		this.DisableButton();
		ChainType chainType = this.type.OnNo(base.gameObject, this);
		if (chainType == ChainType.RETURN)
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
		}
	}

	private void OnOk()
	{
		this.DisableButton();
		ChainType chainType = this.type.OnOk(base.gameObject, this);
		if (chainType == ChainType.RETURN)
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
		}
	}

	public void GetRequestToken()
	{
		CommonDebug.Log(this.CONSUMER_KEY);
		base.StartCoroutine(Twitter.API.GetRequestToken(this.CONSUMER_KEY, this.CONSUMER_SECRET, new Twitter.RequestTokenCallback(this.OnRequestTokenCallback)));
	}

	/// <summary>
	/// On success, the request token is handed to nextDialog as the PIN page. Forward slides this
	/// page out and disables it. Reverse enables the next page first, so its OnEnable sees the new
	/// type.
	/// </summary>
	private void OnRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
	{
		if (success)
		{
			string text = "OnRequestTokenCallback - succeeded";
			text = text + "\n    Token : " + response.Token;
			CommonDebug.Log(text);
			this.m_RequestTokenResponse = response;
			Twitter.API.OpenAuthorizationPage(response.Token);
			// prevType and type must be written before the animation, because enabling the next
			// page runs its OnEnable.
			this.nextDialog.prevType = this.type;
			this.nextDialog.type = ChainType.TWITTER_INPUT_PIN;
			this.nextDialog.m_RequestTokenResponse = this.m_RequestTokenResponse;
			this.nextDialog.m_AccessTokenResponse = this.m_AccessTokenResponse;
			TDActiveAnimation.Play(base.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			TDActiveAnimation.Play(this.nextDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		}
		else
		{
			CommonDebug.Log("OnRequestTokenCallback - failed.");
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "連動失敗。", "Twitter連動", false);
			this.EnableButton();
		}
	}

	public void GetAccessToken()
	{
		// input.text is the PIN the user typed. The request token must already have been copied in
		// by the previous page.
		base.StartCoroutine(Twitter.API.GetAccessToken(this.CONSUMER_KEY, this.CONSUMER_SECRET, this.m_RequestTokenResponse.Token, this.input.text, new Twitter.AccessTokenCallback(this.OnAccessTokenCallback)));
	}

	private void OnAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
	{
		if (success)
		{
			string text = "OnAccessTokenCallback - succeeded";
			text = text + "\n    UserId : " + response.UserId;
			text = text + "\n    ScreenName : " + response.ScreenName;
			CommonDebug.Log(text);
			this.m_AccessTokenResponse = response;
			// The account is saved before the server link is requested, so it remains saved even
			// if that request fails.
			PlayerPrefs.SetString("TwitterUserID", response.UserId);
			PlayerPrefs.SetString("TwitterUserScreenName", response.ScreenName);
			PlayerPrefs.SetString("TwitterUserToken", response.Token);
			PlayerPrefs.SetString("TwitterUserTokenSecret", response.TokenSecret);
			// Here type is TWITTER_INPUT_PIN, so a LinkTwitter request is sent and its reply
			// arrives at OnReceiveLinkTwitter.
			ChainType chainType = this.type.CreteRequest(base.gameObject, this);
			if (chainType == ChainType.RETURN)
			{
				TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
			}
		}
		else
		{
			CommonDebug.Log("OnAccessTokenCallback - failed.");
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "連動失敗。", "Twitter連動", false);
			this.EnableButton();
		}
	}

	private void PostTweet()
	{
		string tweetMessage = TDWording.GetTweetMessage((TDAffiliationCode)TDDataManager.instance.userData.affiliation, TDDataManager.instance.userData.userCode);
		CommonDebug.Log(this.CONSUMER_KEY);
		base.StartCoroutine(Twitter.API.PostTweet(tweetMessage, this.CONSUMER_KEY, this.CONSUMER_SECRET, this.m_AccessTokenResponse, new Twitter.PostTweetCallback(this.OnPostTweet)));
	}

	private void OnPostTweet(bool success)
	{
		// A failed tweet is only logged; the flow still moves on to the RESULT page.
		CommonDebug.Log("OnPostTweet - " + ((!success) ? "failed." : "succedded."));
		this.nextDialog.prevType = this.type;
		this.nextDialog.type = ChainType.RESULT;
		this.nextDialog.m_RequestTokenResponse = this.m_RequestTokenResponse;
		this.nextDialog.m_AccessTokenResponse = this.m_AccessTokenResponse;
		TDActiveAnimation.Play(base.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		TDActiveAnimation.Play(this.nextDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
	}

	private void OnReceiveLinkTwitter(CommonProtocolEvent protocolEvent)
	{
		// This object's protocol listeners are removed before the reply is handled.
		TDProtocolManager.RemoveProtocolListener(base.gameObject);
		ChainType chainType = this.type.RecieveResponse(protocolEvent.protocolService, null);
		// RESULT triggers the tweet, and OnPostTweet then shows the result page; any other outcome
		// returns to My Page.
		if (chainType == ChainType.RESULT)
		{
			this.PostTweet();
		}
		else
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
		}
	}

	private void OnReceiveAccessToken(string accessToken)
	{
		// A null or empty token shows the failure alert and re-enables the buttons.
		if (!string.IsNullOrEmpty(accessToken))
		{
			this.accessToken = accessToken;
			ChainType chainType = this.type.CreteRequest(base.gameObject, this);
			if (chainType == ChainType.RETURN)
			{
				TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
			}
		}
		else
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "連動失敗。", "GT平台連動", false);
			this.EnableButton();
		}
	}

	private void OnReceiveRalbenorChain(CommonProtocolEvent protocolEvent)
	{
		TDProtocolManager.RemoveProtocolListener(base.gameObject);
		// Here type is RALBENOR, so RecieveResponse reads the exist flag to choose between the two
		// next pages.
		ChainType chainType = this.type.RecieveResponse(protocolEvent.protocolService, null);
		if (chainType == ChainType.RESULT)
		{
			this.nextDialog.prevType = this.type;
			this.nextDialog.type = ChainType.RESULT;
			TDActiveAnimation.Play(base.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			TDActiveAnimation.Play(this.nextDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		}
		else if (chainType == ChainType.RALBENOR_EXIST)
		{
			this.nextDialog.prevType = this.type;
			this.nextDialog.type = ChainType.RALBENOR_EXIST;
			TDActiveAnimation.Play(base.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			TDActiveAnimation.Play(this.nextDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		}
		else
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
		}
	}

	public void DisableButton()
	{
		// DisableButton and EnableButton switch all three buttons, whether or not they are
		// visible.
		this.yesButton.isEnabled = false;
		this.noButton.isEnabled = false;
		this.okButton.isEnabled = false;
	}

	public void EnableButton()
	{
		this.yesButton.isEnabled = true;
		this.noButton.isEnabled = true;
		this.okButton.isEnabled = true;
	}

	/// <summary>
	/// CreteRequest names this method as onClosedStatusErrorDialog, so closing a server status
	/// error re-enables the buttons.
	/// </summary>
	public void OnClosedStatusErrorDialog()
	{
		this.EnableButton();
	}
}
