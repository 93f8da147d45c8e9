/*
 * Runs a friend-feature dialog whose texts, input field, buttons, network request and reply
 * handling are all chosen by the current S124_Friend_FuncType, through the extension methods
 * below. Each button handler or reply handler returns the next type. NONE keeps the dialog waiting
 * for input, a word check or a server reply. RETURN and EXIT close the dialog or change scene, and
 * any other value hands over to nextDialog. Replies reach OnFriendReceive through a listener that
 * is registered when the request is sent, and comment text is word-checked by a native plugin that
 * answers through OnReceiveWordCheck. The type, prevType, targetUser and onFinishedClose values
 * are passed along from dialog to dialog.
 */
using UnityEngine;
using System;
using ProtocolService;

public class S124_Friend_Dialog : MonoBehaviour
{
	/// <summary>
	/// Must be set before the dialog is enabled, since OnEnable builds the whole view from it.
	/// </summary>
	public S124_Friend_FuncType type;
	/// <summary>
	/// Type of the dialog that handed over to this one; the RESULT type reads it to pick its
	/// message and what Enter does.
	/// </summary>
	public S124_Friend_FuncType prevType;
	
	/// <summary>
	/// When non-null and active, RETURN closes this dialog with an animation instead of changing
	/// scene, and an ASSIST reply refreshes its assist time and button.
	/// </summary>
	public S124_FriendList friendList;
	
	#region UI参照
	public GameObject title;
	public UILabel titleLabel;
	public UILabel messageLabel;
	
	public UIInput input;
	
	public UIButton enterButton;
	public UIButton noButton;
	public UIButton yesButton;
	public UILabel enterLabel;
	public UILabel noLabel;
	public UILabel yesLabel;
	
	/// <summary>
	/// Receives type, prevType, targetUser and the close callback when Next hands over to another
	/// type.
	/// </summary>
	public S124_Friend_Dialog nextDialog;
	#endregion
	
	#region オブジェクト参照
	public S124_TableItemWidget friendPanel;
	#endregion
	#region 表示情報

	/// <summary>
	/// Cleared in OnDisable, so it must be set again before each opening. REQUEST, REQUEST_CONFIRM,
	/// APPROVAL, REJECT and both RELEASE types read its nickname or userId, and a SEARCH reply
	/// fills it.
	/// </summary>
	public TDOtherPlayerInfo targetUser;
	#endregion
	
	#region シーン情報

	/// <summary>
	/// Scene loaded on EXIT, or on RETURN when no friend list is open.
	/// </summary>
	public TDSceneId sceneId;
	#endregion
	
	/// <summary>
	/// Called after the closing animation. On handover it moves to nextDialog and is cleared here,
	/// so only the dialog that finally closes calls it.
	/// </summary>
	public Action onFinishedClose;
	
	/// <summary>
	/// True after Yes and false after No; it is set after the type's handler runs, so the handler
	/// still sees the old value.
	/// </summary>
	public bool result;
	
