/*
 * Tutorial guest-select screen that offers one generated guest player. OnStartScene finds the
 * owning S4020 scene, locks the back button and builds the guest. On the first battle step a
 * navigator message plays before the guest can be tapped; otherwise the arrow points to it at
 * once. Tapping the guest opens a detail dialog when one is assigned, and its OK result forwards
 * the guest to the owner with SelectGuest and removes this scene. OnRemoveScene waits for each
 * panel's texture to finish loading, then unloads it and resets the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRoot_S4023_Tutorial_QuestSelect_Guest : MonoBehaviour
{
	[SerializeField] private List<S103_GuestPanel> _guestList;
	[SerializeField] private UIButton				_buttonBack;					///	戻るボタン
	[SerializeField] private NaviArrow				_naviArrow;

	UIRoot_S4020_Tutorial_QuestSelect				_owner;

	[SerializeField] private UIPanel				_guestDetailPanel;
	private S103_GuestCardDetail					_guestDetail;
	[SerializeField] private UIButton				_buttonDetailOk;
	[SerializeField] private UIButton				_buttonDetailBack;

	private IEnumerator OnStartScene()
	{
		// This is an if, not a loop: it waits one frame at most, then goes on.
		if(!TDApplication.isInitialized) {
			yield return 0;
		}

		// ダイアログコメントを飛ばし
		_buttonDetailBack.isEnabled = false;

		// 自分のscene
		UIRoot_S4020_Tutorial_QuestSelect owner = TDSceneManager.instance.GetSceneComponent<UIRoot_S4020_Tutorial_QuestSelect>(TDSceneId.S4020_Tutorial_QuestSelect);

		if (owner != null)
		{
			_owner			= owner;
		}
		else
		{
			TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage未發現", "錯誤");
			TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
			yield break;
		}

		TDTutorialStep tutorialStep = TDDataManager.instance.userData.tutorialStep;

		// The back button is locked on every tutorial step here.
		_buttonBack.collider.enabled = false;
		_buttonBack.UpdateColor(false, true);

		// ゲストを作る
		CreateTutorialGuestList();
	}

	public IEnumerator OnRemoveScene()
	{
		TDSceneManager.instance.LockSceneChange();
		
		// Scene changes stay locked until every panel is cleared, which can span many frames while
		// textures load.
		foreach (S103_GuestPanel guestPanel in _guestList) {
			//  テクスチャのロード中は待つ
			while (guestPanel.info != null && guestPanel.setTextureLayer == false) {
				yield return 0;
			}
			
			if( guestPanel.card.isLoadComplete ) {
				yield return guestPanel.card.UnloadTexture();
			}
			
			guestPanel.Reset();
			
			guestPanel.gameObject.SetActiveRecursively(false);
		}
		
		TDSceneManager.instance.UnlockSceneChange();
	}

	// ゲストリストを作る
	private void CreateTutorialGuestList()
	{
		// All panels are hidden first; only the first one is filled and shown.
		foreach (S103_GuestPanel guest in _guestList) {
			guest.gameObject.SetActiveRecursively(false);
		}

		ProtocolStruct.OtherPlayerInfo otherPlayerInfo = new ProtocolStruct.OtherPlayerInfo();
		// The guest gets the player's own id plus one and the name of the affiliation leader, with
		// a fixed level-1 leader card.
		otherPlayerInfo.userId			= TDDataManager.instance.userData.userId + 1;
		otherPlayerInfo.gradeId			= 1;
		otherPlayerInfo.battlePt		= 0;
		otherPlayerInfo.nickname		= TDWording.GetAffiliationLeader((TDAffiliationCode)TDDataManager.instance.userData.affiliation);
		otherPlayerInfo.level			= 1;

		ProtocolStruct.CardInfo cardInfo = new ProtocolStruct.CardInfo();
		cardInfo.cardId 				= 82;
		cardInfo.hp						= 5000;
		cardInfo.role					= 1;
		cardInfo.level					= 1;
		cardInfo.atk					= 500;
		cardInfo.seqId					= 1;
		otherPlayerInfo.leaderCard 		= cardInfo;

		// _guestList needs at least one entry.
		S103_GuestPanel guestPanel = _guestList[0];
		guestPanel.info = otherPlayerInfo;
		guestPanel.root = GetComponent<UIRoot>();
		guestPanel.gameObject.SetActiveRecursively(true);

		if(TDDataManager.instance.userData.tutorialStep == TDTutorialStep.T02_QuestBattle_01){
			StartCoroutine(CoDescription());
		}else{
			_naviArrow.ResetParamaters();
			_naviArrow.chaseTarget	= _guestList[0].transform;
			_naviArrow.rotZ			= 180;
			_naviArrow.mode			= NaviArrow.Mode.To;
			_naviArrow.far			= 80;
			_naviArrow.ShowArrow();
		}
	}

	IEnumerator CoDescription(){
		// The guest can't be tapped until the message has ended and the arrow is shown.
		_guestList[0].collider.enabled = false;
		yield return new WaitForSeconds(0.5f);
		yield return _owner.naviMessage.Move(NaviCharacter.Position.Bottom, NaviCharacter.Position.BottomOut);

		yield return _owner.naviMessage.TalkMessageNoVoice(11923);
		_naviArrow.ResetParamaters();
		_naviArrow.chaseTarget	= _guestList[0].transform;
		_naviArrow.rotZ			= 180;
		_naviArrow.mode			= NaviArrow.Mode.To;
		_naviArrow.far			= 80;
		_naviArrow.ShowArrow();
		_guestList[0].collider.enabled = true;
	}

	private void OnTapDetailButton( Dialog result )
	{
		_guestDetailPanel.gameObject.SetActiveRecursively(false);

		// Only OK forwards the guest and closes this scene. Any other result clears the pending
		// guest and leaves the list open.
		if( result == Dialog.OK ) {
			_owner.SendMessage("SelectGuest", _guestDetail.guestData);
			TDSceneManager.instance.RemoveScene(TDSceneId.S4023_Tutorial_QuestSelect_Guest);
		}
		else {
			_guestDetail.guestData = null;
		}
	}

	///------------------------------------------------------------------------------------------------
	/// ボタンコールバック
	///------------------------------------------------------------------------------------------------
	public void OnTapItem( object obj )
	{
		// ダイアログウィンドウの表示があればする
		if (_guestDetailPanel != null) {
			// On T05 the navigator is left where it is; on other steps it moves out while the
			// dialog is open.
			if(TDDataManager.instance.userData.tutorialStep != TDTutorialStep.T05_QuestBattle_04){
				_owner.naviMessage.Move(NaviCharacter.Position.BottomOut, NaviCharacter.Position.None);
			}
			_naviArrow.chaseTarget	= _buttonDetailOk.transform;
			_naviArrow.rotZ			= -90;

			// ゲストの詳細表示
			_guestDetailPanel.gameObject.SetActiveRecursively(true);

			// The detail component is looked up and hooked to OnTapDetailButton only once, then
			// cached.
			if (_guestDetail == null) {
				_guestDetail = _guestDetailPanel.GetComponentInChildren<S103_GuestCardDetail>();
				if (_guestDetail) {
					_guestDetail.onTapButton = (S103_GuestCardDetail.OnTapButton)this.OnTapDetailButton;
				}
			}
		}

		// With a detail component, the guest waits in guestData for the dialog result; without
		// one, the tap selects the guest at once. obj must be an OtherPlayerInfo, or the cast
		// throws.
		if (_guestDetail != null) {
			_guestDetail.guestData = (ProtocolStruct.OtherPlayerInfo)obj;
		}
		else {
			_owner.SendMessage("SelectGuest", obj);
			TDSceneManager.instance.RemoveScene(TDSceneId.S4023_Tutorial_QuestSelect_Guest);
		}
	}

	///------------------------------------------------------------------------------------------------
	/// ボタンコールバック
	///------------------------------------------------------------------------------------------------
	public void OnTapBack()
	{
		// The owner is told before this scene is removed.
		_owner.SendMessage("BackSelectArea");
		TDSceneManager.instance.RemoveScene(TDSceneId.S4023_Tutorial_QuestSelect_Guest);
	}
}
