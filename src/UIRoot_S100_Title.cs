/*
 * Runs the title scene from boot to the tap that leaves it. OnStartScene is one long coroutine: it
 * plays the logo intro, the first-run movie and the title music, loads player data and preloads,
 * sends login, optionally registers for push, and checks a stored launch link. It moves on by
 * polling flags that the protocol handlers, tap handlers and dialog-close callbacks (passed by
 * method name) set. OnTapScreen then chooses the account, tutorial or root scene. If map data is
 * not ready, that choice waits until OnReceiveGetMapData runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using JsonFx.Json;

public class UIRoot_S100_Title : MonoBehaviour
{
	#region member
	[SerializeField]
	private UISprite _sprite_TapScreen;

	[SerializeField]
	private UISprite _sprite_Logo_01;
	[SerializeField]
	private UISprite _sprite_Logo_02;
	[SerializeField]
	private UISprite _sprite_Logo_03;
	[SerializeField]
	private UISprite _keyVisualSprite;
	[SerializeField]
	private UISprite _bg;
	/// <summary>
	/// One clip is picked at random when the intro is not skipped before the voice point; the int
	/// overload of Random.Range excludes its upper bound, so any index from 0 to Length-1 can come
	/// up.
	/// </summary>
	[SerializeField]
	private AudioClip[] _logoVoice = null;
	[SerializeField]
	private AudioClip _logoBGM = null;
	[SerializeField]
	private AudioClip _titleBGM = null;

	/// <summary>
	/// Set true when login allows starting: either an unregistered user with no local id, or after
	/// the notice dialog closes. OnStartScene waits on it. OnTapScreen then needs it and clears it,
	/// so a second tap does nothing.
	/// </summary>
	private bool _isEnableStart = false;

	/// <summary>
	/// Set true by registNotify when remote notices are off, or by OnReceiveRegistration or
	/// OnReceiveUpdateNotifySetting once the ID is settled.
	/// </summary>
	private bool _isRegist = false;

	/**	ロゴを飛ばしたか */
	private bool _isSkippedLogo = false;

	/** URIのクエリをチェックしたか */
	private bool _isCheckedURIQuery = false;

	// デバッグ用
	[SerializeField]
	private GameObject _debugLabelPrefab;
	[SerializeField]
	private UILabel _debugLabel = null;
	/// <summary>
	/// Local position under this object, applied only when the label is built from the prefab.
	/// </summary>
	private Vector2 _debugLabelPos = new Vector2(-460f,320f);
	#endregion

	#region method
	/// <summary>
	/// PlayerPrefs keys that CheckURIQuery reads and then deletes, so each stored link is handled
	/// at most once.
	/// </summary>
	private static readonly string serial_scheme = "serial_scheme";
	private static readonly string serial_query = "serial_query";
	private void OnAwakeScene()
	{
		// Logos start invisible; their TweenAlpha components raise alpha later.
		_sprite_Logo_01.alpha = 0f;
		_sprite_Logo_02.alpha = 0f;
		_sprite_Logo_03.alpha = 0f;
	}

	private IEnumerator OnStartScene()
	{

		// 共通データ待ち
		while(TDDataManager.instance == null){
			yield return 0;
		}

		// The label is only built in debug builds, when a prefab is set and no label was assigned
		// in the inspector.
		if( UnityEngine.Debug.isDebugBuild
				&& _debugLabelPrefab != null
				&& _debugLabel == null
				){
			GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(_debugLabelPrefab, this.gameObject.transform);
			_debugLabel = go.GetComponent<UILabel>();
			if(_debugLabel != null){
				_debugLabel.gameObject.transform.localPosition = _debugLabelPos;
				_debugLabel.text = string.Empty;
			}
		}

		// プレイヤーデータロード前にオリジナル決済復帰データを保存するため。
		if(!PlayerPrefs.HasKey(TDPlayerPrefKey.enablePaymantRecover)){
			// Only whether the key exists matters; the stored string is never read here, so
			// clearSavedData runs only on launches where the key is missing.
			PlayerPrefs.SetString(TDPlayerPrefKey.enablePaymantRecover, "a");
			PlayerPrefs.Save();
			PurchasePlugin.instance.clearSavedData();
		}

		// BGM停止
		TDSoundManager.Instance.StopBGM(false, 2.0f);

		// ダイアログ待ちの背景非表示
		yield return TDSceneManager.instance.HideCustomBackground(true);

		// 一度動画を見たことがあるなら、ロゴをタップしてスキップできるようにする
		if(PlayerPrefs.HasKey(TDPlayerPrefKey.watchedMovie)){
			// Logo skipping is only possible once the movie has been watched on an earlier run.
			FingerGestures.OnFingerTap += OnTapLogo;
		}

		TDSceneManager.instance.BlockControl(false);

		yield return new WaitForSeconds(0.5f);
		TDSoundManager.Instance.PlaySE(_logoBGM);
		TweenAlpha tw_a = _sprite_Logo_01.GetComponent<TweenAlpha>();
		TweenAlpha tw_b = _sprite_Logo_02.GetComponent<TweenAlpha>();
		tw_a.Play(true);
		tw_b.Play(true);
		// Intro timeline: logos 1 and 2 fade in, the voice plays after 1.7 s, they fade out 1 s
		// later over 0.5 s, then logo 3 shows for 1.5 s and fades. Each wait checks _isSkippedLogo
		// every frame. A skip hides whatever has been shown and jumps to the background fade. For
		// example, a tap 2 s in lands in the voice wait, so logos 1 and 2 go to alpha 0 and logo 3
		// never appears.
		float regTime = Time.time;
		while(Time.time - regTime <= 1.7f && !_isSkippedLogo){
			yield return 0;
		}
		if(_isSkippedLogo){
			// スキップ
			tw_a.enabled = false;
			_sprite_Logo_01.alpha = 0;
			tw_b.enabled = false;
			_sprite_Logo_02.alpha = 0;
			yield return 0;
		}else{
			TDSoundManager.Instance.PlaySE(_logoVoice[UnityEngine.Random.Range(0, _logoVoice.Length)]);
			regTime = Time.time;
			while(Time.time - regTime <= 1f && !_isSkippedLogo){
				yield return 0;
			}
			if(_isSkippedLogo){
				// スキップ
				_sprite_Logo_01.alpha = 0;
				_sprite_Logo_02.alpha = 0;
				yield return 0;
			}else{
				FadeOutLogo(_sprite_Logo_01.gameObject, 0.5f);
				FadeOutLogo(_sprite_Logo_02.gameObject, 0.5f);
				regTime = Time.time;
				while(Time.time - regTime < 0.5f && !_isSkippedLogo){
					yield return 0;
				}
				if(_isSkippedLogo){
					// スキップ
					tw_a.enabled = false;
					_sprite_Logo_01.alpha = 0;
					tw_b.enabled = false;
					_sprite_Logo_02.alpha = 0;
					yield return 0;
				}else{
					TweenAlpha ta = _sprite_Logo_03.GetComponent<TweenAlpha>();
					ta.Play(true);
					regTime = Time.time;
					while(Time.time - regTime < 1.5f && !_isSkippedLogo){
						yield return 0;
					}
					if(_isSkippedLogo){
						// スキップ
						ta.enabled = false;
						_sprite_Logo_03.alpha = 0f;
						yield return 0;
					}else{
						FadeOutLogo(_sprite_Logo_03.gameObject, 0.5f);
					}
				}
			}
		}
		// Reached on every path, skipped or not.
		FadeOutLogo(_bg.gameObject, 0.5f);

		yield return new WaitForSeconds(1f);

		// 動画
		{
			// When this is true the movie is not played, so inside the if it is always false.
			// Skippability then comes only from a debug build or allowSkipMovie. Setting
			// watchedMovie afterwards means later launches skip the movie and allow logo taps.
			bool cancelEnabled = PlayerPrefs.HasKey(TDPlayerPrefKey.watchedMovie);
			if(!cancelEnabled){
				yield return TDSceneManager.instance.PlayMovie(
						"movie_001.mp4",
						(cancelEnabled || Debug.isDebugBuild || TDSystemSetting.instance.allowSkipMovie)
						);
				PlayerPrefs.SetInt(TDPlayerPrefKey.watchedMovie, 1);
				PlayerPrefs.Save();
			}
		}

		// タイトルBGM
		try {
			// Any exception from these three calls is logged, and in debug builds also shown. The
			// scene continues either way.
			TDSoundManager.Instance.SetBGM(TDSoundManager.BGM_Title, _titleBGM);
			TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_Title, true, 3.0f);
			TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_Title);
		} catch (Exception e) {
			UnityEngine.Debug.LogError(e.Message);
			if (Debug.isDebugBuild) {
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null,
					"[デバッグビルド時メッセージ]\n" +
					"予期せぬエラー\n" +
					e.Message
					, "錯誤", false);
			}
		}

		// キービジュアル
		_keyVisualSprite.GetComponent<TweenAlpha>().Play(true);

		// プレイヤーデータロード
		TDDataManager.instance.userData.LoadPlayerPrefs();
		// 事前ダウンロード準備
		yield return TDDataManager.instance.BeginPreload();

		// loginリクエストを作成
		ProtocolService.LoginService prt_loginService = new ProtocolService.LoginService();
		prt_loginService.isUseDefaultStatusErrorHandler = false;	// loginのfailce処理は特殊なのでプロトコルのデフォルト処理を使わない
		prt_loginService.request.maps = TDDataManager.instance.getAllMapTimestamps();

		// レスポンスリスナー
		TDProtocolManager.AddProtocolListener(ProtocolId.LoginService, this.gameObject, "OnReceiveLoginProtocol");
		// ログインリクエスト送信
		TDProtocolManager.Request(prt_loginService);

		// Only the status 1 branch and the notice-close path set this. Login error dialogs quit
		// the app on close.
		while(!_isEnableStart){
			yield return 0;
		}

		// ユーザ作成で初期化されているならば、google_cloudmessageの取得を始める
		if(TDDataManager.instance.userData.userId > 0){
			Debug.Log("Created User");
			registNotify();
			while(!_isRegist){
				yield return 0;
			}
		}

		// アプリのURI check
		CheckURIQuery();
		// The link check finishes at once when there is no query, and otherwise when the
		// serial response arrives. Any non-zero status also shows a dialog.
		while(!_isCheckedURIQuery){
			yield return 0;
		}

		// フェードインが終了したら、タップ許可
		_sprite_TapScreen.GetComponent<TweenAlpha>().onFinished = OnFadeInFinished_ButtonStart;
		_sprite_TapScreen.GetComponent<TweenAlpha>().Play(true);
		FingerGestures.OnFingerTap += OnTapScreen;
	}

	private void CheckURIQuery()
	{
		Debug.Log("CheckSerial");
		Dictionary<string, string> appSerialQuery = TDDataManager.instance.appSerialQuery;
		// The shared dictionary is emptied first, so an earlier launch's link never carries over.
		appSerialQuery.Clear();
		string queryDebug = string.Empty;
		// serial_query is only read when serial_scheme is also present.
		if(PlayerPrefs.HasKey(serial_scheme)){
			if(PlayerPrefs.HasKey(serial_query)){
				string query = PlayerPrefs.GetString(serial_query);
				UnityEngine.Debug.Log("serial_query:"+query);
				string[] splitByAnd = query.Split('&');
				foreach(string str in splitByAnd){
					// The split is at the first '=', so "k=a=b" stores k as "a=b".
					int idx = str.IndexOf('=');
					if(idx > -1){
						// A key that appears twice in the query keeps its later value; pairs
						// with no '=' are dropped.
						appSerialQuery[str.Substring(0, idx)] = str.Substring(idx+1);
						queryDebug += str+" ";
					}
				}
				PlayerPrefs.DeleteKey(serial_query);
			}
			PlayerPrefs.DeleteKey(serial_scheme);
		}

		// A non-empty query hands completion to RequestRegistSerial. With no pairs, the check ends
		// here.
		if(appSerialQuery.Count > 0){
			RequestRegistSerial(appSerialQuery);	
			if(Debug.isDebugBuild && _debugLabel != null){
				_debugLabel.text += "[URL]"+queryDebug;
			}
		}else{
			UnityEngine.Debug.Log("URLScheme以外の起動");
			if(Debug.isDebugBuild && _debugLabel != null){
				_debugLabel.text += "[URL]Query Not Found";
			}
			_isCheckedURIQuery = true;
		}
	}

	private void RequestRegistSerial(Dictionary<string, string> query)
	{
		// Both camp_key and serial_key are needed to send a request. Otherwise the check ends here
		// with no request.
		bool enableSub = false;
		string campKey = string.Empty;
		string serialKey = string.Empty;
		if(query.ContainsKey("camp_key")){
			campKey = query["camp_key"];
			if(query.ContainsKey("serial_key")){
				serialKey = query["serial_key"];
				if(_debugLabel != null){
					_debugLabel.text = "RegistAppserial:camp_key["+campKey+"] serial_key:["+serialKey+"]";
				}
				ProtocolService.RegistAppserial prt_registerAppSerial = new ProtocolService.RegistAppserial();
				prt_registerAppSerial.isUseDefaultStatusErrorHandler = false;
				prt_registerAppSerial.request.campKey = campKey;
				prt_registerAppSerial.request.serialStatus = 4;
				prt_registerAppSerial.request.appSerial = serialKey;
				TDProtocolManager.AddProtocolListener(ProtocolId.RegistAppserial, this.gameObject, "OnReceiveRegistAppserial");
				TDProtocolManager.Request(prt_registerAppSerial);
				enableSub = true;
			}else{
				enableSub = false;
			}
		}else{
			enableSub = false;
		}
		if(!enableSub){
			_isCheckedURIQuery = true;
		}
	}

	/// <summary>
	/// Removes its own listener on the first response, then passes both resultCode and status to
	/// the dialog when status is not 0.
	/// </summary>
	private void OnReceiveRegistAppserial(CommonProtocolEvent prt_event)
	{
		if(_debugLabel != null){
			_debugLabel.text = "OnReceiveRegistAppserial";
		}
		Debug.Log("OnReceiveRegistAppserial");
		TDProtocolManager.RemoveProtocolListener(ProtocolId.RegistAppserial, this.gameObject, "OnReceiveRegistAppserial");
		ProtocolService.RegistAppserial prt_service = prt_event.protocolService as ProtocolService.RegistAppserial;
		int resultCode = (int)prt_service.resultCode;
		// Every status ends the wait. For other statuses the comment below lists 1 as already
		// used, 2 as not existing and 3 as another error.
		switch(prt_service.response.status){
			case 0:			//-- success
				_isCheckedURIQuery = true;
				break;
			default:
				/**
				 *（0：正常）
				 * 1：既に使用済みです。
				 * 2：存在しないシリアルです。
				 * 3：何かエラー
				 */
				TDSceneManager.instance.ShowProtocolStatusDialog(resultCode, prt_service.response.status);
				_isCheckedURIQuery = true;
				break;
		}
	}


	private void OnTapLogo(int fidx, Vector2 pos)
	{
		// Only sets the flag; the intro coroutine reads it on its next frame.
		_isSkippedLogo = true;
	}

	private IEnumerator OnRemoveScene()
	{
		// Scene changes stay locked for 0.8 s, longer than the 0.5 s fades, so both finish before
		// the lock is released.
		TDSceneManager.instance.LockSceneChange();
		FadeOutLogo(_keyVisualSprite.gameObject, 0.5f);
		FadeOutLogo(_sprite_TapScreen.gameObject, 0.5f);
		yield return new WaitForSeconds(0.8f);
		TDSceneManager.instance.UnlockSceneChange(false);
	}

	/**
	 * GameStart
	 */
	private void OnTapScreen(int fingerIndex, Vector2 fingerPos)
	{
		// The handler is detached and the flag cleared first, so repeated taps cannot start two
		// transitions.
		if(_isEnableStart){
			FingerGestures.OnFingerTap -= OnTapScreen;
			_isEnableStart = false;
			TDSceneId nextScene = TDSceneId.S100_Title_Account;
			// User id 0 goes to the account scene. Otherwise tutorialStep decides: for example, id
			// 5 with a step below Finished goes to the tutorial root. OnReceiveGetMapData repeats
			// this choice, so keep both in step.
			if(TDDataManager.instance.userData.userId != 0){
				//-- Korobokkle または 全画面チュートリアルを抜けていない
				if(TDDataManager.instance.userData.tutorialStep >= TDTutorialStep.Finished){
					nextScene = TDSceneId.S101_Root;
				}else{
					nextScene = TDSceneId.S4010_Tutorial_Root;
				}
			}

			// When data is neither initialized nor loading, map data is fetched first, and its
			// handler changes the scene instead.
			if (!TDDataManager.instance.isInitialized && !TDDataManager.instance.isLoading) {
				StartCoroutine(CoLoadingMap(nextScene));
				return;
			}

			TDSceneManager.instance.ChangeScene(TDSceneId.S002_AssetLoad,
					new UIRoot_S002_AssetLoad.BootParam(nextScene)
					);
		}
	}

	private IEnumerator CoLoadingMap(TDSceneId sceneId) {
		// マップデータの取得
		ProtocolService.GetMapDataService prt_getMapData = new ProtocolService.GetMapDataService();
		prt_getMapData.request.maps = TDDataManager.instance.getAllMapTimestamps();
		TDProtocolManager.AddProtocolListener(ProtocolId.GetMapData, this.gameObject, "OnReceiveGetMapData");
		// The coroutine waits on whatever Request returns; the scene change happens in
		// OnReceiveGetMapData.
		yield return TDProtocolManager.Request(prt_getMapData);
	}

	/** 端末IDを取得 */
	private void registNotify()
	{
		// A missing IsReceiveRemote counts as "true", and any stored value other than exactly
		// "true" turns remote notices off.
		TDDataManager.instance.userData.isRemote = PlayerPrefs.GetString("IsReceiveRemote", "true").Equals("true");
		if (TDDataManager.instance.userData.isRemote) {
			// The object's name is passed to the native side; the reply comes back through
			// OnReceiveRegistration as one string.
			TDNativePlugin.GetRegistrationId(this.gameObject.name);
		} else {
			_isRegist = true;
			TDDataManager.instance.userData.registrationId = string.Empty;
		}
	}

	/** 端末IDを受け取ったときのハンドラ */
	private void OnReceiveRegistration(string message)
	{
		CommonDebug.Log("OnReceiveRegistration message: " + message);
		// Expects "key:value". For example "id:ab:cd" stores "ab", because only the first two
		// parts are used. "already" reuses the saved RegistrationId. A message with no colon or an
		// unknown key leaves the ID unchanged.
		string[] messageParams = message.Split(':');
		if (messageParams.Length > 1) {
			string key = messageParams[0];
			string val = messageParams[1];
			if (key.CompareTo("id") == 0) {
				TDDataManager.instance.userData.registrationId = val;
			} else if (key.CompareTo("already") == 0) {
				TDDataManager.instance.userData.registrationId = PlayerPrefs.GetString("RegistrationId");
			}
		}

		if (Debug.isDebugBuild && _debugLabel != null) {
			_debugLabel.text += "[regID]"+TDDataManager.instance.userData.registrationId;
		}

		// Compared with the last ID the server confirmed. If they differ, UpdateNotifySetting
		// sends the new one and its handler sets _isRegist.
		string beforeRegistId = PlayerPrefs.GetString("RegistrationId");
		if (beforeRegistId.CompareTo(TDDataManager.instance.userData.registrationId) == 0) {
			// 登録済みと同じIDだったらIDの再登録は行わない
			TDSceneManager.instance.BlockControl(false);
			_isRegist = true;
		} else {
			// IDの更新
			UpdateNotifySetting();
		}
	}

	/** ID更新リクエスト発行 */
	private void UpdateNotifySetting()
	{
		ProtocolService.UpdateNotifySetting prt_service = new ProtocolService.UpdateNotifySetting();
		prt_service.request.registId = TDDataManager.instance.userData.registrationId;
		TDProtocolManager.AddProtocolListener(ProtocolId.UpdateNotifySetting, this.gameObject, "OnReceiveUpdateNotifySetting");
		TDProtocolManager.Request(prt_service);
	}

	/** ID更新成功レスポンスを受け取ったときのハンドラ */
	private void OnReceiveUpdateNotifySetting(CommonProtocolEvent prt_event)
	{
		Debug.Log("OnReceiveUpdateNotifySetting");
		TDProtocolManager.RemoveProtocolListener(ProtocolId.UpdateNotifySetting, this.gameObject, "OnReceiveUpdateNotifySetting");
		ProtocolService.UpdateNotifySetting prt_UpdateNotifySetting = prt_event.protocolService as ProtocolService.UpdateNotifySetting;
		// Saved only after the server replies, so the next launch compares against a confirmed ID.
		PlayerPrefs.SetString("RegistrationId", TDDataManager.instance.userData.registrationId);
		TDSceneManager.instance.BlockControl(false);
		_isRegist = true;
	}

	/** GetMapDataレスポンスを受け取ったときのハンドラ */
	private void OnReceiveGetMapData(CommonProtocolEvent prt_event)
	{
		Debug.Log("OnReceiveGetMapData");

		TDProtocolManager.RemoveProtocolListener(ProtocolId.GetMapData, this.gameObject, "OnReceiveGetMapData");
		ProtocolService.GetMapDataService prt_service = prt_event.protocolService as ProtocolService.GetMapDataService;
		
		int resultCode = (int)prt_service.resultCode;
		
		TDSceneId nextScene = TDSceneId.S100_Title_Account;
		if(TDDataManager.instance.userData.userId != 0){
			//-- Korobokkle または 全画面チュートリアルを抜けていない
			if(TDDataManager.instance.userData.tutorialStep >= TDTutorialStep.Finished){
				nextScene = TDSceneId.S101_Root;
			}else{
				nextScene = TDSceneId.S4010_Tutorial_Root;
			}
		}


		// マップファイルデータを更新
		TDDataManager.instance.UpdateMapFiles(prt_service.response.maps);

		TDSceneManager.instance.ChangeScene(TDSceneId.S002_AssetLoad,
				new UIRoot_S002_AssetLoad.BootParam(nextScene)
				);

	}

	private void OnTitleLogoFadeOut()
	{
		// Starts the fade-in tweens of the key visual and the tap prompt together.
		_keyVisualSprite.GetComponent<TweenAlpha>().Play(true);
		_sprite_TapScreen.GetComponent<TweenAlpha>().Play(true);
	}

	private void FadeOutLogo(GameObject target, float duration)
	{
		// Overwrites the tween to run from 1 to 0 over the given duration with no delay, resets
		// and plays it. Objects without a TweenAlpha are left alone.
		TweenAlpha ta = target.GetComponent<TweenAlpha>();
		if(ta != null){
			ta.delay = 0f;
			ta.duration = duration;
			ta.from = 1f;
			ta.to = 0f;
			ta.Reset();
			ta.Play(true);
		}
	}

	/** login通信レスポンスを受け取ったときのハンドラ */
	private void OnReceiveLoginProtocol(CommonProtocolEvent prt_event)
	{
		Debug.Log("OnReceiveLoginProtocol");
		//-- プロトコルリスナー除去
		TDProtocolManager.RemoveProtocolListener(ProtocolId.LoginService, this.gameObject, "OnReceiveLoginProtocol");
		
		ProtocolService.LoginService prt_service = prt_event.protocolService as ProtocolService.LoginService;

		int resultCode = (int)prt_service.resultCode;
		// Status 0 stores the login data and starts payment recovery, which ends at the notice
		// dialog. Status 2 switches to the pending domain and logs in again 0.5 s later through
		// CoSendReconnect.
		switch(prt_service.response.status){
			case 0:						//-- success
				Debug.Log("正常ログイン");
				TDDataManager.instance.SetLoginResponse(prt_service);
				TDPurchaseManager.instance.RecoveryPrevPayment(OnRecoveryPrevPayment);
				break;
			case 1:					//-- not login
				Debug.Log("ユーザー未登録");
				// The server knows no user, but a local id exists, so the app shows an error and
				// quits on close. With no local id, starting is allowed.
				if(TDDataManager.instance.userData.userId != 0){
					//-- IDの通信失敗、通信ログインでこける。
					TDSceneManager.instance.ShowAlertDialog(
							DialogStyle.AlertDialog,
							"OnCloseLoginError",
							this.gameObject,
							"登入失敗。\n結束遊戲。",
							"錯誤", false);
				}else{
					_isEnableStart = true; //開始可能なので true
				}
				break;
			case 2:						//-- Pending
				Debug.LogWarning("[[[[[申請モード 接続先を申請用環境に切り替えます]]]]]");
				//-- Pending中だったらMasterDataとかの設定は変えない。
				TDDataManager.instance.isPending = true;
				TDSystemSetting.instance.switchConnect(Domein.Pending);
				StartCoroutine(CoSendReconnect());
				break;
			case 113:
				Debug.LogWarning("使用機種・端末エラー");
				// The status is zero-padded to four digits, so 113 looks up
				// "Alert_Protocol_Status_0113", falling back to the 0000 entry when that key is
				// missing.
				string title = "Alert_Protocol_Status_"+prt_service.response.status.ToString("0000");
				if(!Localization.instance.Contains(title)){
					title = "Alert_Protocol_Status_"+0.ToString("0000");
				}
				string message = Localization.instance.Get(title);
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "OnCloseLoginError", this.gameObject, message, "錯誤", false);
				break;
			default:
				TDSceneManager.instance.ShowProtocolStatusDialog(
						resultCode,
						prt_service.response.status);
				break;
		}
	}

	private void OnCloseLoginError()
	{
		Application.Quit();
	}

	private IEnumerator CoSendReconnect() {
		yield return new WaitForSeconds(0.5f);
		ProtocolService.LoginService reloginService = new ProtocolService.LoginService();
		reloginService.isUseDefaultStatusErrorHandler = false;	// loginのfailce処理は特殊なのでプロトコルのデフォルト処理を使わない
		reloginService.request.maps = TDDataManager.instance.getAllMapTimestamps();
		// レスポンスリスナー
		TDProtocolManager.AddProtocolListener(ProtocolId.LoginService, this.gameObject, "OnReceiveLoginProtocol");
		// ログインリクエスト送信
		TDProtocolManager.Request(reloginService);
	}


	private void OnRecoveryPrevPayment(bool result)
	{
		// On true, the notice comes only after this dialog closes, through OnCloseRecovery. On
		// false it is shown at once.
		if(result){
			TDSceneManager.instance.ShowAlertDialog(
					DialogStyle.AlertDialog,
					"OnCloseRecovery",
					this.gameObject,
					"已處理未完成的付費行動。\n\n[FF0000]※此操作不會發生追加的付費行為。[FFFFFF]\n※若是發生儲值失敗卻被扣款的此種狀況、\n[3399FF]請提供Google Play[FFFFFF]購買明細至、\n「選單⇒幫助⇒Q&A」的Q&A內，尋求服務。" ,
					"確認",
					false);
		}else{
			_isEnableStart = ShowNotice();
		}
	}

	private IEnumerator OnCloseRecovery()
	{
		// Shows the notice at the end of the frame after the recovery dialog closes.
		yield return new WaitForEndOfFrame();

		_isEnableStart = ShowNotice();
	}

	/** お知らせダイアログを表示 */
	private bool ShowNotice()
	{
		// Always returns false, so the start flag stays off until OnCloseNotice sets it after one
		// frame.
		TDSceneManager.instance.ShowMGNotice("OnCloseNotice", this.gameObject, false);
		return false;
	}

	private IEnumerator OnCloseNotice()
	{
		yield return 0;
		_isEnableStart = true;
	}

	private void OnFadeInFinished_ButtonStart(UITweener tween)
	{
		// Clears itself so this callback runs once.
		tween.onFinished = null;
	}

	#endregion
}
