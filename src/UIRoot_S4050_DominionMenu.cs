/*
 * Runs the tutorial version of the dominion menu screen. OnStartScene locks the footer buttons,
 * shows the team icon for the player's affiliation, starts the music and background, then sends a
 * DominionTopInfo request with two handlers listening for the reply. OnReceiveProtocol unlocks the
 * footer. OnReceiveDominionTopInfo either returns to My Page on error or fills in the rank label.
 * It then starts one of two guided coroutines, picked by the tutorial step. Each coroutine drives
 * the shared navigation message and arrow from the tutorial root scene and leaves exactly one of
 * the two buttons enabled, which leads to the next tutorial scene.
 */
using UnityEngine;
using System.Collections;

public class UIRoot_S4050_DominionMenu : MonoBehaviour {
	/// <summary>
	/// 階級
	/// </summary>
	[SerializeField]
	UILabel _ranklabel;
	/// <summary>
	/// チームアイコン
	/// </summary>
	[SerializeField]
	System.Collections.Generic.List<UISlicedSprite> _team_icon;
	[SerializeField]
	System.Collections.Generic.List<UISlicedSprite> _week_team_icon;
	
	/// <summary>
	/// 国のBP
	/// </summary>
	[SerializeField]
	System.Collections.Generic.List<BitmapNumbers> _countryBP;
	/// <summary>
	/// 獲得BP
	/// </summary>
	[SerializeField]
	BitmapNumbers _getBP;
	/// <summary>
	/// 累計BP
	/// </summary>
	[SerializeField]
	BitmapNumbers _totalBP;
	/// <summary>
	/// 次の階級まであと
	/// </summary>
	[SerializeField]
	UILabel _nextRankBP;
	/// <summary>
	/// あなたの今日の位置
	/// </summary>
	[SerializeField]
	BitmapNumbers _myRanking;
	/// <summary>
	/// 今日獲得したBP
	/// </summary>
	[SerializeField]
	BitmapNumbers _todayBP;
	/// <summary>
	/// 今週獲得したBP
	/// </summary>
	[SerializeField]
	BitmapNumbers _weeklyBP;
	
	/// <summary>
	/// モニタリング
	/// </summary>
	[SerializeField]
	MonitoringBattleTime _monitoring;
	
	/// <summary>
	/// 累計BPの近い報酬アイコン
	/// </summary>
	[SerializeField]
	RewardIcons _nextTotalReward;
	/// <summary>
	/// 累計BPの近い報酬名
	/// </summary>
	[SerializeField]
	UILabel _nextTotalRewardName;
	/// <summary>
	/// 累計BPの近い報酬までの距離
	/// </summary>
	[SerializeField]
	UILabel _nextTotalRewardRemain;
	/// <summary>
	/// マイページでBPが近い報酬アイコン
	/// </summary>
	[SerializeField]
	RewardIcons _nextWeeklyReward;
	/// <summary>
	/// マイページでBPが近い報酬名
	/// </summary>
	[SerializeField]
	UILabel _nextWeeklyRewardName;
	/// <summary>
	/// マイページでBPが近い報酬までの距離
	/// </summary>
	[SerializeField]
	UILabel _nextWeeklyRewardRemain;
	/// <summary>
	/// クレアリング購入ダイアログ
	/// </summary>
	[SerializeField]
	private S105_PurchaseDialog _purchaseDialog;
	/// <summary>
	/// クレアリング購入ダイアログ（サブ）
	/// </summary>
	[SerializeField]
	private S105_PurchaseDialog _purchaseDialogSub;
	[SerializeField]
	private GameObject _dialogMask;
	
	// Menu UI
	[SerializeField]
	GameObject _menuRoot;
	// Weekly UI
	[SerializeField]
	GameObject _weeklyRoot;
	
	// ボタン
	[SerializeField]
	UIButton _btnBattle;
	[SerializeField]
	UIButton _btnBack;
	
	[SerializeField]
	private NaviCharacter _weeklyNaviCharacter;
	
	private int myAffiliation;
	
