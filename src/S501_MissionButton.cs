/*
 * Fetches mission information from the server and counts item choices. GetMissionInfos registers
 * OnReceiveGetMissionInfo by name, sends the request, and yields every frame until that callback
 * clears isWaiting. The callback removes the same registration and copies the sheet name, sheet
 * number, completion name and panel data into the shared mission data. Each tap handler adds one
 * to MissionClearFlag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S501_MissionButton : MonoBehaviour {
	
	/// <summary>シーンのレイアウト</summary>
	[SerializeField]
	public TDSceneId            _sceneId;
	
	/// <summary> ボタンを押した時に消すスプライト</summary>
	[SerializeField]
	private GameObject          _GetSprite;
	
	[SerializeField]
	private UIButton            _uiButton;
	
	/// <summary>達成したミッションフラグ </summary>
	[SerializeField]
	public int					MissionClearFlag;

	/// <summary>ミッションダイアログ</summary>
	[SerializeField]
	private GameObject          Dialog;
	
	/// <summary> ミッションクリアダイアログをたてるオブジェクト</summary>
	[SerializeField]
	private GameObject          _ClearDialog;
	
	/// <summary> ミッションクリアダイアログを出す時に表示するパネル</summary>
	[SerializeField]
	private GameObject          _CenterPanel;
	
	///<summary> ミッションレスポンス待ちフラグ </summary>
	bool isWaiting = false;
	
	///<summary> ダイアログのグリッド </summary>
	[SerializeField]
	private UIGrid              _uiGrid;
	

	/// <summary>
	/// ミッション情報を取得
	/// </summary>
	/// <returns></returns>
	private IEnumerator GetMissionInfos()
	{
		// Set before the request goes out, so the wait loop below ends only once the callback has
		// run.
		isWaiting = true;
		var service = new ProtocolService.GetMissionInfo();
		// The listener is registered by method name, so the string must match the handler that
		// later removes it.
		TDProtocolManager.AddProtocolListener( service.protocolId, gameObject, "OnReceiveGetMissionInfo" );
		service.isUseDefaultStatusErrorHandler = false;
		TDProtocolManager.Request(service, IndicatorPosition.Center );
		while(isWaiting)
		{
			yield return 0;
		}
	}
	
	private void OnReceiveGetMissionInfo(CommonProtocolEvent prt_event )
	{
		var ins = TDDataManager.instance;
		var md = ins.missionData;
		
		TDProtocolManager.RemoveProtocolListener(
			ProtocolId.GetMissionInfo, gameObject, "OnReceiveGetMissionInfo" );
		var service = prt_event.protocolService as ProtocolService.GetMissionInfo;
		Debug.Log("OnReceiveMissionInfo");
		
		// Formatting with "{0}" turns a null name into an empty string.
		md.seetName = string.Format( "{0}", service.response.seetName);
		md.seetNum = service.response.seetNum;
		md.completeName = service.response.completeName;
		
		md.SetMissionPanelData(service.response.missionPanel);

		// Cleared last, so GetMissionInfos resumes only after all the data has been stored.
		isWaiting = false;
	}


	/// <summary>	オーブボタン反応時の処理 </summary>
	public void OnTapOrb()
	{
		Debug.Log("オーブが選択されました");	
		// All three tap handlers add one here and differ only in their log text.
		MissionClearFlag++;
	}
	
	/// <summary> ソルボタン反応時の処理 </summary>
	public void OnTapSol()
	{
		Debug.Log("ソルが選択されました");	
		MissionClearFlag++;
	}
	
	/// <summary> その他ボタン反応時の処理 </summary>
	public void OnTapOther()
	{

		Debug.Log("その他の物が選択されました");
		MissionClearFlag++;
	}

}
