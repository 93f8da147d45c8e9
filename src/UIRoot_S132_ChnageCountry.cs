/*
 * Shows the four affiliations for the player to pick one and changes the player's affiliation
 * through the server. On start it loads the affiliation characters with the panel disabled, then
 * shows the current one. Picking a different affiliation opens a confirm dialog, and YES freezes
 * swiping and sends ChangeAffiliation. Its handler either plays a voice and reloads assets through
 * the asset-load scene before going to the menu, or restores the controls and shows the status
 * error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRoot_S132_ChnageCountry : MonoBehaviour 
{
	[SerializeField] private SelectAffiliationPanel _selectAffilliation;
	
	private IEnumerator OnStartScene()
	{
		// ヘッダー＆フッター非表示
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		
		if( NaviCharacter.main!= null){
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}
		
		// panel一時disable
		UIPanel panel = this.GetComponent<UIPanel>();
		// The panel stays disabled until LoadCharacters finishes, so nothing of it is drawn while
		// loading.
		panel.enabled = false;
		
		// 国家情報
		TDAffiliationCode myCode = (TDAffiliationCode)TDDataManager.instance.userData.affiliation;
		
		List<AffiliationInfo> affiliationInfos = new List<AffiliationInfo>();
		// The flag passed is false only for the player's current affiliation.
		affiliationInfos.Add(AffiliationInfo.GetAffiliationInfo(TDAffiliationCode.Ferarudo,   TDAffiliationCode.Ferarudo != myCode));
		affiliationInfos.Add(AffiliationInfo.GetAffiliationInfo(TDAffiliationCode.Randim,     TDAffiliationCode.Randim != myCode));
		affiliationInfos.Add(AffiliationInfo.GetAffiliationInfo(TDAffiliationCode.Gritennia,  TDAffiliationCode.Gritennia != myCode));
		affiliationInfos.Add(AffiliationInfo.GetAffiliationInfo(TDAffiliationCode.Murakumo,   TDAffiliationCode.Murakumo != myCode));
		
		// 選択ボタン通知先指定
		UIButtonMessage mes = _selectAffilliation.btnSelect.GetComponent<UIButtonMessage>();
		// Points the select button's message at this object so the tap is delivered here.
		mes.target = this.gameObject;

		// 国家使ったロード
		yield return StartCoroutine( _selectAffilliation.LoadCharacters(affiliationInfos) );
		
		// panel有効化
		panel.enabled = true;
		_selectAffilliation.gameObject.SetActiveRecursively(true);

		// とりあえず自分の国家は表示しておく
		switch (myCode) {
		case TDAffiliationCode.Ferarudo:	_selectAffilliation.ShowAffliation( TDAffiliationCode.Ferarudo );	break;
		case TDAffiliationCode.Randim:		_selectAffilliation.ShowAffliation( TDAffiliationCode.Randim );		break;
		case TDAffiliationCode.Gritennia:	_selectAffilliation.ShowAffliation( TDAffiliationCode.Gritennia );	break;
		case TDAffiliationCode.Murakumo:	_selectAffilliation.ShowAffliation( TDAffiliationCode.Murakumo );	break;
		}
	}
	
	private void OnRemoveScene()
	{
	}
	
	private void OnTapSelectAffilliation()
	{

		// Choosing the current affiliation does nothing.
		if ( TDDataManager.instance.userData.affiliation == (int)_selectAffilliation.affiliation)  {
			return;
		}

		// The button stays off while the dialog is up; the NO branch of
		// OnClosedConfirmChangeDialog turns it back on.
		_selectAffilliation.buttonEnabled = false;

		string text = string.Format("\n{0}到{1}國家變更。\n確認嗎？\n\n※國家變更後，您的階級以及BP點數\n都會轉換為變更國家方",
		                            TDWording.GetAffiliation((TDAffiliationCode)TDDataManager.instance.userData.affiliation),
		                            TDWording.GetAffiliation(_selectAffilliation.affiliation));

		// The message prefix, and for a first change also a suffix, depends on
		// isAffiliationChanged; the reload note is appended in both cases.
		if ( TDDataManager.instance.userData.isAffiliationChanged ) {
			text = "消費寶珠１個" + text;
		}
		else {
			text = "[FF0000]只有一次[FFFFFF]可免費進行[FF0000]國家變更[FFFFFF]的優惠。"
				+ text
				+ "\n[ff0000]※之後若要變更都必須消耗寶珠1個[ffffff]";
		}

		text = text + "\n※國家變更後、\n將會重新下載變更後的資料";

		TDSceneManager.instance.ShowAlertDialog(
			DialogStyle.ConfirmDialog,
			"OnClosedConfirmChangeDialog", this.gameObject,
		    text,
		    "國家變更",
		    true);
	}

	private void OnClosedConfirmChangeDialog(Dialog dialog)
	{
		if ( dialog ==  Dialog.YES ) {
			// isStopSwipe also makes OnTapBack ignore back while the request runs.
			_selectAffilliation.isStopSwipe = true;
			_selectAffilliation.buttonEnabled = false;

			// 国家変更プロトコル要求
			
			ProtocolService.ChangeAffiliation service = new ProtocolService.ChangeAffiliation();
			service.request.affiliation = (int)_selectAffilliation.affiliation;
			// The default status error handler is off so a failed status reaches
			// OnReceiveChangeAffiliation, which restores the controls itself.
			service.isUseDefaultStatusErrorHandler = false;
			
			TDProtocolManager.AddProtocolListener(ProtocolId.ChangeAffiliation, this.gameObject, "OnReceiveChangeAffiliation" );
			TDProtocolManager.Request(service, IndicatorPosition.Center);
		}
		else {
			_selectAffilliation.buttonEnabled = true;
		}
	}

	private IEnumerator OnReceiveChangeAffiliation(CommonProtocolEvent prt_ev ) {

		ProtocolService.ChangeAffiliation service = prt_ev.protocolService as ProtocolService.ChangeAffiliation;
		int status = service.response.status;
		
		// 通信に成功した場合
		if ( status == 0) {
			
			// 受信情報
			TDDataManager.instance.userData.SetUserInfo(service.response.userInfo);
			_selectAffilliation.ShowAffliation( (TDAffiliationCode)service.response.userInfo.affiliation );
			// Waits for the switch to the new affiliation to finish animating before the voice
			// starts.
			while (_selectAffilliation.isAnimation) {
				yield return 0;
			}
			
			// 変更に成功したらボイス
			NaviCharacter navi = _selectAffilliation.info.navi;
			navi.characterPattern = 1;
			
			yield return new WaitForSeconds(0.5f);
			navi.PlayVoice(10102);
			while (navi.isTalking) {
				yield return 0;
			}
			yield return new WaitForSeconds(0.2f);
			
			// スコア目安や共通立ち絵を切り替えるためにここで国家変更
			if( NaviCharacter.main != null ){
				AffiliationInfo info = AffiliationInfo.GetAffiliationInfo( (TDAffiliationCode)service.response.userInfo.affiliation );
				NaviCharacter.main.characterNo = info.no;
			}
			
			// Assets are reloaded for the new affiliation, with S120_Menu as the scene to go to
			// afterwards.
			yield return TDSceneManager.instance.ChangeScene( TDSceneId.S002_AssetLoad, 
			                                                new UIRoot_S002_AssetLoad.BootParam(  TDSceneId.S120_Menu )
			                                                );
		}
		// 通信に失敗した場合
		else {
			// Cleared before the status dialog opens, so OnTapBack, called when the dialog closes,
			// passes its check and returns to the menu.
			_selectAffilliation.isStopSwipe = false;
			_selectAffilliation.buttonEnabled = true;
			TDSceneManager.instance.ShowProtocolStatusDialog((int)service.resultCode, service.response.status, "OnTapBack", this.gameObject);
		}
	}

	/// <summary>
	/// isStopSwipe is set once a change has been confirmed, so back is ignored while the change
	/// is in progress; a failed request clears it again.
	/// </summary>
	private void OnTapBack()
	{
		if ( !_selectAffilliation.isStopSwipe ) {
			TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
		}
	}
}