	/// <summary>
	/// 画面表示処理終了待機用コルーチン
	/// </summary>
	IEnumerator OnStartScene () {
		// Footer buttons stay disabled until OnReceiveProtocol runs after the server reply, so the
		// player cannot leave the screen mid-request.
		TDSceneManager.instance.rootFooter.SetEnableFooterButton(false);
		if (_purchaseDialog != null) {
			_purchaseDialog.gameObject.SetActiveRecursively(false);
		}
		if (_purchaseDialogSub != null) {
			_purchaseDialogSub.gameObject.SetActiveRecursively(false);
		}
		// The two dialogs are null-checked, but _dialogMask is not, so it must be assigned in the
		// inspector.
		_dialogMask.SetActiveRecursively(false);
		
		// 所属しているチームによって配置を変える
		myAffiliation = TDDataManager.instance.userData.affiliation;
		// Shows exactly one of four team icons, indexed 0 to 3 in case order; _team_icon needs at
		// least four entries, and an affiliation outside these four cases leaves every icon as it
		// was in the scene.
		switch((TDAffiliationCode)myAffiliation){
		case TDAffiliationCode.Randim:
			_team_icon[0].gameObject.SetActiveRecursively(true);
			_team_icon[1].gameObject.SetActiveRecursively(false);
			_team_icon[2].gameObject.SetActiveRecursively(false);
			_team_icon[3].gameObject.SetActiveRecursively(false);
			break;
		case TDAffiliationCode.Ferarudo:
			_team_icon[0].gameObject.SetActiveRecursively(false);
			_team_icon[1].gameObject.SetActiveRecursively(true);
			_team_icon[2].gameObject.SetActiveRecursively(false);
			_team_icon[3].gameObject.SetActiveRecursively(false);
			break;
		case TDAffiliationCode.Gritennia:
			_team_icon[0].gameObject.SetActiveRecursively(false);
			_team_icon[1].gameObject.SetActiveRecursively(false);
			_team_icon[2].gameObject.SetActiveRecursively(true);
			_team_icon[3].gameObject.SetActiveRecursively(false);
			break;
		case TDAffiliationCode.Murakumo:
			_team_icon[0].gameObject.SetActiveRecursively(false);
			_team_icon[1].gameObject.SetActiveRecursively(false);
			_team_icon[2].gameObject.SetActiveRecursively(false);
			_team_icon[3].gameObject.SetActiveRecursively(true);
			break;
		}
		
		// 音楽開始
		try {
			// A failure to start the BGM is caught and logged, so the rest of the scene setup
			// still runs.
			TDSoundManager.Instance.PlayBGM (TDSoundManager.BGM_Main, true, 3f);
		} catch (System.Exception exception) {
			Debug.LogError (exception.Message);
			
			// The alert dialog is shown only in debug builds; release builds just log the message.
			if (Debug.isDebugBuild) {
				TDSceneManager.instance.ShowAlertDialog(
					DialogStyle.AlertDialog,
					null,
					null,
					"[デバッグビルド時メッセージ]\n予期せぬエラー\n" + exception.Message,
					"錯誤",
					false
				);
			}
		}
		
		// The header and footer are shown only after the custom background has finished appearing.
		yield return TDSceneManager.instance.ShowCustomBackground(2);
		TDSceneManager.instance.ShowHeader();
		TDSceneManager.instance.ShowFooter();
		
		if (NaviCharacter.main != null) {
			NaviCharacter.main.HideCharacter (NaviCharacter.Position.None, true);
		}
		
		// The monitoring widget stays hidden until a successful DominionTopInfo reply turns it
		// back on.
		if (_monitoring != null) {
			_monitoring.gameObject.SetActiveRecursively(false);
		}
		
		// 階級を設定
		_ranklabel.text = string.Empty;
		
		// プロトコル発行
		var protocolDominionTopInfo = new ProtocolService.DominionTopInfo();
		// Two listeners are registered: OnReceiveDominionTopInfo fills the screen, and
		// OnReceiveProtocol re-enables the footer.
		TDProtocolManager.AddProtocolListener(ProtocolId.DominionTopInfo, this.gameObject, "OnReceiveDominionTopInfo");
		TDProtocolManager.AddProtocolListener(protocolDominionTopInfo.protocolId, this.gameObject, "OnReceiveProtocol");
		// The coroutine does not finish until the request has completed.
		yield return TDProtocolManager.Request(protocolDominionTopInfo);
	}

	/// <summary>
	/// Protocols the dominion change info (ソロ支配可能化情報取得).
	/// </summary>
	/// <param name='prt_event'>
	/// Prt_event.
	/// </param>
	void OnReceiveProtocol(CommonProtocolEvent prt_event){
		Debug.Log ("OnReceiveProtocol");
		// Removes only this handler's own registration, leaving any other listener of this object
		// in place.
		TDProtocolManager.RemoveProtocolListener (prt_event.protocolService.protocolId, this.gameObject, "OnReceiveProtocol"); 
		var protocol = prt_event.protocolService as ProtocolService.DominionTopInfo;
		
		//ボタンをタップ可能にする
		TDSceneManager.instance.rootFooter.SetEnableFooterButton(true);
	}

