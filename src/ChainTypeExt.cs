/*
 * Extension methods on ChainType hold each step's behaviour for the account-linking dialog: the
 * message text, which buttons and input are visible, and what a button press or server reply leads
 * to. S110_ChainDialog calls Message, SetupButton and SetupInput from OnEnable, and calls the
 * action methods as the user and the server respond. Each action method returns a ChainType that
 * the caller treats as an instruction. RETURN sends the scene back to My Page. NONE means an
 * asynchronous callback will continue the flow. RESULT and RALBENOR_EXIST name the next dialog
 * page.
 */
using UnityEngine;

public static class ChainTypeExt
{
	/// <summary>
	/// For RESULT the text depends on dialog.prevType, which the previous page writes before
	/// sliding this one in. For example, after the PIN step prevType is TWITTER_INPUT_PIN, so
	/// RESULT shows the Twitter-linked text.
	/// </summary>
	public static string Message(this ChainType type, S110_ChainDialog dialog)
	{
		switch (type)
		{
		case ChainType.RALBENOR:
			return "連動GT平台嗎？";
		case ChainType.TWITTER_CHAIN_START:
			// The text is built from the current user's affiliation and user code.
			return TDWording.GetTwitterChainMessage((TDAffiliationCode)TDDataManager.instance.userData.affiliation, TDDataManager.instance.userData.userCode);
		case ChainType.TWITTER_INPUT_PIN:
			return "請輸入PIN碼";
		case ChainType.RESULT:
			if (dialog.prevType == ChainType.TWITTER_INPUT_PIN)
			{
				return "已連動Twitter";
			}
			if (dialog.prevType == ChainType.RALBENOR)
			{
				return "已連動GT平台";
			}
			// RESULT reached from any other previous step shows an empty message.
			return string.Empty;
		case ChainType.RALBENOR_EXIST:
			return "您這組GT會員帳號已經綁定過禁斷召喚帳號囉！";
		default:
			return string.Empty;
		}
	}

	public static void SetupInput(this ChainType type, S110_ChainDialog dialog)
	{
		// Only the PIN step shows the text input; every other step hides it.
		if (type != ChainType.TWITTER_INPUT_PIN)
		{
			dialog.input.gameObject.SetActiveRecursively(false);
		}
		else
		{
			dialog.input.gameObject.SetActiveRecursively(true);
		}
	}

	public static void SetupButton(this ChainType type, S110_ChainDialog dialog)
	{
		// Steps that ask for confirmation get the Yes/No pair. Every other step, including RESULT
		// and RALBENOR_EXIST, gets a single OK button labelled as a return.
		switch (type)
		{
		case ChainType.TWITTER_CHAIN_START:
		case ChainType.RALBENOR:
			dialog.okButton.gameObject.SetActiveRecursively(false);
			dialog.yesButton.gameObject.SetActiveRecursively(true);
			dialog.noButton.gameObject.SetActiveRecursively(true);
			dialog.yesLabel.text = "連動";
			dialog.noLabel.text = "返回";
			break;
		case ChainType.TWITTER_INPUT_PIN:
			dialog.okButton.gameObject.SetActiveRecursively(false);
			dialog.yesButton.gameObject.SetActiveRecursively(true);
			dialog.noButton.gameObject.SetActiveRecursively(true);
			dialog.yesLabel.text = "決定";
			dialog.noLabel.text = "返回";
			break;
		default:
			dialog.okButton.gameObject.SetActiveRecursively(true);
			dialog.yesButton.gameObject.SetActiveRecursively(false);
			dialog.noButton.gameObject.SetActiveRecursively(false);
			dialog.okLabel.text = "返回";
			break;
		}
	}

	/// <summary>
	/// Steps that start asynchronous work return NONE, and their callbacks on the dialog drive the
	/// next page. Any other step returns RETURN.
	/// </summary>
	public static ChainType OnYes(this ChainType type, GameObject gameObject, S110_ChainDialog dialog)
	{
		switch (type)
		{
		case ChainType.TWITTER_CHAIN_START:
			dialog.GetRequestToken();
			return ChainType.NONE;
		case ChainType.TWITTER_INPUT_PIN:
			dialog.GetAccessToken();
			return ChainType.NONE;
		case ChainType.RALBENOR:
			TDNativePlugin.login(gameObject.name);
			return ChainType.NONE;
		default:
			return ChainType.RETURN;
		}
	}

