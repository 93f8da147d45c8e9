/*
 * Runs the main menu scene. On first start it builds one button per menu entry, hides the header
 * and footer, locks scene changes and plays the open animation, and enables the buttons when that
 * ends. A button with a scene id plays the hide animation and then changes scene; the entry
 * without one opens the push notification prompt, whose answer updates PlayerPrefs and the native
 * registration and reports the registration id to the server. _isEnabledButtons gates input and is
 * cleared on each accepted press. Review and asset-refresh dialogs are handled here as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UIRoot_S120_Menu : MonoBehaviour
{
	/// <summary>
	/// Pairs a target scene with the localization key for a button's label; TDSceneId.None marks an
	/// entry that OnClickSceneChangeButton handles by its key instead of changing scene.
	/// </summary>
	private class IdAndKey{
		public TDSceneId sceneId;
		public string key;
		public IdAndKey(TDSceneId id, string key){
			this.sceneId = id;
			this.key = key;
		}
	}
	
	// Inspectorから設定
    [SerializeField] private GameObject _buttonPrefab;
	[SerializeField] private UITable _buttonsTable;
	[SerializeField] private Animation[] _animations;
    [SerializeField] private GameObject _rightPanel;
    [SerializeField] private GameObject _debugPrefab;

    // Member
    private bool _isCreated = false;
    private bool _isEnabledButtons;
    /// <summary>
    /// Scene chosen by the last button press, kept until the hide animation finishes and then reset
    /// to None.
    /// </summary>
    private TDSceneId _nextScene;

    // シーンチェンジ始まり
    private IEnumerator OnStartScene()
    {
        // バックグラウンドを隠す
        yield return TDSceneManager.instance.HideCustomBackground();

        // Repeat starts stop here, after the background is hidden, so the buttons, header, footer
        // and open animation are set up only once.
        if (_isCreated)
        {
            yield break;
        }
        // フラグの設定
        _isCreated = true;

        // メニューの設定
        List<IdAndKey> idAndTag = new List<IdAndKey>();
        // ゲームメニュー
        idAndTag.Add(new IdAndKey(TDSceneId.S124_Friend, "S120_Button_Text_Friend"));
        idAndTag.Add(new IdAndKey(TDSceneId.S122_Item, "S120_Button_Text_Item"));
        idAndTag.Add(new IdAndKey(TDSceneId.S123_CardLibrary, "S120_Button_Text_CardBook"));
        idAndTag.Add(new IdAndKey(TDSceneId.S102_NewArrival, "S120_Button_Text_NewArrival"));
                idAndTag.Add(new IdAndKey(TDSceneId.S132_ChangeCountry, "S120_Button_Text_ChangeCountry"));
        idAndTag.Add(new IdAndKey(TDSceneId.S126_Option, "S120_Button_Text_Option"));

        idAndTag.Add(new IdAndKey(TDSceneId.S127_Help, "S120_Button_Text_Help"));
        idAndTag.Add(new IdAndKey(TDSceneId.S129_Movie, "S120_Button_Text_Movie"));
        idAndTag.Add(new IdAndKey(TDSceneId.S128_Credit, "S120_Button_Text_Credit"));
		// 体験版ではイベントコード、キャンペーンメニューを表示しない
		if(!TDDataManager.instance.isPending){
			idAndTag.Add(new IdAndKey(TDSceneId.S131_EventCode, "S120_Button_Text_EventCode"));
			idAndTag.Add(new IdAndKey(TDSceneId.S130_Incentive, "S120_Button_Text_Incentive"));

		}
        idAndTag.Add(new IdAndKey(TDSceneId.S133_ChangeName, "S120_Button_Text_ChangeName"));

        if (!TDDataManager.instance.isPending)
        {
			if(TDDataManager.instance.appserialData.Count>0){	// 証持ちゲーマーの時
       	    	idAndTag.Add(new IdAndKey(TDSceneId.S134_Appserial, "S120_Button_Text_Appserial"));
			}
        }
        // The push entry is the only one added with TDSceneId.None, so tapping it is handled by
        // key rather than by a scene change.
        idAndTag.Add(new IdAndKey(TDSceneId.None, "S120_Button_Text_Push"));

        for (int i = 0; i < idAndTag.Count; i++)
        {
            IdAndKey data = idAndTag[i];
            GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(_buttonPrefab, _buttonsTable.transform);
            obj.transform.localScale = Vector3.one;
            S120_Button btn = obj.GetComponent<S120_Button>();
            btn.sceneId = data.sceneId;
            // The key sets the label and is matched later in OnClickSceneChangeButton and
            // OnResponseOpenReview.
            btn.localize.key = data.key;
        }
        _buttonsTable.repositionNow = true;

        // デバッグボタン
        if (Debug.isDebugBuild)
        {
            TDGameObjectUtility.CreateObjectFromPrefab(_debugPrefab, _rightPanel.transform);
        }

        NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);

        // バックボタンを非表示
        TDSceneManager.instance.HideHeader();

        // フッターを非表示
        TDSceneManager.instance.HideFooter();

        // 背景がなければ作成します
        TDSceneManager.instance.ShowBackground();

        // シーンのチェンジフラグ
        TDSceneManager.instance.LockSceneChange();

        // Buttons stay disabled until the open animation's callback unlocks scene changes and
        // input.
        _isEnabledButtons = false;
        ShowAnimation(false, OnFinishedOpenAnimation);
    }
    /// <summary>
    /// Runs when the first of _animations finishes opening; undoes the LockSceneChange from
    /// OnStartScene and the BlockControl from ShowAnimation.
    /// </summary>
    private void OnFinishedOpenAnimation(ActiveAnimation anim)
    {
        TDSceneManager.instance.UnlockSceneChange();
        TDSceneManager.instance.BlockControl(false);
        _isEnabledButtons = true;
    }

    /// <summary>
    /// Back action: ignored while buttons are disabled; otherwise plays the hide animation and
    /// leaves for S102_MyPage afterwards.
    /// </summary>
    private void OnReturn()
    {
        if (!_isEnabledButtons)
        {
            return;
        }

        _isEnabledButtons = false;
        ShowAnimation(true, OnFinishedReturnAnimation);
    }
    /// <summary>
    /// Removes this menu scene and restores the header before changing to S102_MyPage.
    /// </summary>
    private void OnFinishedReturnAnimation(ActiveAnimation anim)
    {
        TDSceneManager.instance.BlockControl(false);
        TDSceneManager.instance.RemoveScene(TDSceneId.S120_Menu);
        TDSceneManager.instance.ShowHeader();
        TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
    }


    // シーンチェンジボタンが押された時の処理
    public void OnClickSceneChangeButton(S120_Button button)
    {
        // Each accepted press disables further presses first, so repeated taps during the
        // animation or dialog are dropped.
        if (!_isEnabledButtons)
        {
            return;
        }
        _isEnabledButtons = false;

        if (button != null)
        {
            if (button.sceneId != TDSceneId.None)
            {
                CommonDebug.Log(button.sceneId);
                // Scene changes stay locked until OnFinishedChangeAnimation unlocks them and
                // performs the change.
                TDSceneManager.instance.LockSceneChange();
                _nextScene = button.sceneId;
                ShowAnimation(true, OnFinishedChangeAnimation);
            }
            else
            {
                switch (button.localize.key)
                {
                    case "S120_Button_Text_Review":
                        TDSceneManager.instance.ShowSuggestReviewDialog("OnCloseSuggestReveiw", gameObject);
                        break;
                    case "S120_Button_Text_ClearCache":
                        TDSceneManager.instance.ShowRefreshAssets();
                        break;
                    case "S120_Button_Text_Push":
                        // The prompt appends the current isRemote state to the question; the
                        // answer arrives in onClosePushSetting.
                        string str = "要收到禁斷召喚的推播通知嗎？\n\n";
                        if (TDDataManager.instance.userData.isRemote)
                        {
                            str += "現在[ff0000][接受通知][ffffff]設定。";
                        }
                        else
                        {
                            str += "現在[ff0000][不接受推播通知][ffffff]設定。";
                        }
                        TDSceneManager.instance.ShowAlertDialog(DialogStyle.YesNoDialog, "onClosePushSetting", gameObject, str, "通知設定");
                        break;

               }

            }
        }
    }

    /// <summary>
    /// Blocks input until the server reply reaches OnReceiveUpdateNotifySetting. Yes stores
    /// isRemote and the PlayerPrefs flag and asks the native plugin for an id, passing this
    /// object's name; on that path the server update comes from OnReceiveRegistration. No clears
    /// the stored id and sends the update at once with an empty registId.
    /// </summary>
    private void onClosePushSetting(Dialog dialog)
    {
        TDSceneManager.instance.BlockControl();
        if (dialog == Dialog.YES)
        {
            TDDataManager.instance.userData.isRemote = true;
            PlayerPrefs.SetString("IsReceiveRemote", "true");
            TDNativePlugin.GetRegistrationId(this.gameObject.name);
        }
        else
        {
            TDDataManager.instance.userData.isRemote = false;
            PlayerPrefs.SetString("IsReceiveRemote", "false");
            TDNativePlugin.UnregistrationId(this.gameObject.name);
            //RegistrationIDの削除
            TDDataManager.instance.userData.registrationId = string.Empty;
            UpdateNotifySetting();
        }
    }

    /// <summary>
    /// Splits the message on ':'. "id:abc" stores "abc" as the registration id, and "already"
    /// reloads the id saved under the RegistrationId PlayerPrefs key; any other text keeps the
    /// current id. The server update is sent in every case, including messages without a ':'.
    /// </summary>
    private void OnReceiveRegistration(string message)
    {
        CommonDebug.Log("OnReceiveRegistration message: " + message);

        string[] str = message.Split(':');

        if (str.Length > 1)
        {
            string action = str[0];
            string actMsg = str[1];
            //RegistrationIDの端末への保存
            if (action.CompareTo("id") == 0)
            {
                TDDataManager.instance.userData.registrationId = actMsg;
            }
            //プレイヤーズプリファレンスに入ってたからそれを使ってサーバにRegistrationIDいれさせる処理
            else if (action.CompareTo("already") == 0)
            {
                TDDataManager.instance.userData.registrationId = PlayerPrefs.GetString("RegistrationId");
            }
        }
        UpdateNotifySetting();
    }

    private void UpdateNotifySetting()
    {
        // Sends the current registrationId; the listener is registered before the request so the
        // reply reaches OnReceiveUpdateNotifySetting.
        ProtocolService.UpdateNotifySetting protocol = new ProtocolService.UpdateNotifySetting();
        protocol.request.registId = TDDataManager.instance.userData.registrationId;
        TDProtocolManager.AddProtocolListener(ProtocolId.UpdateNotifySetting, this.gameObject, "OnReceiveUpdateNotifySetting");
        TDProtocolManager.Request(protocol);

    }

    private void OnReceiveUpdateNotifySetting(CommonProtocolEvent prt_event)
    {
        Debug.Log("OnReceiveUpdateNotifySetting");
        // Unregisters this object's listener, then re-enables input and buttons and shows the
        // setting that now applies.
        TDProtocolManager.RemoveProtocolListener(gameObject);
        ProtocolService.UpdateNotifySetting protocol = prt_event.protocolService as ProtocolService.UpdateNotifySetting;
        string str = string.Empty;
        if (TDDataManager.instance.userData.isRemote)
        {
            str += "[ff0000][接受推播通知][ffffff]已設定";
        }
        else
        {
            str += "[ff0000][不接受推播通知][ffffff]已設定";
        }
        TDSceneManager.instance.BlockControl(false);
        _isEnabledButtons = true;
        TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "OnCloseNotifySettingResultDialog", gameObject, str, "通知設定");
    }

    private void OnCloseNotifySettingResultDialog(Dialog dialog)
    {

    }

    // シーンチェンジ終わり
    private void OnFinishedChangeAnimation(ActiveAnimation anim)
    {
        Debug.Log(_nextScene);
        TDSceneManager.instance.BlockControl(false);
        TDSceneManager.instance.UnlockSceneChange();
        // Clearing _nextScene after the change keeps a later callback from repeating it.
        if (_nextScene != TDSceneId.None)
        {
            TDSceneManager.instance.ChangeScene(_nextScene);
            _nextScene = TDSceneId.None;
        }
    }

    /// <summary>
    /// Blocks input, then plays every clip in _animations, forward when hiding and in reverse when
    /// showing. Only the first animation gets OnFinished, so the callback fires once; with
    /// _animations null nothing plays and no callback follows.
    /// </summary>
    private void ShowAnimation(bool isHide, ActiveAnimation.OnFinished OnFinished = null)
    {
        if (_animations != null)
        {
            TDSceneManager.instance.BlockControl();

            bool doneFirst = false;
            foreach (Animation animation in _animations)
            {
                ActiveAnimation res = ActiveAnimation.Play(animation, animation.clip.name, (isHide) ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
                if (!doneFirst && OnFinished != null)
                {
                    res.onFinished = OnFinished;
                }
                doneFirst = true;
            }
        }

    }
    /// <summary>
    /// Buttons are re-enabled as soon as the review dialog closes, whatever the answer; Yes sends
    /// OpenReview with the default error handlers.
    /// </summary>
    private void OnCloseSuggestReveiw(Dialog result)
    {
        _isEnabledButtons = true;
        if (result == Dialog.YES)
        {
            ProtocolService.OpenReview protocol = new ProtocolService.OpenReview();
            TDProtocolManager.AddProtocolListener(protocol.protocolId, this.gameObject, "OnResponseOpenReview");
            protocol.isUseDefaultResultErrorHandler = true;
            protocol.isUseDefaultStatusErrorHandler = true;
            TDProtocolManager.Request(protocol);
        }
    }
    /// <summary>
    /// A result code of None marks the user as reviewed, hides the review button, stores 11 under
    /// openMypageCount and then opens the platform's review URL. Status 5201 or 5202 does the same
    /// bookkeeping without opening the URL; other failures change nothing.
    /// </summary>
    private void OnResponseOpenReview(CommonProtocolEvent ev)
    {
        Transform buttonTransform = null;
        ProtocolService.OpenReview protocol = ev.data as ProtocolService.OpenReview;
        if (protocol.resultCode == ProtocolResultCode.None)
        {
            TDDataManager.instance.userData.isReviewed = true;
            // Finds the button whose localization key is the review key; once it is hidden the
            // table must lay out again.
            buttonTransform = _buttonsTable.children.Find(o => o.GetComponent<S120_Button>() != null && o.GetComponent<S120_Button>().localize.key == "S120_Button_Text_Review");
            if (buttonTransform != null)
            {
                buttonTransform.gameObject.SetActiveRecursively(false);
                _buttonsTable.repositionNow = true;
            }
            PlayerPrefs.SetInt(TDPlayerPrefKey.openMypageCount, 11);
            PlayerPrefs.Save();
        }
        else
        {
            //200OK以外
            if (protocol.response.status == 5201 || protocol.response.status == 5202)
            {
                TDDataManager.instance.userData.isReviewed = true;
                buttonTransform = _buttonsTable.children.Find(o => o.GetComponent<S120_Button>() != null && o.GetComponent<S120_Button>().localize.key == "S120_Button_Text_Review");
                if (buttonTransform != null)
                {
                    buttonTransform.gameObject.SetActiveRecursively(false);
                    _buttonsTable.repositionNow = true;
                }
                PlayerPrefs.SetInt(TDPlayerPrefKey.openMypageCount, 11);
                PlayerPrefs.Save();
            }
            return;
        }

        Application.OpenURL(ApplicationMap.GetDlUrl((int)TDSystemSetting.instance.platform).REVIEWurl);
    }

    /// <summary>
    /// Only forwards to RefreshAssetData, whose confirmation dialog is answered in
    /// OnCloseRefreshDialog.
    /// </summary>
    private void OnRefresh()
    {
        RefreshAssetData();
    }

    private void RefreshAssetData()
    {
        TDSceneManager.instance.ShowAlertDialog(DialogStyle.YesNoDialog_W, "OnCloseRefreshDialog", gameObject, "將刪除全部的遊戲資料重新下載。\n執行此動作玩家資料不會被刪除。\n若是有卡片無法顯示的問題，\n重新下載遊戲資料將會解決此問題。\n\n此作業在Wi-Fi環境下將需花費15分的時間。\n確定重新下載資料？", "資料重新下載中");
    }
    private void OnCloseRefreshDialog(Dialog result)
    {
        if (result == Dialog.YES)
        {
            // Yes switches to the asset load scene with a BootParam built for S120_Menu and
            // isClean set.
            UIRoot_S002_AssetLoad.BootParam param = new UIRoot_S002_AssetLoad.BootParam(TDSceneId.S120_Menu);
            param.isClean = true;
            TDSceneManager.instance.ChangeScene(TDSceneId.S002_AssetLoad, param);
        }
    }


}