	#region UnityStandardMethod
	public void OnEnable()
	{
		titleLabel.text = type.title();
		// The title bar is hidden for types whose title is empty: REQUEST_CONFIRM, APPROVAL,
		// REJECT, RESULT and any unlisted type.
		title.SetActiveRecursively( titleLabel.text != string.Empty );
		// For REQUEST, and for RESULT after REQUEST, the message reads targetUser.nickname, so
		// targetUser must already be set.
		messageLabel.text = type.message( this );
		
		type.SetInput( input );	
		type.SetupButton( this );
		
		// The player panel shows the target and loads its leader card, or hides itself when there
		// is no target.
		if (friendPanel != null) {
			friendPanel.SetItemContent(targetUser);
			if (targetUser != null) {
				friendPanel.cardTexture.LoadTexture(targetUser.leaderCard.cardId, Card.CardSize.M);
				friendPanel.gameObject.SetActiveRecursively(true);
			} else {
				friendPanel.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public void OnDisable()
	{
		// Frees the card loaded in OnEnable, then drops the target so a reopened dialog cannot
		// show stale data.
		if (friendPanel != null && friendPanel.cardTexture != null) {
			friendPanel.cardTexture.UnloadTexture();
		}
		targetUser = null;
	}
	#endregion
	
	#region Tap Event
	// Enterボタン
	public void OnEnter()
	{	
		var next = type.OnEnter( this.gameObject, this );
		Next( next );
	}
	
	// Yesボタン
	public void OnYes()
	{
		var next = type.OnYes( this.gameObject, this );
		// 自己紹介入力のみブロック
		if( type == S124_Friend_FuncType.COMMENT ) {
			TDSceneManager.instance.BlockControl(true);
		}
		result = true;
		Next( next );
	}
	
	// Noボタン
	public void OnNo()
	{
		var next = type.OnNo( this.gameObject, this );
		result = false;
		Next( next );
	}
	
	#endregion
	
	#region Protoco Callback
	public void OnFriendReceive(CommonProtocolEvent protocolEvent)
	{
		// The current type interprets the reply to the request it sent and picks the next step.
		S124_Friend_FuncType next = type.RecieveResponse( protocolEvent.protocolService, this );
		Next( next );
	}
	#endregion
	
	/// <summary>
	/// Applies a step returned by a handler. NONE does nothing, leaving the dialog open and
	/// waiting.
	/// </summary>
	void Next( S124_Friend_FuncType next )
	{
		if( next == S124_Friend_FuncType.RETURN ) {
			// With an open friend list, input is blocked and the dialog animation is played in
			// reverse; OnFinishedClose then unblocks input and runs the close callback.
			if( friendList != null && friendList.gameObject.active) {
				TDSceneManager.instance.BlockControl(true);
				TDActiveAnimation anim = TDActiveAnimation.Play( GetComponent<Animation>(), "S124_Dialog_Anim", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterReverse);
				anim.onFinished = OnFinishedClose;
			} else {
				TDSceneManager.instance.ChangeScene( sceneId );
			}
		} else if( next == S124_Friend_FuncType.EXIT ) {
			// EXIT always leaves for sceneId, even when a friend list is open.
			TDSceneManager.instance.ChangeScene( sceneId );
		} else if( next != S124_Friend_FuncType.NONE ) {
			// ブロック
			TDSceneManager.instance.BlockControl(true);
			// 次のアニメート
			nextDialog.onFinishedClose = onFinishedClose;
			// Handover: the next dialog learns which type came before it, which type it shows and
			// which player it concerns.
			nextDialog.prevType = type;
			nextDialog.type = next;
			// The close callback now belongs to nextDialog; clearing it here stops it from firing
			// twice.
			onFinishedClose = null;
			nextDialog.targetUser = targetUser;
			// This dialog animates out in reverse and is disabled afterwards, while nextDialog is
			// enabled through its own animation call; when this animation ends, OnFinishedNext
			// lifts the input block.
			TDActiveAnimation anim = TDActiveAnimation.Play( GetComponent<Animation>(), "S124_Dialog_Anim", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterReverse);
			TDActiveAnimation.Play( nextDialog.GetComponent<Animation>(), string.Empty, AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnFinishedNext;
		} 
	}
	#region 単語アウト判定
	/// <summary>
	/// Reached by name from the native word check that OnYes starts for COMMENT. Only the exact
	/// string "true" sends the comment update; CreteRequest then returns NONE, so the dialog waits
	/// for the server. Any other answer shows an alert and leaves the COMMENT dialog open for
	/// editing.
	/// </summary>
	public void OnReceiveWordCheck( string result )
	{
		CommonDebug.Log("OnReceiveWordCheck result: " + result);
		TDSceneManager.instance.BlockControl(false);
		if (result == "true") {
			var next = type.CreteRequest( this.gameObject, this );
			// 次に進む.	
			this.Next( next );
		} else {
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null , null, "不可含有無法使用的單字。", "自我簡介編輯", false);
		}
	}
	#endregion
	
	#region Animation Callback
	/// <summary>
	/// The handover animation has ended, so input is allowed again.
	/// </summary>
	void OnFinishedNext(TDActiveAnimation anim)
	{
		TDSceneManager.instance.BlockControl(false);
	}
	
	/// <summary>
	/// Input is unblocked before the callback, so the callback may block it again or open something
	/// else.
	/// </summary>
	void OnFinishedClose(TDActiveAnimation anim)
	{
		TDSceneManager.instance.BlockControl(false);
		if (onFinishedClose != null) {
			onFinishedClose();
		}
	}
	#endregion
}

#region タイプの対応表
/// <summary>
/// Gives each dialog type its title, message, input setup, button layout, button actions, request
/// and reply handling.
/// </summary>
public static class S124_Friend_FuncTypeExt
{
	/// <summary>
	/// Types not listed return an empty string, which OnEnable uses to hide the title bar.
	/// </summary>
	public static string title( this S124_Friend_FuncType type  )
	{
		switch (type) {
			case S124_Friend_FuncType.ASSIST:
				return "協助";
			case S124_Friend_FuncType.SEARCH:
				return "好友搜尋";
			case S124_Friend_FuncType.COMMENT:
				return "自我簡介";
			case S124_Friend_FuncType.REQUEST:
				return "好友申請";
			case S124_Friend_FuncType.RELEASE:
				return "好友解除";
			case S124_Friend_FuncType.RELEASE_REQUEST:
				return "好友申請解除";
		}
		return string.Empty;
	}
	
	/// <summary>
	/// SEARCH shows the user's own code, and REQUEST names the target. RESULT depends on prevType;
	/// after ASSIST it adds the next send time when GetNextAssistTimeString is non-empty. Unlisted
	/// types, or RESULT after an unlisted prevType, give an empty message.
	/// </summary>
	public static string message( this S124_Friend_FuncType type , S124_Friend_Dialog dialog )
	{
		switch (type) {
			case S124_Friend_FuncType.ASSIST:
				return string.Format("\n\n全部發送友情點數？");
			case S124_Friend_FuncType.SEARCH:
				return string.Format("你的ID為\n{0}\n請輸入ID", TDDataManager.instance.userData.userCode);
			case S124_Friend_FuncType.COMMENT:
				return "自我簡介\n30文字以内編輯";
			case S124_Friend_FuncType.REQUEST:
				return string.Format("{0}發送好友申請嗎？", dialog.targetUser.nickname);
			case S124_Friend_FuncType.REQUEST_CONFIRM:
				return "\n\n確認好友申請嗎？";
			case S124_Friend_FuncType.APPROVAL:
				return "\n\n同意此玩家的好友申請嗎？";
			case S124_Friend_FuncType.REJECT:
				return "\n\n拒絕此玩家的好友申請嗎？";
			case S124_Friend_FuncType.RELEASE:
				return "\n\n解除此玩家的好友關係嗎？";
			case S124_Friend_FuncType.RELEASE_REQUEST:
				return "\n\n刪除此玩家的好友申請嗎？";
			case S124_Friend_FuncType.RESULT:
			{
				var ret = string.Empty;
				switch( dialog.prevType )
				{
					case S124_Friend_FuncType.ASSIST:
					{
						var nextAssistTimeString = TDDataManager.instance.GetNextAssistTimeString();
						if (nextAssistTimeString != string.Empty) {
							ret = string.Format("\n全部發送友情點數\n\n下次可發送時間\n{0}\n", nextAssistTimeString);
						} else {
							ret = string.Format("\n\n全部發送友情點數");
						}
		
						break;
					}
					case S124_Friend_FuncType.COMMENT:
						ret = string.Format("\n\n自我簡介編輯");
						break;
					case S124_Friend_FuncType.REQUEST:
						ret = string.Format("{0}的好友申請",dialog.targetUser.nickname);
						break;
					case S124_Friend_FuncType.REQUEST_CONFIRM:
					case S124_Friend_FuncType.APPROVAL:
						ret = "已成為好友";
						break;
					case S124_Friend_FuncType.REJECT:
						ret = "已拒絕好友申請";
						break;
					case S124_Friend_FuncType.RELEASE:
						ret = "已解除好友解除";
						break;
					case S124_Friend_FuncType.RELEASE_REQUEST:
						ret = "已刪除好友申請";
						break;
				}
				return ret;
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// SEARCH sets up a one-line field with a 7-character limit, user-ID validation, an empty start
	/// and a background height of 44. COMMENT sets up two lines, 30 characters, comment validation,
	/// a height of 88 and the stored comment as its start text. Both need a TDUIInputValidator and
	/// a UISlicedSprite child on the input. Every other type turns validation off and hides the
	/// field.
	/// </summary>
	public static void SetInput( this S124_Friend_FuncType type , UIInput input )
	{
		switch (type) {
			case S124_Friend_FuncType.SEARCH:
			{
				var validator = input.gameObject.GetComponent<TDUIInputValidator>();
				validator.logic = TDUIInputValidator.Validation.UserID;
				var sprite = input.gameObject.GetComponentInChildren<UISlicedSprite>();	
				var spriteScale = sprite.transform.localScale;
				spriteScale.y = 44;
				sprite.transform.localScale = spriteScale;
				
				input.maxChars = 7;
				input.label.maxLineCount = 1;	
				input.label.text = string.Empty;
				input.gameObject.SetActiveRecursively(true);
				break;
			}
			case S124_Friend_FuncType.COMMENT:
			{
				var validator = input.gameObject.GetComponent<TDUIInputValidator>();
				validator.logic = TDUIInputValidator.Validation.Comment;		
				var sprite = input.gameObject.GetComponentInChildren<UISlicedSprite>();	
				var spriteScale = sprite.transform.localScale;
				spriteScale.y = 88;
				sprite.transform.localScale = spriteScale;			
				
				input.maxChars = 30;
				input.label.maxLineCount = 2;	
				input.label.text = TDDataManager.instance.userData.comment;
				input.gameObject.SetActiveRecursively(true);
				break;
			}
			default:
			{
				var validator = input.gameObject.GetComponent<TDUIInputValidator>();
				validator.logic = TDUIInputValidator.Validation.None;
				input.gameObject.SetActiveRecursively(false);
				break;
			}
		}
	}
	
	/// <summary>
	/// RESULT shows only the Enter button, and each listed type shows Yes and No with its own
	/// labels. Unlisted types fall to default and leave the buttons as a previous type set them.
	/// </summary>
	public static void SetupButton( this S124_Friend_FuncType type ,S124_Friend_Dialog dialog )
	{
		switch (type) {
			case S124_Friend_FuncType.SEARCH: 
				dialog.enterButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(true);
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "搜索";
				dialog.noLabel.text = "返回";
				break;
			case S124_Friend_FuncType.COMMENT:
				dialog.enterButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(true);
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "決定";
				dialog.noLabel.text = "返回";
				break;
			case S124_Friend_FuncType.REQUEST:
				dialog.enterButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(true);
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "申請";
				dialog.noLabel.text = "返回";
				break;
			case S124_Friend_FuncType.REQUEST_CONFIRM:
				dialog.enterButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(true);
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "成為好友";
				dialog.noLabel.text = "拒絕";
				break;
			case S124_Friend_FuncType.ASSIST:
			case S124_Friend_FuncType.APPROVAL:
			case S124_Friend_FuncType.REJECT:
			case S124_Friend_FuncType.RELEASE:
			case S124_Friend_FuncType.RELEASE_REQUEST:
				dialog.enterButton.gameObject.SetActiveRecursively(false);
				dialog.yesButton.gameObject.SetActiveRecursively(true);
				dialog.noButton.gameObject.SetActiveRecursively(true);
				dialog.yesLabel.text = "是";
				dialog.noLabel.text = "否";
				break;
			case S124_Friend_FuncType.RESULT:
				dialog.enterButton.gameObject.SetActiveRecursively(true);
				dialog.yesButton.gameObject.SetActiveRecursively(false);
				dialog.noButton.gameObject.SetActiveRecursively(false);
				dialog.enterLabel.text = "返回";
				break;
			default:
				break;	
				
		}
		
	}
	
	/// <summary>
	/// Enter is only shown for RESULT. After accepting, approving or rejecting a request, Enter
	/// leaves the scene (EXIT); every other case returns (RETURN).
	/// </summary>
	public static S124_Friend_FuncType OnEnter( this S124_Friend_FuncType type, GameObject gameObject, S124_Friend_Dialog dialog )
	{
		switch( type ) {
			case S124_Friend_FuncType.RESULT:
			{
				switch( dialog.prevType )
				{
					case S124_Friend_FuncType.REQUEST_CONFIRM:
					case S124_Friend_FuncType.APPROVAL:
					case S124_Friend_FuncType.REJECT:
						return S124_Friend_FuncType.EXIT;
					case S124_Friend_FuncType.RELEASE:
					case S124_Friend_FuncType.RELEASE_REQUEST:
						return S124_Friend_FuncType.RETURN;
				}
				break;
			}
		}
		return S124_Friend_FuncType.RETURN;
	}
	
	/// <summary>
	/// SEARCH checks its input first: an empty ID or the user's own code raises an alert and
	/// returns NONE, so the dialog stays open. COMMENT starts the asynchronous word check and also
	/// returns NONE. The other listed types send their request at once, and unlisted types return.
	/// </summary>
	public static S124_Friend_FuncType OnYes( this S124_Friend_FuncType type, GameObject gameObject, S124_Friend_Dialog dialog )
	{
		switch( type ) {
			case S124_Friend_FuncType.SEARCH:
			{
				// 無効な値のチェック
				if( string.IsNullOrEmpty( dialog.input.text ) ) {
					// 未入力
					TDSceneManager.instance.ShowAlertDialog( DialogStyle.AlertDialog, string.Empty, null, "未輸入ID", "錯誤", false );
					return  S124_Friend_FuncType.NONE;
				}
				if( dialog.input.text == TDDataManager.instance.userData.userCode ) {
					// 自分のID入力ですよ
					TDSceneManager.instance.ShowAlertDialog( DialogStyle.AlertDialog, string.Empty, null, "無法輸入自己的ID", "錯誤", false );
					return  S124_Friend_FuncType.NONE;
				}
				return type.CreteRequest( gameObject, dialog );
			}
			case S124_Friend_FuncType.COMMENT:
			{
				TDNativePlugin.WordCheck( dialog.input.text, dialog.gameObject.name );
				// 結果をコールバックで受け取る

				// この時点では進まない
				return S124_Friend_FuncType.NONE;  
			}
			case S124_Friend_FuncType.ASSIST:
			case S124_Friend_FuncType.REQUEST:
			case S124_Friend_FuncType.REQUEST_CONFIRM:
			case S124_Friend_FuncType.APPROVAL:
			case S124_Friend_FuncType.REJECT:
			case S124_Friend_FuncType.RELEASE:
			case S124_Friend_FuncType.RELEASE_REQUEST:
				return type.CreteRequest( gameObject, dialog );
  		}
		return S124_Friend_FuncType.RETURN;
	}
	
	/// <summary>
	/// No on REQUEST_CONFIRM opens the REJECT dialog to confirm the rejection rather than closing;
	/// every other No returns.
	/// </summary>
	public static S124_Friend_FuncType OnNo( this S124_Friend_FuncType type , GameObject gameObject, S124_Friend_Dialog dialog)
	{
		switch( type ) {
			case S124_Friend_FuncType.REQUEST_CONFIRM:
				return S124_Friend_FuncType.REJECT;
		}
		return S124_Friend_FuncType.RETURN;
	}
	
	#region Request 作成
	/// <summary>
	/// Builds the protocol for the type from the dialog's input or targetUser. REQUEST_CONFIRM and
	/// APPROVAL send answer 1, and REJECT sends answer 2. RELEASE and RELEASE_REQUEST both send
	/// FriendRelease for the target. When a protocol was built, OnFriendReceive on gameObject is
	/// registered for its id before the request goes out, and NONE keeps the dialog waiting. Types
	/// without a protocol return RETURN.
	/// </summary>
	public static S124_Friend_FuncType CreteRequest( this S124_Friend_FuncType type, GameObject gameObject, S124_Friend_Dialog dialog )
	{
		
		ProtocolService.ProtocolServiceBase service = null;
		switch( type ) {
			case S124_Friend_FuncType.ASSIST:
			{
				FriendAssist protocol = new FriendAssist();
				service = protocol;
				break;			
			}
			case S124_Friend_FuncType.SEARCH:
			{
				FriendSearch protocol = new FriendSearch();
				protocol.request.code = dialog.input.text;
				service = protocol;
				break;	
			}
			case S124_Friend_FuncType.COMMENT:
			{
				UpdateComment protocol = new UpdateComment();
				protocol.request.comment = dialog.input.text;
				service = protocol;
				break;	
			}
			case S124_Friend_FuncType.REQUEST:
			{
				FriendRequest protocol = new FriendRequest();
				protocol.request.userId = dialog.targetUser.userId;
				service = protocol;
				break;
			}
			case S124_Friend_FuncType.REQUEST_CONFIRM:
			case S124_Friend_FuncType.APPROVAL:
			{
				FriendRequestAnswer protocol = new FriendRequestAnswer();
				protocol.request.userId = dialog.targetUser.userId;
				protocol.request.answer = 1;
				service = protocol;
				break;	
			}
			case S124_Friend_FuncType.REJECT:
			{
				FriendRequestAnswer protocol = new FriendRequestAnswer();
				protocol.request.userId = dialog.targetUser.userId;
				protocol.request.answer = 2;
				service = protocol;
				break;	
			}
			case S124_Friend_FuncType.RELEASE:
			{
				FriendRelease protocol = new FriendRelease();
				protocol.request.userId = dialog.targetUser.userId;
				service = protocol;
				break;	
			}
			case S124_Friend_FuncType.RELEASE_REQUEST:
			{
				FriendRelease protocol = new FriendRelease();
				protocol.request.userId = dialog.targetUser.userId;
				service = protocol;
				break;	
			}
		}
		
		if( service != null) {
			TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnFriendReceive");
			TDProtocolManager.Request( service, IndicatorPosition.Center );
			return S124_Friend_FuncType.NONE;
		}
    
		return S124_Friend_FuncType.RETURN;
	}
	#endregion
	#region Response 解析
	/// <summary>
	/// The type here is the one that sent the request, so it picks the matching protocol class.
	/// Successful replies lead to RESULT, except that a SEARCH hit leads to REQUEST. A SEARCH with
	/// no match, or any unlisted type, falls through to RETURN.
	/// </summary>
	public static S124_Friend_FuncType RecieveResponse( this S124_Friend_FuncType type, ProtocolService.ProtocolServiceBase service, S124_Friend_Dialog dialog )
	{
		switch( type ) {
			case S124_Friend_FuncType.ASSIST:
			{
				FriendAssist protocol = service as FriendAssist;				
				// Stores the reply's end date under the assistDate preference, then updates the
				// friend list when one is linked.
				PlayerPrefs.SetString( TDPlayerPrefKey.assistDate, protocol.response.endDate);
				//友達リストが開いているかどうか
				if(dialog.friendList != null){
					dialog.friendList.updateAssistTime();
					dialog.friendList.updateAssistButton();
				}
				return S124_Friend_FuncType.RESULT;			
			}
			case S124_Friend_FuncType.SEARCH:
			{
				FriendSearch protocol = service as FriendSearch;
				// Only the first returned user is used; it becomes the target of the REQUEST
				// dialog that follows.
				if( protocol.response.otherUserInfo.Length > 0 ) {
					dialog.targetUser = new TDOtherPlayerInfo( protocol.response.otherUserInfo[0] );
					return S124_Friend_FuncType.REQUEST;
				}
				break;	
			}
			case S124_Friend_FuncType.COMMENT:
			{
				UpdateComment protocol = service as UpdateComment;
				// 更新
				TDDataManager.instance.userData.comment = protocol.response.comment;
				return S124_Friend_FuncType.RESULT;
			}	
			case S124_Friend_FuncType.REQUEST:
			case S124_Friend_FuncType.REJECT:
			{
				// 何もしない.
				return S124_Friend_FuncType.RESULT;
			}	
			case S124_Friend_FuncType.REQUEST_CONFIRM:
			case S124_Friend_FuncType.APPROVAL:
			{
				CommonDebug.Log( TDNativePlugin.isExternalIDSent());
				return S124_Friend_FuncType.RESULT;
			}
			case S124_Friend_FuncType.RELEASE:
			{
				CommonDebug.Log( TDNativePlugin.isExternalIDSent());
				// 友達数の更新
				FriendRelease protocol = service as FriendRelease;
				
				// The stored friend count takes the server's value and is clamped at zero, so -1
				// is stored as 0.
				TDDataManager.instance.userData.friends = protocol.response.friends;
				if (TDDataManager.instance.userData.friends < 0) {
					TDDataManager.instance.userData.friends = 0;
				}
				return S124_Friend_FuncType.RESULT;
			}
			case S124_Friend_FuncType.RELEASE_REQUEST:
			{
				// 何もしない.
				return S124_Friend_FuncType.RESULT;
			}
    	}
		return S124_Friend_FuncType.RETURN;
	}

	#endregion	
}
#endregion
