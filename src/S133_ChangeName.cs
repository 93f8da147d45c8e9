/*
 * Lets the player enter a new nickname. After checks for empty and blank input it asks for
 * confirmation, then sends a ChangeName request with both buttons disabled. A successful reply
 * stores the server's name and goes to the menu; a failed status or the closed error dialog clears
 * the input and turns the buttons back on.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class S133_ChangeName : MonoBehaviour 
{
	#region public var
	[SerializeField] private UISprite		  _filter;
	[SerializeField] private Animation		  _setName;
	[SerializeField] private UIButton 		  _changeButton;
	[SerializeField] private UIButton		  _returnButton;
	[SerializeField] private UILabel		  _inputLabel;
	[SerializeField] private UILabel		  _titleLabel;
	#endregion
	
	#region PrivateFunction
	private IEnumerator OnStartScene(TDSceneEvent ev)
	{
		// The loading indicator is shown full for half a second before the title and slide
		// animation appear.
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center,IndicatorProgressType.Percentage,true);
		TDSceneManager.instance.indicator.progress = 1.0f;
		yield return new WaitForSeconds(0.5f);
		TDSceneManager.instance.indicator.HideIndicator();
		// The title template takes the current nickname as its argument.
		_titleLabel.text = string.Format(Localization.instance.Get("S133_ChangeName_Text_BeforeName"), TDDataManager.instance.userData.nickname );
		// Plays S104_Card_Slide backwards and leaves the object active afterwards.
		TDGameObjectUtility.PlayAnimation(this._setName, "S104_Card_Slide", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
	}
	#endregion
	
	#region PublicFunction
	public void OnClickSetName()
	{
		// Empty and whitespace-only input get different alerts: "" fails here, while "   " passes
		// here and fails the Trim check below.
		if (_inputLabel.text.Length < 1)
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null , null, Localization.instance.Get("S100_NickName_Text_StringNone"), Localization.instance.Get("S100_NickName_Text_DialogTitle"));
			return;
		}

		Debug.Log("Name:" + _inputLabel.text);
		
		if (_inputLabel.text.Trim().Length < 1)
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null , null, Localization.instance.Get("S100_NickName_Text_StringBlank"), Localization.instance.Get("S100_NickName_Text_DialogTitle"));
			return;
		}

		TDSceneManager.instance.BlockControl(true);
		// The word check result is given directly as "true", so this path always goes on to the
		// confirm dialog.
		this.OnReceiveWordCheck("true");
	}

	private void OnReceiveWordCheck(string result)
	{
		CommonDebug.Log("OnReceiveWordCheck result: " + result);
		TDSceneManager.instance.BlockControl(false);
		
		if (result == "true")
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.ConfirmDialog, "OnClosedNickNameConfirmDialog", this.gameObject, string.Format(Localization.instance.Get("S133_ChangeName_Text_Confirm"), _inputLabel.text), Localization.instance.Get("S100_NickName_Text_DialogTitle"));
		}
		else
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null , null, Localization.instance.Get("S100_NickName_Text_StringNG"), Localization.instance.Get("S100_NickName_Text_DialogTitle"));
		}
	}
	
	private void OnClosedNickNameConfirmDialog(Dialog dialog)
	{
		if (dialog == Dialog.YES)
		{
			// Both buttons stay off until a reply or the error dialog, so the request cannot be
			// sent twice or the screen left mid-request.
			_changeButton.isEnabled = false;
			_returnButton.isEnabled = false;
			
			TDProtocolManager.AddProtocolListener(
				ProtocolId.ChangeName, 
				this.gameObject, "OnReceiveChangeNameProtocol");
			
			// onClosedStatusErrorDialog names OnClosedErrorDialog, which resets the input and
			// buttons when the error dialog closes.
			TDProtocolManager.Request(
				new ProtocolService.ChangeNameService() { 
					messageReceiver = this.gameObject, onClosedStatusErrorDialog="OnClosedErrorDialog", 
					request = { name = _inputLabel.text }
			}, IndicatorPosition.Center);
		}
	}
	
	private void OnReceiveChangeNameProtocol(CommonProtocolEvent protocolEvent) 
	{
		TDProtocolManager.RemoveProtocolListener(this.gameObject);
		
		ProtocolService.ChangeNameService protocol = protocolEvent.protocolService as ProtocolService.ChangeNameService;
		
		if (protocol.response.status == 0) 
		{
			// Stores the name the server returned rather than the typed text.
			TDDataManager.instance.userData.nickname = protocol.response.name;
			TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
		}
		else 
		{
			_inputLabel.text = string.Empty;
			_changeButton.isEnabled = true;
			_returnButton.isEnabled = true;
		}
	}
	
	private void OnClosedErrorDialog() {
		_inputLabel.text = string.Empty;
		_changeButton.isEnabled = true;
		_returnButton.isEnabled = true;
	}
	
	public void OnClickReturn()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
	}
	#endregion
}