	/// <summary>
	/// Protocols the dominion change info (ソロ支配可能化情報取得).
	/// </summary>
	/// <param name='prt_event'>
	/// Prt_event.
	/// </param>
	void OnReceiveDominionTopInfo(CommonProtocolEvent prt_event){
		Debug.Log ("OnReceiveUpdateNotifySetting");
		// This overload is passed only the game object, with no protocol id or method name, unlike
		// the call in OnReceiveProtocol.
		TDProtocolManager.RemoveProtocolListener (this.gameObject);
		var protocol = prt_event.protocolService as ProtocolService.DominionTopInfo;
		// On an error the scene change is requested and nothing below runs.
		if (protocol.errorMessage != null)
		{
			// On error, the rank label stays empty and no tutorial coroutine starts.
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
			return;
		}

		if (_monitoring != null) {
			_monitoring.gameObject.SetActiveRecursively(true);
		}		
		
		// 階級を設定
		_ranklabel.text = TDWording.GetGrade(TDDataManager.instance.userData.gradeId);		
		
		// Only the two dominion tutorial steps start a guided sequence; any other step leaves the
		// screen idle.
		switch (TDDataManager.instance.userData.tutorialStep) {
		case TDTutorialStep.T08_DominionBattle:
			StartCoroutine(CoDescription01());
			break;
		case TDTutorialStep.T09_DominionBattleResult:
			StartCoroutine(CoDescription02());
			break;
		}
	}
	/// <summary>
	/// Co the description01.
	/// </summary>
	/// <returns>
	/// The the description01.
	/// </returns>
	IEnumerator CoDescription01 ()
	{
		//ボタン消灯
		_btnBattle.isEnabled = false;
		// Both buttons are locked during the explanation; only the battle button is re-enabled at
		// the end, so the one way forward is into the battle.
		_btnBack.isEnabled = false;
		
		// The tutorial root scene must be loaded; its message window and arrow are shared with
		// other tutorial screens and are hidden again in OnRemoveScene.
		UIRoot_S4010_Tutorial_Root root = (TDSceneManager.instance.GetSceneComponent<UIRoot_S4010_Tutorial_Root>(TDSceneId.S4010_Tutorial_Root));
		
		NaviMessage naviMessage = root.naviMessage;
		NaviArrow naviArrow = root.naviArrow;
		
		//メッセージウィンドウを下部からせり出し
		naviMessage.ClearMessae();
		yield return naviMessage.Move(NaviCharacter.Position.Bottom, NaviCharacter.Position.BottomOut);
		
		yield return naviMessage.TalkMessage(11301);
		
		// Ferarudo gets message 11302; the other three affiliations all get 11303.
		switch ((TDAffiliationCode)TDDataManager.instance.userData.affiliation) {
		case TDAffiliationCode.Ferarudo:
			yield return naviMessage.TalkMessage(11302);
			break;
		case TDAffiliationCode.Randim:
			yield return naviMessage.TalkMessage(11303);
			break;
		case TDAffiliationCode.Gritennia:
			yield return naviMessage.TalkMessage(11303);
			break;
		case TDAffiliationCode.Murakumo:
			yield return naviMessage.TalkMessage(11303);
			break;
		}
		
		yield return naviMessage.TalkMessage(11304);
		yield return naviMessage.TalkMessage(11305);
		
		//矢印制御（BP集計表示領域）
		naviArrow.ResetParamaters();
		// Points the arrow at the gained-BP display, rotated 180 degrees, 30 units away, and
		// shifted 10 units left.
		naviArrow.chaseTarget = _getBP.gameObject.transform;
		naviArrow.rotZ = 180;
		naviArrow.far = 30f;
		naviArrow.offset = new Vector3(-10, 0, 0);
		naviArrow.ShowArrow();
		
		
		yield return naviMessage.TalkMessage(11306);
		yield return naviMessage.TalkMessage(11307);
		yield return naviMessage.TalkMessage(11308);
		yield return naviMessage.TalkMessage(11309);
		
		//メッセージ折り畳み
		naviArrow.HideArrow();
		
		yield return naviMessage.Hide();
		
		
		//矢印制御（戦いを始めるボタン）
		naviArrow.offset = Vector3.zero;
		naviArrow.ShowArrow();
		naviArrow.chaseTarget = _btnBattle.transform;
		naviArrow.far = 50;
		
		_btnBattle.isEnabled = true;
	}
	