	public static ChainType OnNo(this ChainType type, GameObject gameObject, S110_ChainDialog dialog)
	{
		// Every step returns RETURN, so No always leads S110_ChainDialog.OnNo to My Page.
		return ChainType.RETURN;
	}

	public static ChainType OnOk(this ChainType type, GameObject gameObject, S110_ChainDialog dialog)
	{
		// Both the RESULT case and the default case end in RETURN.
		switch (type)
		{
		case ChainType.RESULT:
			break;
		default:
			return ChainType.RETURN;
		}
		return ChainType.RETURN;
	}

	/// <summary>
	/// Builds the server request for the step and registers the dialog object, by method name, to
	/// receive the reply. The listener is registered before the request is sent. Types other than
	/// the two handled build nothing and return RETURN.
	/// </summary>
	public static ChainType CreteRequest(this ChainType type, GameObject gameObject, S110_ChainDialog dialog)
	{
		ProtocolService.ProtocolServiceBase protocolServiceBase = null;
		switch (type)
		{
		case ChainType.TWITTER_INPUT_PIN:
		{
			ProtocolService.LinkTwitter linkTwitter = new ProtocolService.LinkTwitter();
			linkTwitter.messageReceiver = gameObject;
			// Names the dialog method that re-enables its buttons when a status error dialog
			// closes.
			linkTwitter.onClosedStatusErrorDialog = "OnClosedStatusErrorDialog";
			protocolServiceBase = linkTwitter;
			TDProtocolManager.AddProtocolListener(protocolServiceBase.protocolId, gameObject, "OnReceiveLinkTwitter", 0, false);
			break;
		}
		case ChainType.RALBENOR:
		{
			ProtocolService.RalbenorChain ralbenorChain = new ProtocolService.RalbenorChain();
			// This is the "userId,token" string stored by S110_ChainDialog.OnReceiveAccessToken.
			ralbenorChain.request.accessToken = dialog.accessToken;
			ralbenorChain.messageReceiver = gameObject;
			ralbenorChain.onClosedStatusErrorDialog = "OnClosedStatusErrorDialog";
			protocolServiceBase = ralbenorChain;
			TDProtocolManager.AddProtocolListener(protocolServiceBase.protocolId, gameObject, "OnReceiveRalbenorChain", 0, false);
			break;
		}
		}
		if (protocolServiceBase != null)
		{
			TDProtocolManager.Request(protocolServiceBase, IndicatorPosition.Center);
			return ChainType.NONE;
		}
		return ChainType.RETURN;
	}

	/// <summary>
	/// Maps a server reply to the next page. The Twitter step always gives RESULT. RALBENOR gives
	/// RALBENOR_EXIST or RESULT. Every other type gives RETURN.
	/// </summary>
	public static ChainType RecieveResponse(this ChainType type, ProtocolService.ProtocolServiceBase service, S110_ChainDialog dialog = null)
	{
		// The cast yields null for any service type other than RalbenorChain.
		ProtocolService.RalbenorChain ralbenorChain = service as ProtocolService.RalbenorChain;
		CommonDebug.Log("ChainType.RecieveResponse service.ToString = " + service.ToString());
		CommonDebug.Log("ChainType.RecieveResponse service.resultCode = " + service.resultCode);
		CommonDebug.Log("ChainType.RecieveResponse service.responseObject = " + service.responseObject.ToString());
		if (ralbenorChain != null)
		{
			CommonDebug.Log("ChainType.RecieveResponse service.responseObject = " + ralbenorChain.response.userId);
			CommonDebug.Log("ChainType.RecieveResponse service.responseObject = " + ralbenorChain.response.status);
		}
		switch (type)
		{
		case ChainType.TWITTER_INPUT_PIN:
			return ChainType.RESULT;
		case ChainType.RALBENOR:
			// An exist value of 1 selects RALBENOR_EXIST, whose message says the account is
			// already bound. Any other value counts as a fresh link.
			if (ralbenorChain.response.exist == 1)
			{
				return ChainType.RALBENOR_EXIST;
			}
			return ChainType.RESULT;
		default:
			return ChainType.RETURN;
		}
	}
}
