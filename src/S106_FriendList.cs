/*
 * When enabled, this hides the header and the navigation character, disables the return button and
 * requests the list of other players' friend requests. The response fills the table container,
 * sets the scene the dialogs return to and re-enables the return button. Selecting a row opens the
 * friend dialog in REQUEST_CONFIRM mode for that row's user.
 */
using UnityEngine;
using System.Collections.Generic;

public class S106_FriendList : MonoBehaviour {

	public S124_Friend_Dialog	dialog;

	public UIButton returnButton;
	public TDUITableContainer container;

	private void OnEnable() {

		if (TDSceneManager.instance != null) {
			TDSceneManager.instance.HideHeader();
		}

		if (NaviCharacter.main != null) {
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}

		// ボタンでタッチ不能に
		returnButton.isEnabled = false;
		
		ProtocolService.GetOtherFriendRequestList	service = new ProtocolService.GetOtherFriendRequestList();
		// The listener is registered before the request so the response reaches OnFriendReceive.
		TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnFriendReceive", 0, false);
		TDProtocolManager.Request(service, IndicatorPosition.Center);

	}

	// プロトコル連絡
	public void OnFriendReceive(CommonProtocolEvent protocolEvent) {
		ProtocolService.GetOtherFriendRequestList	service	= (protocolEvent.protocolService as ProtocolService.GetOtherFriendRequestList);

		// 来た分文を作る
		List<TDOtherPlayerInfo>	list	= new List<TDOtherPlayerInfo>();
		list.Clear();
		foreach(ProtocolStruct.OtherPlayerInfo g in service.response.otherUserInfo){
			TDOtherPlayerInfo item = new TDOtherPlayerInfo(g);
			list.Add(item);
		}
		container.SetContents(list.ToArray());

		// With zero or one request, both the dialog and its next dialog go to S102_MyPage; with
		// two or more, they go to S106_Friend.
		TDSceneId	sceneId	= service.response.otherUserInfo.Length <= 1 ? TDSceneId.S102_MyPage : TDSceneId.S106_Friend;
		dialog.sceneId	= sceneId;
		dialog.nextDialog.sceneId	= sceneId;

		// ボタンでタッチ不能に解除	
		returnButton.isEnabled = true;
	}

	// リターン
	private void OnReturn()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
	}

	private void OnFriendSelect(Object obj) {

		// Expects the row widget that S106_TableItemWidget.OnClick sends.
		S106_TableItemWidget item = obj as S106_TableItemWidget;
		dialog.type			= S124_Friend_FuncType.REQUEST_CONFIRM;
		dialog.targetUser	= item.userInfo;

		TDActiveAnimation.Play(
				dialog.GetComponent<Animation>(), 
				"S124_Dialog_Anim", 
				AnimationOrTween.Direction.Forward, 
				AnimationOrTween.EnableCondition.EnableThenPlay, 
				AnimationOrTween.DisableCondition.DisableAfterReverse);
	}
}