	/// <summary>
	/// Shows the weekly summary view during the fade, returns to the menu, ends the tutorial, and
	/// points the player at the back button.
	/// </summary>
	IEnumerator CoDescription02()
	{
		//ボタン消灯
		_btnBattle.isEnabled = false;
		_btnBack.isEnabled = false;
		
		UIRoot_S4010_Tutorial_Root root = (TDSceneManager.instance.GetSceneComponent<UIRoot_S4010_Tutorial_Root>(TDSceneId.S4010_Tutorial_Root));
		
		NaviMessage naviMessage = root.naviMessage;
		NaviArrow naviArrow = root.naviArrow;
		
		UISprite filter = root.filter;
		
		// Takes the first footer and header found under the tutorial root, so at least one of each
		// must exist there.
		TDRootFooter footer = root.GetComponentsInChildren<TDRootFooter>()[0];
		TutorialRootHeader header = root.GetComponentsInChildren<TutorialRootHeader>()[0];
		
		//メッセージウィンドウ表示
		naviMessage.ClearMessae();
		yield return naviMessage.Move(NaviCharacter.Position.Center, NaviCharacter.Position.Top);
		
		yield return naviMessage.TalkMessage(11406);
		yield return naviMessage.TalkMessage(11407);
		
		//一週間集計表に画面遷移
		TweenAlpha tween = null;
		// Fades the filter to opaque over 0.25 seconds and polls until the tween disables itself,
		// so the view swap happens out of sight.
		tween = TweenAlpha.Begin(filter.gameObject, 0.25f, 1f);
		footer.Hide();
		header.Hide();
		while(tween.enabled) yield return 0;
		// Recursive activation also turns on every child of the weekly root, so any team icons
		// under it are re-selected by the switch below.
		_menuRoot.SetActiveRecursively(false);
		_weeklyRoot.SetActiveRecursively(true);
		
		// 所属しているチームによって配置を変える
		myAffiliation = TDDataManager.instance.userData.affiliation;
		switch((TDAffiliationCode)myAffiliation){
		case TDAffiliationCode.Randim:
			_week_team_icon[0].gameObject.SetActiveRecursively(true);
			_week_team_icon[1].gameObject.SetActiveRecursively(false);
			_week_team_icon[2].gameObject.SetActiveRecursively(false);
			_week_team_icon[3].gameObject.SetActiveRecursively(false);
			break;
		case TDAffiliationCode.Ferarudo:
			_week_team_icon[0].gameObject.SetActiveRecursively(false);
			_week_team_icon[1].gameObject.SetActiveRecursively(true);
			_week_team_icon[2].gameObject.SetActiveRecursively(false);
			_week_team_icon[3].gameObject.SetActiveRecursively(false);
			break;
		case TDAffiliationCode.Gritennia:
			_week_team_icon[0].gameObject.SetActiveRecursively(false);
			_week_team_icon[1].gameObject.SetActiveRecursively(false);
			_week_team_icon[2].gameObject.SetActiveRecursively(true);
			_week_team_icon[3].gameObject.SetActiveRecursively(false);
			break;
		case TDAffiliationCode.Murakumo:
			_week_team_icon[0].gameObject.SetActiveRecursively(false);
			_week_team_icon[1].gameObject.SetActiveRecursively(false);
			_week_team_icon[2].gameObject.SetActiveRecursively(false);
			_week_team_icon[3].gameObject.SetActiveRecursively(true);
			break;
		}
		
		// Gets the affiliation's info and sets the weekly navi character's number from it, then
		// waits until the character stops moving before fading back in.
		AffiliationInfo info = AffiliationInfo.GetAffiliationInfo((TDAffiliationCode)TDDataManager.instance.userData.affiliation, true);
		if(_weeklyNaviCharacter!=null){
			_weeklyNaviCharacter.characterNo = info.no;
			_weeklyNaviCharacter.ShowCharacter(NaviCharacter.Position.Right);
			while(_weeklyNaviCharacter.isMoving) yield return 0;
		}
		
		//暗転解除
		tween = TweenAlpha.Begin(filter.gameObject, 0.25f, 0f);
		while(tween.enabled) yield return 0;
		
		yield return naviMessage.TalkMessage(11408);
		
		//一週間集計表からマイページに画面遷移
		tween = TweenAlpha.Begin(filter.gameObject, 0.25f, 1f);
		// The footer and header are shown again while the screen is still dark, before the menu
		// returns.
		footer.Show();
		header.Show();
		while(tween.enabled) yield return 0;
		// Recursive activation turns on everything under _menuRoot, so the single team icon has to
		// be chosen again below.
		_menuRoot.SetActiveRecursively(true);
		
		// 所属しているチームによって配置を変える
		myAffiliation = TDDataManager.instance.userData.affiliation;
		switch((TDAffiliationCode)myAffiliation){
		case TDAffiliationCode.Randim:
			_team_icon[0].gameObject.SetActiveRecursively(true);
			_team_icon[1].gameObject.SetActiveRecursively(false);
			_team_icon[2].gameObject.SetActiveRecursively(false);
			_team_icon[3].gameObject.SetActiveRecursively(false);
			break;
		case TDAffiliationCode.Ferarudo:
			_team_icon[0].gameObject.SetActiveRecursively(false);
			_team_icon[1].gameObject.SetActiveRecursively(true);
			_team_icon[2].gameObject.SetActiveRecursively(false);
			_team_icon[3].gameObject.SetActiveRecursively(false);
			break;
		case TDAffiliationCode.Gritennia:
			_team_icon[0].gameObject.SetActiveRecursively(false);
			_team_icon[1].gameObject.SetActiveRecursively(false);
			_team_icon[2].gameObject.SetActiveRecursively(true);
			_team_icon[3].gameObject.SetActiveRecursively(false);
			break;
		case TDAffiliationCode.Murakumo:
			_team_icon[0].gameObject.SetActiveRecursively(false);
			_team_icon[1].gameObject.SetActiveRecursively(false);
			_team_icon[2].gameObject.SetActiveRecursively(false);
			_team_icon[3].gameObject.SetActiveRecursively(true);
			break;
		}
		// The weekly view is hidden only after the menu is restored, and both happen before the
		// filter fades back out.
		_weeklyRoot.SetActiveRecursively(false);
		tween = TweenAlpha.Begin(filter.gameObject, 0.25f, 0f);
		while(tween.enabled) yield return 0;
		
		// The tutorial step is set to None only after the last message has been shown.
		yield return naviMessage.TalkMessage(11409);
		
		//チュートリアル終了
		yield return TDTutorialUtility.StepTutorial(this,TDTutorialStep.None);
		
		//ボタン
		CommonDebug.Log("ボタンオン");
		
		//矢印制御（TOPに戻るボタン）
		naviArrow.offset = Vector3.zero;
		// rotZ goes back to 0 here, because the last arrow setup in this coroutine left it
		// unchanged.
		naviArrow.ShowArrow();
		naviArrow.chaseTarget = _btnBack.transform;
		naviArrow.rotZ = 0;
		naviArrow.far = 50;
		
		// Only the back button is enabled; the battle button stays locked for the rest of this
		// screen.
		_btnBack.isEnabled = true;
		
	}
	
