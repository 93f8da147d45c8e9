/*
 * Runs the account-creation scene. On start it loads the affiliation panel's characters, requests
 * random nicknames and registers a login callback, then shows either the _ralbenor card or the
 * agreement card. After a nickname is accepted, an intro scenario plays behind a fading filter.
 * Then affiliation member counts preselect the least populated affiliation, and a confirmed choice
 * sends a registration request. The external-login path turns an access token into a chain request
 * and then a login request. Both paths end in CoRegistNotifySetting, which waits on _isRegist
 * before changing scenes. Many handlers are named as strings in listener and coroutine calls, so
 * renaming them breaks that wiring.
 */
using FenvaVel;
using ProtocolService;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRoot_S100_Title_Account : MonoBehaviour
{
    [SerializeField] private Animation _setName;
	[SerializeField] private SelectAffiliationPanel _selectAffliation;
    [SerializeField] private UIPanel _detailPanel;
    [SerializeField] private TDScenarioPlayer _scenarioPlayer;
    [SerializeField] private TextAsset _scenarioDefinition;
    [SerializeField] private TextAsset _scenarioScript;
    [SerializeField] private Animation _ralbenor;
    [SerializeField] private Animation _agreement;
    [SerializeField] private Animation _purchaseAgreement;

    [SerializeField] private UISprite _filter;
    [SerializeField] private UIInput _input;

    /// <summary>
    /// Random-name pool: _currentRandomName is the name shown, and _tempRandomNameList holds the
    /// rest of the server's names; OnClickRandomName swaps between them so no name is lost.
    /// </summary>
    private string[] _randomNameList = null;
    private string _currentRandomName = string.Empty;
    private List<string> _tempRandomNameList = null;

    /// <summary>
    /// Polled by CoRegistNotifySetting; set true either in registNotify when remote notifications
    /// are off or in OnReceiveUpdateNotifySetting, and never reset here.
    /// </summary>
    private bool        _isRegist               = false;

	/// <summary>
	/// LoadCharacters is started but not awaited, so the indicator reaches 1 and hides after 0.5 s
	/// whether or not the characters have finished loading.
	/// </summary>
	private IEnumerator OnStartScene(TDSceneEvent ev)
	{
        _input.text = string.Empty;
		
		//character loadのため
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true, false);

        // SelectAffiliationPanelに表示する勢力の情報を指定する
        var affiliations = new List<AffiliationInfo>();
        affiliations.Add(AffiliationInfo.GetAffiliationInfo(TDAffiliationCode.Ferarudo, true));
        affiliations.Add(AffiliationInfo.GetAffiliationInfo(TDAffiliationCode.Randim, true));
        affiliations.Add(AffiliationInfo.GetAffiliationInfo(TDAffiliationCode.Gritennia, true));
        affiliations.Add(AffiliationInfo.GetAffiliationInfo(TDAffiliationCode.Murakumo, true));
        // Points the select button's message at this object so its message is delivered to
        // handlers here.
        var mes = _selectAffliation.btnSelect.GetComponent<UIButtonMessage>();
        mes.target = gameObject;
        StartCoroutine(_selectAffliation.LoadCharacters(affiliations));

		TDSceneManager.instance.indicator.progress = 1f;
		yield return new WaitForSeconds(0.5f);
        TDSceneManager.instance.indicator.HideIndicator();

        var service = new ProtocolService.GetRandomUserName();
        //messageReceiverはプロトコルが帰ってきた場合の処理名
        TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnGetRandomUserName", 0, false);
        TDProtocolManager.Request(service, IndicatorPosition.Center);

        // Successful external logins reach OnLoginFinish through this callback.
        ObraRo.Ins.RegisterCallBack(ObraRo_PROTOCOL.LOGIN, new CMMessageDelegate(OnLoginFinish));
	}

    //ランダムユーザー名（ニックネーム）を取得
    private void OnGetRandomUserName(CommonProtocolEvent protocolEvent)
    {
        ProtocolService.GetRandomUserName prt_service = protocolEvent.protocolService as ProtocolService.GetRandomUserName;
        // On a failed status or a null or empty name array, the input stays empty and
        // _tempRandomNameList stays null, which makes OnClickRandomName do nothing; the card below
        // still plays either way.
        if (prt_service.response.status == (int)CommonTransportResponse.ResponseStatus.SUCCEED)
        {
            if (prt_service.response.name != null)
            {
                _randomNameList = prt_service.response.name;
                if (_randomNameList.Length > 0)
                {
                    _currentRandomName = _randomNameList[0];
                    _tempRandomNameList = new List<string>();
                    for (int i = 1; i < _randomNameList.Length; i++)
                    {
                        _tempRandomNameList.Add(_randomNameList[i]);
                    }
                    _input.text = _currentRandomName;
                }
            }
        }

        // Outside the Pending connect mode the _ralbenor card is shown; otherwise the agreement
        // card is shown directly.
        if (TDSystemSetting.instance.connect.Equals(Domein.Pending) == false) 
        {
            TDGameObjectUtility.PlayAnimation(_ralbenor, "S104_Card_Slide", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
        }
        else
        {
            TDGameObjectUtility.PlayAnimation(_agreement, "S104_Card_Slide", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
        }
    }


	private void OnAgreement()
    {
        // Reverse without disabling shows a card, and Forward with DisableAfterForward hides it;
        // this pair swaps the agreement card for the name card.
        TDGameObjectUtility.PlayAnimation(_setName, "S104_Card_Slide", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
        TDGameObjectUtility.PlayAnimation(_agreement, "S104_Card_Slide", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DisableAfterForward);        
    }

	private void OnPurchaseAgreement()
    {
        // Same swap as OnAgreement, but it hides the purchase agreement card instead.
        TDGameObjectUtility.PlayAnimation(_setName, "S104_Card_Slide", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
        TDGameObjectUtility.PlayAnimation(_purchaseAgreement, "S104_Card_Slide", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DisableAfterForward);
    }

    public void OnClickSetName()
    {
        // Empty text and whitespace-only text get separate alerts; the untrimmed text is what is
        // later sent as the nickname.
        if (_input.text.Length < 1)
        {
            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, Localization.instance.Get("S100_NickName_Text_StringNone"), Localization.instance.Get("S100_NickName_Text_DialogTitle"), false);
            return;
        }
        Debug.Log("Name:" + _input.text);
        if (_input.text.Trim().Length < 1)
        {
            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, Localization.instance.Get("S100_NickName_Text_StringBlank"), Localization.instance.Get("S100_NickName_Text_DialogTitle"), false);
            return;
        }

        // Control is blocked here and released in OnReceiveWordCheck, which is called at once with
        // "true", so a non-blank name always proceeds to the intro.
        TDSceneManager.instance.BlockControl(true);

        OnReceiveWordCheck("true");
    }

    public void OnClickRandomName()
    {
        // Example: the server sends [A,B,C], so current is A and the pool is [B,C]; if rnd picks
        // C, the pool becomes [B,A] and C is shown.
        if(_tempRandomNameList != null && _tempRandomNameList.Count>0)
        {
            int rnd = UnityEngine.Random.Range(0, _tempRandomNameList.Count);
            string name = _tempRandomNameList[rnd];
            _tempRandomNameList.RemoveAt(rnd);
            _tempRandomNameList.Add(_currentRandomName);
            _currentRandomName = name;
            _input.text = name;
        }
    }

    //NG用語チェック結果
    private void OnReceiveWordCheck(string result)
    {
        // Only the exact string "true" passes; any other result shows the NG alert. Control is
        // unblocked first in both branches.
        CommonDebug.Log("OnReceiveWordCheck result: " + result);
        TDSceneManager.instance.BlockControl(false);
        if (result.Equals("true"))
        {
            ActiveAnimation animation = TDGameObjectUtility.PlayAnimation(_setName, "S104_Card_Slide", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DisableAfterForward);
            // Started by string name so that OnPlayIntroductionFinished can stop it with
            // StopCoroutine(string).
            StartCoroutine("CoPlayIntroductionStart");
        } else {
            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, Localization.instance.Get("S100_NickName_Text_StringNG"), Localization.instance.Get("S100_NickName_Text_DialogTitle"), false);
        }
    }

    // チュートリアル辺のキャラクタートーク再生す
    private IEnumerator CoPlayIntroductionStart()
    {
        // The filter fades to opaque, the scenario loads while covered, and the filter then fades
        // out while the scenario plays; each loop waits until the tween component disables itself.
        yield return new WaitForSeconds(0.5f);

        _filter.enabled = true;
        var tween = TweenAlpha.Begin(_filter.gameObject, 0.5f, 1f);
        while (tween.enabled) { yield return 0; }

        _scenarioPlayer.gameObject.SetActive(true);
        yield return _scenarioPlayer.LoadScenario(_scenarioDefinition.text, _scenarioScript.text);
        // Subscribed after loading and on every run of this coroutine, so the finish handler is
        // added once per intro.
        _scenarioPlayer.onScenarioFinished += OnPlayIntroductionFinished;
        
        tween = TweenAlpha.Begin(_filter.gameObject, 0.5f, 0f);
        
        _scenarioPlayer.PlayScenario();
        while (tween.enabled) { yield return 0; }

        _filter.enabled = false;
    }

    private void OnPlayIntroductionFinished(TDScenarioPlayer player)
    {
        // StopAllCoroutines already ends CoPlayIntroductionStart, even mid-fade, before the
        // finishing sequence starts.
        StopAllCoroutines();

        StopCoroutine("CoPlayIntroductionStart");
        StartCoroutine("CoPlayIntroductionFinished");
    }

    private IEnumerator CoPlayIntroductionFinished()
    {
        // The filter is left opaque during the affiliation request; OnReceiveGetAffiliationInfo
        // fades it out.
        _filter.enabled = true;
        var tween = TweenAlpha.Begin(_filter.gameObject, 0.5f, 1f);
        while (tween.enabled) { yield return 0; }
        _scenarioPlayer.gameObject.SetActiveRecursively(false);

        var service = new ProtocolService.GetAffiliationInfo();
        // The indicator and the default error handler are off, so a failed status falls through to
        // the default affiliation in the receiver.
        service.isShowIndicator = false;
        service.isUseDefaultStatusErrorHandler = false;

        TDProtocolManager.AddProtocolListener(
            ProtocolId.GetAffiliationInfo,
            gameObject,
            "OnReceiveGetAffiliationInfo", 0, false);
        TDProtocolManager.Request(service, IndicatorPosition.Center);
    }

    /// <summary>
    /// A coroutine receiver: it first fades the filter out, then drops only this protocol's
    /// listener.
    /// </summary>
    private IEnumerator OnReceiveGetAffiliationInfo(CommonProtocolEvent ev)
    {
        // プロトコルの通信中に表示していた画面をフェードアウトさせる。
        var tween = TweenAlpha.Begin(_filter.gameObject, 0.5f, 0f);
        while (tween.enabled) { yield return 0; }
        _filter.enabled = false;
        
        TDProtocolManager.RemoveProtocolListener(
            ProtocolId.GetAffiliationInfo,
            gameObject,
            "OnReceiveGetAffiliationInfo");

        // 陣営別成員人数チェック
        var service = ev.protocolService as ProtocolService.GetAffiliationInfo;

        // Used when the status is not SUCCEED, so the panel still opens on a valid affiliation.
        var Affiliation = TDAffiliationCode.Ferarudo;
        
        if (service.response.status == (int)CommonTransportResponse.ResponseStatus.SUCCEED)
        {
            // Picks the fewest members: it starts from the first entry, skips negative counts, and
            // uses a strict comparison so ties keep the earlier entry. Example: F=10, R=4, G=4,
            // M=-1 gives R. If the first entry's count is negative, it stays selected.
            var head = service.response.affiliations[0];

            int people = head.people;
            Affiliation = (TDAffiliationCode)head.affiliat;

            foreach (var affi in service.response.affiliations)
            {
                if (affi.people < 0) continue;
                if (affi.people >= people) continue;

                people = affi.people;
                Affiliation = (TDAffiliationCode)affi.affiliat;
            }
        }
        
        _selectAffliation.gameObject.SetActiveRecursively(true);
        // The computed affiliation is both recorded as incentiveAffiliation and shown first.
        _selectAffliation.incentiveAffiliation = Affiliation;
        _selectAffliation.ShowAffliation(Affiliation, true, 0f);
    }

    private void OnShowFinished(NaviCharacter naviCharacter)
    {
        // Unsubscribes itself, so it reacts to one show completion only.
        naviCharacter.onShowFinished -= OnShowFinished;
    }

    private void ShowDetail(Vector3 position)
    {
        // Moves the panel's parent rather than the panel itself before activating it.
        _selectAffliation.gameObject.transform.parent.transform.localPosition = position;
        _selectAffliation.gameObject.SetActiveRecursively(true);
    }

	private void OnTapSelectAffilliation()
	{
        // Disabled while the confirm dialog is open, so the button can't be tapped again; the
        // dialog result returns by name to OnClosedAffiliationConfirmDialog.
        _selectAffliation.buttonEnabled = false;
        TDSceneManager.instance.ShowAlertDialog(
            DialogStyle.ConfirmDialog,
            "OnClosedAffiliationConfirmDialog",
			gameObject,
			String.Format(Localization.instance.Get("S100_Country_Text_SelectCountry"), TDWording.GetAffiliationFull(_selectAffliation.affiliation)),
			Localization.instance.Get("S100_Country_Text_DialogTitle"),
            false);
	}

	private void OnClosedAffiliationConfirmDialog(Dialog dialog)
	{
		// On YES, swiping and the button stay locked during the request; a status error dialog
		// unlocks them in OnClosedStatusErrorDialog. Any other answer just re-enables the button.
		if (dialog == Dialog.YES)
		{
            _selectAffliation.isStopSwipe = true;
            _selectAffliation.buttonEnabled = false;
			TDProtocolManager.AddProtocolListener(ProtocolId.RegistryUser, gameObject, "OnReceiveRegistryUserProtocol", 0, false);
			TDProtocolManager.Request(new ProtocolService.RegistryUser
			{
				messageReceiver = gameObject,
				onClosedStatusErrorDialog = "OnClosedStatusErrorDialog",
				request =
				{
					nickname = _input.text,
					affiliation = (int)_selectAffliation.affiliation
				}
			}, IndicatorPosition.Center);
		}
        else
        {
            _selectAffliation.buttonEnabled = true;
        }
	}

	private void OnClosedStatusErrorDialog()
	{
        _selectAffliation.isStopSwipe = false;
        _selectAffliation.buttonEnabled = true;
	}

	private IEnumerator OnReceiveRegistryUserProtocol(CommonProtocolEvent prt_event)
	{
		// Removes every listener on this object, not only RegistryUser's.
		TDProtocolManager.RemoveProtocolListener(gameObject);

		RegistryUser prt_registryUser = prt_event.protocolService as RegistryUser;

		var navi = _selectAffliation.info.navi;
		// Waits for any navi speech in progress before starting the registration reaction.
		while (navi.isTalking == true)
		{
			yield return 0;
		}

		// Marks the start of the reaction so the total can be padded to 3 seconds. Example: 0.8 s
		// wait plus 1.5 s of voice is 2.3 s, so 0.7 s more is waited.
		float startTime = Time.time;

		// All four affiliations run the same sequence; a code outside them skips the voice and
		// only gets the 3-second padding.
		switch ((TDAffiliationCode)prt_registryUser.response.userInfo.affiliation)
		{
		case TDAffiliationCode.Ferarudo:
			navi.characterPattern = 1;
			yield return new WaitForSeconds(0.8f);
			navi.isStepVoiceToTap = false;
			navi.PlayVoice(new int[] { 10003, 10004 }, true);
			while (navi.isTalkingReservedVoide == true)
			{
				yield return 0;
			}
            break;
		case TDAffiliationCode.Randim:
			navi.characterPattern = 1;
			yield return new WaitForSeconds(0.8f);
			navi.isStepVoiceToTap = false;
			navi.PlayVoice(new int[] { 10003, 10004 }, true);
			while (navi.isTalkingReservedVoide == true)
			{
				yield return 0;
			}
			break;
		case TDAffiliationCode.Gritennia:
			navi.characterPattern = 1;
			yield return new WaitForSeconds(0.8f);
			navi.isStepVoiceToTap = false;
			navi.PlayVoice(new int[] { 10003, 10004 }, true);
			while (navi.isTalkingReservedVoide == true)
			{
				yield return 0;
			}
			break;
		case TDAffiliationCode.Murakumo:
			navi.characterPattern = 1;
			yield return new WaitForSeconds(0.8f);
			navi.isStepVoiceToTap = false;
			navi.PlayVoice(new int[] { 10003, 10004 }, true);
			while (navi.isTalkingReservedVoide == true)
			{
				yield return 0;
			}
			break;
		}

		// フレンドキャラクターアニメーションを最低3秒はみせる
		if (Time.time - startTime < 3f)
		{
			yield return new WaitForSeconds(3f - (Time.time - startTime));
		}

		// データに格納してアセットロードシーンへ
		TDDataManager.instance.userData.SetRegistryUserResponse(prt_registryUser);

        // Goes to the tutorial unless the stored tutorialStep is already Finished or later.
        TDSceneId next = TDSceneId.S4010_Tutorial_Root;
        if (TDDataManager.instance.userData.tutorialStep >= TDTutorialStep.Finished)
        {
            next = TDSceneId.S101_Root;
        }

        // Scene change is deferred until notification registration finishes.
        yield return StartCoroutine(CoRegistNotifySetting(new UIRoot_S002_AssetLoad.BootParam(next)));
	}

	private void OnStatusError()
	{
        // Re-enables the affiliation button after a status error.
        _selectAffliation.buttonEnabled = true;
	}

	private void OnRalbenorChainYes()
    {
        CommonDebug.Log("OnRalbenorChainYes");
        // The login result comes back through OnLoginFinish, registered in OnStartScene.
        ObraRo.Ins.Open(ObraRo_PROTOCOL.LOGIN, null);
    }
	private void OnRalbenorChainNo()
    {
        // Hides the _ralbenor card and shows the agreement card; the same pair runs on each
        // failure of the chain path.
        ActiveAnimation animation = TDGameObjectUtility.PlayAnimation(_ralbenor, "S104_Card_Slide", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DisableAfterForward);
		ActiveAnimation anime = TDGameObjectUtility.PlayAnimation(_agreement, "S104_Card_Slide", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
    }

	private void OnReceiveAccessToken(string accessToken)
	{
		// OnLoginFinish always passes a string containing a comma, so from there the empty branch
		// is not reached.
		if (string.IsNullOrEmpty(accessToken) == false)
		{
			TDProtocolManager.AddProtocolListener(
				ProtocolId.RalbenorChain,
				gameObject,
				"OnReceiveRalbenorChain", 0, false);

			var service = new ProtocolService.RalbenorChain();
			// The default error handler is off, so a failed status reaches OnReceiveRalbenorChain
			// and takes its fallback.
			service.isUseDefaultStatusErrorHandler = false;
			service.request.accessToken = accessToken;

			TDProtocolManager.Request(service, IndicatorPosition.Center);
		}
		else
		{
            ActiveAnimation animation = TDGameObjectUtility.PlayAnimation(_ralbenor, "S104_Card_Slide", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DisableAfterForward);
			ActiveAnimation anime = TDGameObjectUtility.PlayAnimation(_agreement, "S104_Card_Slide", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
		}
	}

	private void OnReceiveRalbenorChain(CommonProtocolEvent prt_event)
	{
		TDProtocolManager.RemoveProtocolListener(gameObject);

		var service = prt_event.protocolService as ProtocolService.RalbenorChain;

		// The response is stored before its status is checked, so it is saved on failure too.
		TDDataManager.instance.userData.SetRalbenorChainResponse(service);

		// Succeeds only with SUCCEED and a nonzero userId. The login request then takes its token
		// from the native plugin, not the one sent in the chain request.
		if ((service.response.status == (int)CommonTransportResponse.ResponseStatus.SUCCEED) &&
			(service.response.userId != 0))
		{
			//連携ユーザーとしてユーザー情報の更新をリクエストする
			ProtocolService.LoginService authenticateService = new ProtocolService.LoginService();
            authenticateService.request.accessToken = TDNativePlugin.getAccessToken();
			authenticateService.request.maps = TDDataManager.instance.getAllMapTimestamps();
			TDProtocolManager.AddProtocolListener(ProtocolId.LoginService, gameObject, "OnReceiveLoginProtocol", 0, false);
			TDProtocolManager.Request(authenticateService, IndicatorPosition.Center);
		}
		else
		{
			ActiveAnimation animation = TDGameObjectUtility.PlayAnimation(_ralbenor, "S104_Card_Slide", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DisableAfterForward);
			ActiveAnimation anime = TDGameObjectUtility.PlayAnimation(_agreement, "S104_Card_Slide", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
		}
	}

    //ログイン完了
    private void OnReceiveLoginProtocol(CommonProtocolEvent prt_event)
    {
        // Map files and login data are stored before the scene change, which here always targets
        // S101_Root.
        TDProtocolManager.RemoveProtocolListener(gameObject);

        LoginService service = prt_event.protocolService as LoginService;
        TDDataManager.instance.UpdateMapFiles(service.response.maps);
        TDDataManager.instance.userData.SetLoginResponse(service);

        StartCoroutine(CoRegistNotifySetting(new UIRoot_S002_AssetLoad.BootParam(TDSceneId.S101_Root)));
    }
	
	private IEnumerator CoRegistNotifySetting(UIRoot_S002_AssetLoad.BootParam param)
	{
		// registNotify may set _isRegist at once; otherwise this loop polls every frame until
		// OnReceiveUpdateNotifySetting sets it.
		registNotify();
		while(_isRegist==false)
		{
			yield return 0;
		}
		yield return TDSceneManager.instance.ChangeScene(TDSceneId.S002_AssetLoad, param);
	}

	private void registNotify()
	{
        // The preference defaults to "true" when the key is missing, so remote notifications are
        // on unless it was explicitly changed.
        TDDataManager.instance.userData.isRemote
            = PlayerPrefs.GetString("IsReceiveRemote", "true").Equals("true");

        if (TDDataManager.instance.userData.isRemote == true)
        {
            // The flag stays false after this call until the notify-setting response arrives.
            TDNativePlugin.GetRegistrationId(base.gameObject.name);
        }
        else
        {
            _isRegist = true;
            // With remote off, no UpdateNotifySetting request is sent and the registration id is
            // cleared.
            TDDataManager.instance.userData.registrationId = string.Empty;
        }
	}
	    
    private void OnReceiveRegistration(string message)
    {
		CommonDebug.Log("OnReceiveRegistration message: " + message);
		// Expects "command:value"; "id" stores value, "already" reloads the saved RegistrationId,
		// and anything else leaves the id unchanged. Only the second piece is used, so "id:a:b"
		// stores "a".
		var combinationStringArray = message.Split(':');

		if (combinationStringArray.Length > 1)
		{
			var command = combinationStringArray[0];
			var value = combinationStringArray[1];

			if (command.CompareTo("id") == 0)
			{
				TDDataManager.instance.userData.registrationId = value;
			}
			else if (command.CompareTo("already") == 0)
			{
				TDDataManager.instance.userData.registrationId =
                    PlayerPrefs.GetString("RegistrationId");
			}
		}
		
		// Sent in every case, including malformed messages.
		UpdateNotifySetting();
	}
	
	private void UpdateNotifySetting()
	{
		var protocol = new ProtocolService.UpdateNotifySetting();
		protocol.request.registId = TDDataManager.instance.userData.registrationId;
		
		TDProtocolManager.AddProtocolListener(
			ProtocolId.UpdateNotifySetting,
			gameObject,
			"OnReceiveUpdateNotifySetting", 0, false);
		
		// Listener and request are paired; the receiver removes the listener.
		TDProtocolManager.Request(protocol, IndicatorPosition.LeftBottom);
	}
	
	private void OnReceiveUpdateNotifySetting(CommonProtocolEvent prt_event)
	{
		Debug.Log("OnReceiveUpdateNotifySetting");
		TDProtocolManager.RemoveProtocolListener(gameObject);
		var prt_service = prt_event.protocolService as ProtocolService.UpdateNotifySetting;
		TDSceneManager.instance.BlockControl(false);
		// Set regardless of the response status, which releases CoRegistNotifySetting.
		_isRegist = true;
	}


	public void OnLoginFinish(ObraRo_RESULT result, string value, string message)
	{
		CommonDebug.Log("ObraRo_RESULT = "+result + ", value = "+value +" , message = "+ message);
		// Only SUCCESS continues; userId and token are joined with a comma into one access-token
		// string.
		if (result == ObraRo_RESULT.SUCCESS)
		{

			OnReceiveAccessToken(ObraRo.Ins.userId + "," + ObraRo.Ins.token);
		}
	}

}