	/// <summary>
	/// 画面破棄処理
	/// </summary>
	void OnRemoveScene () {
		// Hides the shared message window and arrow so they do not carry over into the next scene;
		// this requires the tutorial root scene to still be loaded.
		UIRoot_S4010_Tutorial_Root root = (TDSceneManager.instance.GetSceneComponent<UIRoot_S4010_Tutorial_Root>(TDSceneId.S4010_Tutorial_Root));
		
		NaviMessage naviMessage = root.naviMessage;
		NaviArrow naviArrow = root.naviArrow;
		
		naviMessage.Hide();
		naviArrow.HideArrow(false);
	}
	
	/// <summary>
	/// デイリーボタン押下
	/// </summary>
	void OnClickButton_01_Daily () {
	}
	
	/// <summary>
	/// ウイークリーボタン押下
	/// </summary>
	void OnClickButton_02_Weekly () {
	}
	
	/// <summary>
	/// ランキングボタン押下
	/// </summary>
	void OnClickButton_03_Ranking () {
	}
	
	/// <summary>
	/// 戦ボタン押下
	/// </summary>
	void OnClickButton_04_Battle () {
		// Battle leads to the tutorial enemy-select scene, not the regular one.
		TDSceneManager.instance.ChangeScene(TDSceneId.S4051_Tutorial_DominionSelectEnemy);
	}

	/// <summary>
	/// 戻るボタン押下
	/// </summary>
	void OnClickButton_06_Back () {
		// Back leads to the tutorial My Page scene.
		TDSceneManager.instance.ChangeScene(TDSceneId.S4011_Tutorial_Mypage);
	}
}
