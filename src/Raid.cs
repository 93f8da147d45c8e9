/*
 * Runs the raid scene as a phase machine. ChangePhase and CoChangePhase set _phase,
 * UpdateObjectActive shows only that phase's panels and tab buttons, and the old phase's container
 * is cleared. Server data comes through paired coroutines and callbacks: each Co* request method
 * builds a ProtocolService request, registers its callback by method name, and yields every frame
 * until the shared isWaiting flag is cleared by that callback or by a dialog close handler. A
 * battle runs from OnTapCommand through CoRaidBattle, CoLoadRaidBattle (asset loading that can be
 * skipped), CoShowBattle and CoShowResult, then returns to Detail or List. On the way back, friend
 * kills and outbreak bosses are checked.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Raid : MonoBehaviour {

    /// <summary>
    /// Screen states of the scene. CoChangePhase moves between them, and UpdateObjectActive,
    /// OnTapReturn and OnTapReload all switch on the current one. BattleLoad, Battle and Result
    /// hide the header and command bar, and OnTapReturn ignores them.
    /// </summary>
    private enum RaidPhase{
        None,
        List,			// 一覧
        Detail,			// 詳細
        Log,			// 履歴
        MemberRanking,	// 個人討伐ランキング
        TeamRanking,	// 団体貢献ランキング
        Reward,			// 報酬一覧
        Setting,		// 設定
        BattleLoad,		// 戦闘ロード(討伐)
        Battle,			// 戦闘(討伐)
        Result,			// 結果 
    }

    // フェーズ
    [SerializeField] RaidPhase _phase;
    // 合同討伐画面
    [SerializeField] GameObject _outbreak;
    [SerializeField] MeshRenderer _outbreakBossImage;

    // オブジェクト参照関連
    [SerializeField] GameObject _header;
    [SerializeField] GameObject _command;
    [SerializeField] GameObject _list;
    [SerializeField] GameObject _detail;
    [SerializeField] GameObject _log;
    [SerializeField] GameObject _member;
    [SerializeField] GameObject _team;
    [SerializeField] GameObject _reward;
    [SerializeField] GameObject _setting;
    [SerializeField] GameObject _battleload;
    [SerializeField] GameObject _battle;
    [SerializeField] GameObject _result;
    [SerializeField] Transform _backgroundRoot;
    [SerializeField] UILabel _noBossLabel;
    [SerializeField] UILabel _noLogLabel;
    [SerializeField] UIButton _purchaseButton;
    [SerializeField] RaidBossDetail _bossDetail;
    [SerializeField] S105_PurchaseDialog _purchaseDialog;
    [SerializeField] S105_PurchaseDialog _purchaseDialogSub;

    // ボタン参照関連
    [SerializeField] UIButton _listButton;
    [SerializeField] UIButton _memberRankingButton;
    [SerializeField] UIButton _teamRankingButton;
    [SerializeField] UIButton _rewardButton;
    [SerializeField] UIButton _settingButton;

    // タイトル
    [SerializeField] UISprite _sprite_Menu_Title;

    [SerializeField] UIButton _listReloadButton;
    [SerializeField] IntervalButtonMessage _memberRankingReloadInterval;
    [SerializeField] UIButton _loadingSkipButton;
    [SerializeField] RaidCommandButton _firstAttackButton;
    [SerializeField] RaidCommandButton _reliefButton;
    [SerializeField] RaidCommandButton _commandPrefab;
    [SerializeField] UITable _commandTable;
    
    [SerializeField] TDUIGridContainer _bossContainer;
    [SerializeField] TDUIGridContainer logContainer;
    [SerializeField] TDUIGridContainer memberContainer;
    [SerializeField] TDUIGridContainer teamContainer;
    [SerializeField] TDXMLViewer xmlViewer;
    [SerializeField] TDToggleSlider escapeSlider;
    [SerializeField] TDToggleSlider reliefSlider;
    [SerializeField] MonitoringRaidpoint monitoringRaidpoint;
    [SerializeField] RaidRewardWindow raidRewardWindow;
    [SerializeField] RaidBattlePlayer raidBattlePlayer;
    [SerializeField] S102_NotifyIcon presentIcon;

    // 討伐ランキング
    [SerializeField] UIButton _topRankingButton;
    [SerializeField] UIButton _rankingPrevButton;
    [SerializeField] UIButton _rankingNextButton;
    
    // SE
    [SerializeField] AudioClip _outbreakSE;
    // 敗北・勝利でループするBGM
    [SerializeField] AudioClip _ac_gameOver;
    [SerializeField] AudioClip _ac_win;
    
    /// <summary>
    /// Shared completion flag for every request and load coroutine here. The coroutine sets it
    /// true, starts the work and yields each frame until a callback, a dialog close handler or a
    /// loader clears it. Because one flag serves all these waits, clearing it releases every
    /// coroutine spinning on it at that moment.
    /// </summary>
    bool isWaiting = false;
    /// <summary>
    /// Separate flag for the outbreak sound load in CoOutbreakRaidBoss. It is set before the load
    /// and cleared by onLoadSound, apart from isWaiting.
    /// </summary>
    bool isLoadedSound = false;

    TDRaidBoss currentboss;
    /// <summary>
    /// Id of the stage background now instantiated, with -1 meaning none yet. The first
    /// CoLoadbackgroud always loads, and a later call for the same backgroundId returns at once.
    /// </summary>
    int currentBackgroundId = -1;
    List<TDRaidLog> currentLog = new List<TDRaidLog>();
    /// <summary>
    /// First and last rank sequence of the team ranking page on screen, after clamping to
    /// teamRankCnt. CoChangePhase sets both to -1 on leaving TeamRanking, so entering the ranking
    /// again is seen as a change and sends a request.
    /// </summary>
    int currentMin;
    int currentMax;
    /// <summary>
    /// Raw text of the latest reward XML handed to OnLoadXML.
    /// </summary>
    string rewardXML = string.Empty;
    /// <summary>
    /// Stage background instance under _backgroundRoot. OnLoadbackground destroys it before
    /// creating the next one, so only the newest is kept.
    /// </summary>
    GameObject background;
    /// <summary>
    /// Set by OnTapSkipLoading while CoLoadRaidBattle runs. Each loading stage checks it; when it
    /// is set, the remaining loads are skipped and the result is shown without battle playback.
    /// </summary>
    bool isSkipLoading;

    /// <summary>
    /// Command buttons built by UpdateInfos from rd.commands, kept so the next UpdateInfos can
    /// destroy them before building the new set.
    /// </summary>
    List<RaidCommandButton> tableCommands = new List<RaidCommandButton>();

    /// <summary>
    /// Scene entry: input is blocked and the list, labels and buttons are turned off, then raid
    /// info is fetched. Next, an outbreak boss is shown if flagged, the start-up animation plays,
    /// and the List phase is entered. CoGetInfo has to finish first because the outbreak flag and
    /// rankingCount are read from raidData after the info response is stored.
    /// </summary>
    IEnumerator OnStartScene ()
    { 
        TDSceneManager.instance.BlockControl (true);
        TDSceneManager.instance.HideCustomBackground (true);
        TDSceneManager.instance.ShowBackground();
        if (NaviCharacter.main != null) {
            NaviCharacter.main.HideCharacter (NaviCharacter.Position.None, true);
        }
        TDSceneManager.instance.HideHeader ();
        
        _outbreak.gameObject.SetActiveRecursively (false);
        _list.SetActiveRecursively (false);
        _purchaseButton.isEnabled = false;
        _listReloadButton.isEnabled = false;
        _noBossLabel.gameObject.SetActiveRecursively (false);
        _noLogLabel.gameObject.SetActiveRecursively (false);
        
        // Tab buttons stay disabled until the first UpdateObjectActive call enables all but the
        // current phase's tab.
        _listButton.isEnabled = false;
        _memberRankingButton.isEnabled = false;
        _teamRankingButton.isEnabled = false;
        _rewardButton.isEnabled = false;
        _settingButton.isEnabled = false;

        // 先に中身を詰める
        TDRaidData raidData = TDDataManager.instance.raidData;
        yield return StartCoroutine (CoGetInfo ());
        //ここで割り込みバトルの処理
        if (raidData.isOutbreakRaidBoss) {
            yield return StartCoroutine (CoOutbreakRaidBoss ());
        }
        // Shows rankingCount, the page size that OnTapTopTeamRanking asks for; for example, 10
        // gives TOP10.
        _topRankingButton.label.text = "TOP" + raidData.rankingCount;
        
        TDSceneManager.instance.ShowFooter ();
        TDSceneManager.instance.BlockControl (true);
        yield return StartCoroutine (
                    TDGameObjectUtility.CoPlayAnimation(
                    animation,
                    "RaidSceneStartUp",
                    true               
                    ));
        TDSceneManager.instance.BlockControl (false);
        // Monitoring starts only after the start-up animation has played, just before the List
        // phase is entered.
        monitoringRaidpoint.StartMonitoring();
        // Entering List runs UpdateObjectActive, which calls UpdateInfos again. It then calls
        // IsKillByFriend, which may start the friend-kill result flow.
        yield return ChangePhase (RaidPhase.List);
        
        
        TDSceneManager.instance.BlockControl (false);
    }

    void OnRemoveScene ()
    {
        TDSceneManager.instance.LockSceneChange ();
        TDSceneManager.instance.UnlockSceneChange (false);
    }

    #region 背景ロード処理
    /// <summary>
    /// Loads the current boss's stage background through the asset bundle loader, then waits on
    /// isWaiting until OnLoadbackground runs. currentBackgroundId is stored before the load, so a
    /// load that returns null is not retried for the same id. Needs currentboss to be set.
    /// </summary>
    IEnumerator CoLoadbackgroud ()
    {
        // 後で差分ロードを行うために保存しておく
        int id = currentboss.backgroundId;
        if (currentBackgroundId == id) {
            yield break;
        }
        currentBackgroundId = id;

        isWaiting = true;
        AssetBundleLoader.instance.LoadAsset (TDAssetName.GetQuestStage (id), OnLoadbackground);
        while (isWaiting) {
            yield return 0;
        }
    }


    /// <summary>
    /// Loader callback: a null asset leaves the old background in place. isWaiting is cleared
    /// either way so CoLoadbackgroud can continue.
    /// </summary>
    void OnLoadbackground (UnityEngine.Object assetBundle, object data = null)
    {
        if (assetBundle != null) {
            if (background != null) {
                Destroy (background);
            }
            background = TDGameObjectUtility.CreateObjectFromPrefab (assetBundle as GameObject,
                                                                     _backgroundRoot);
            // Moves the new background 145 units down along its own Y axis after it is parented
            // under _backgroundRoot.
            background.transform.Translate(new Vector3(0.0f,-145.0f,0.0f));
        }
        isWaiting = false;
    }
    #endregion 背景ロード処理
    
    #region OutBreakRaidBoss処理
    // ここはId取ってきて処理が面倒なので、固定処理で読み込みと動作を記述
    IEnumerator CoOutbreakRaidBoss ()
    {
        // Outbreak sequence: hides the footer and stops the BGM, then loads the boss image and the
        // sound effect one after the other. It shows the _outbreak overlay with the sound for 5
        // seconds, then restores the main BGM and the footer. Clearing raidData.isOutbreakRaidBoss
        // at the end keeps the later outbreak checks after battles and friend kills from showing
        // it again.
        TDSceneManager.instance.HideFooter();
        Debug.Log ("OUTBREAK RAIDBOSS");
        TDSoundManager.Instance.StopBGM(true,2.0f);
        isWaiting = true;
        isLoadedSound = true;
        TDRaidData raidData = TDDataManager.instance.raidData;
        // The loader's return value is yielded, and the isWaiting loop after it still waits for
        // OnLoadOutbreakImage to run.
        yield return AssetBundleLoader.instance.LoadAsset(TDAssetName.GetRaidBossImage(raidData.GetMyBoss()), OnLoadOutbreakImage);
        while (isWaiting) {
            yield return 0;
        }
        
        // The sound load waits on isLoadedSound rather than isWaiting. If no clip arrives,
        // _outbreakSE keeps the clip it already held.
        AssetBundleLoader.instance.LoadAsset ("SE_20_Hibashira", onLoadSound);
        while (isLoadedSound) {
            yield return 0;
        }
        // SE
        TDSoundManager.Instance.PlayAudio(_outbreakSE);
        _outbreak.SetActiveRecursively(true);
        yield return new WaitForSeconds(5.0f);
        TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_Main,true,3.0f);
        raidData.isOutbreakRaidBoss = false;
        _outbreak.SetActiveRecursively(false);
        TDSceneManager.instance.ShowFooter();
    }

    /// <summary>
    /// A null asset leaves the boss material's texture unchanged. isWaiting is cleared either way
    /// so the outbreak sequence can move on.
    /// </summary>
    void OnLoadOutbreakImage (UnityEngine.Object assetBundle, object data = null)
    {
        if (assetBundle != null) {
            _outbreakBossImage.material.mainTexture = assetBundle as Texture;
        }
        isWaiting = false;
    }
    
    /// <summary>
    /// Replaces _outbreakSE only when the asset is a non-null AudioClip. isLoadedSound is cleared
    /// in every case, which releases the wait in CoOutbreakRaidBoss.
    /// </summary>
    public void onLoadSound (UnityEngine.Object assetBundle, object data = null)
    {
        if (assetBundle != null) {
            AudioClip audioClip = assetBundle as AudioClip;
            if (audioClip != null) {
                _outbreakSE = audioClip;
            }
        }
        isLoadedSound = false;
    }
    
    #endregion

    #region お知らせ取得

    /// <summary>
    /// Requests raid info with the default status error handler turned off, so OnReceiveRaidGetInfo
    /// handles errors itself. The wait ends when that callback clears isWaiting or, on an error
    /// status, when OnCloseStatusError runs as the dialog closes.
    /// </summary>
    IEnumerator CoGetInfo ()
    {
        isWaiting = true;
        ProtocolService.RaidGetInfoService service = new ProtocolService.RaidGetInfoService ();
        // Listeners are registered by method name on this GameObject. Renaming a callback such as
        // OnReceiveRaidGetInfo breaks the link without any compile error.
        TDProtocolManager.AddProtocolListener (service.protocolId, gameObject, "OnReceiveRaidGetInfo");
        service.isUseDefaultStatusErrorHandler = false;
        TDProtocolManager.Request (service, IndicatorPosition.Center);
        while (isWaiting) {
            yield return 0;
        }
    }

    /// <summary>
    /// Stores the info in raidData together with the system date and rebuilds the list and command
    /// buttons through UpdateInfos. Only then are the purchase and list reload buttons enabled. A
    /// status above 0 shows a dialog and returns before enabling them, leaving isWaiting set until
    /// the dialog closes.
    /// </summary>
    void OnReceiveRaidGetInfo (CommonProtocolEvent prt_event)
    {
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;
        Debug.Log ("OnReceiveRaidGetInfo");
        ProtocolService.RaidGetInfoService service = prt_event.protocolService as ProtocolService.RaidGetInfoService;
        if (service.response.status > 0) {
            
            TDSceneManager.instance.ShowProtocolStatusDialog 
                ((int)service.resultCode, service.response.status,
                 "OnCloseStatusError", gameObject);
            return;
        }
        
        rd.SetRaidInfo (dm.systemData.date, service.response.raidInfo);
        
        UpdateInfos ();
        _purchaseButton.isEnabled = true;
        _listReloadButton.isEnabled = true;
        isWaiting = false;
    }

    /// <summary>
    /// Refreshes the boss grid and rebuilds the command buttons from raidData. It runs after each
    /// info response and every time List is shown, so repeated calls are expected: old buttons are
    /// destroyed first, and the first-attack command is created only while the button has none.
    /// </summary>
    void UpdateInfos ()
    {
        Debug.Log("RaidUpdateInfo");
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;
        // A null bosses list counts as empty, so the label is shown.
        _noBossLabel.gameObject.SetActiveRecursively (rd.bosses == null || rd.bosses.Count == 0);

        if (rd.bosses != null) {
            _bossContainer.SetContents (rd.bosses.ToArray ());
        } else {
            _bossContainer.SetContents (null);
        }

        // コマンドはテーブルの要素数が変わるたびクリアしてしまう
        while (tableCommands.Count > 0) {
            GameObject instance = tableCommands[0].gameObject;
            tableCommands.RemoveAt(0);
            Destroy(instance);
        }
        // Only commands with hide equal to 0 get a button. Each new button is parented to
        // _commandTable and tracked in tableCommands.
        foreach (ProtocolStruct.RaidCommand cmd in rd.commands) {
            if (cmd.hide == 0) {
                RaidCommandButton rcb = TDGameObjectUtility.CreateObjectFromPrefab<RaidCommandButton> (_commandPrefab, _commandTable.transform);
                rcb.SetCommand (cmd);
                // The object name holds the id padded to three digits; for example, id 7 gives
                // 007_command and id 12 gives 012_command.
                rcb.gameObject.name = cmd.id.ToString("d3") + "_command";
                // New buttons copy the table's current active state, so buttons built while the
                // table is hidden stay hidden until UpdateObjectActive shows the table.
                rcb.gameObject.SetActiveRecursively (_commandTable.gameObject.active);
                tableCommands.Add(rcb);
            }
        } 

        // Asks the table to lay out its children again, because the set of buttons has just
        // changed.
        _commandTable.repositionNow = true;

        // 初回攻撃用ボタンの生成
        if (_firstAttackButton.command == null) {
            // The first-attack button gets a locally built command with id 0 and usePoint 0. Id 0
            // is the value OnTapCommand treats as the first attack.
            ProtocolStruct.RaidCommand command = new ProtocolStruct.RaidCommand();
            command.name = "初次攻擊!";
            command.detail = "討伐點數消費無";
            command.usePoint = 0;
            command.id = 0;
            _firstAttackButton.SetCommand (command);
        }
    }
    #endregion お知らせ取得

    #region 戦闘ログ 

    /// <summary>
    /// Fetches the battle log of one boss by seqId. The boss grid is cleared before the request,
    /// and OnReceiveRaidGetBossLog fills the log.
    /// </summary>
    IEnumerator CoGetLog (int seqId)
    {
        _bossContainer.Clear ();
        isWaiting = true;
        ProtocolService.RaidGetBossLogService service = new ProtocolService.RaidGetBossLogService ();
        service.request.seqId = seqId;

        TDProtocolManager.AddProtocolListener (service.protocolId, gameObject, "OnReceiveRaidGetBossLog");
        service.isUseDefaultStatusErrorHandler = false;
        TDProtocolManager.Request (service, IndicatorPosition.Center);
        while (isWaiting) {
            yield return 0;
        }
    }
    
    /// <summary>
    /// Rebuilds currentLog from the response, skipping null entries. Names get NGUI colour tags:
    /// red for the MVP and green for the player's own nickname. The MVP test runs first, so when
    /// mvpName equals the nickname the entry takes the [FF0000] branch.
    /// </summary>
    void OnReceiveRaidGetBossLog (CommonProtocolEvent prt_event)
    {
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;
        Debug.Log ("OnReceiveRaidGetBossLog");
        ProtocolService.RaidGetBossLogService service = prt_event.protocolService as ProtocolService.RaidGetBossLogService;
        if (service.response.status > 0) {
            
            TDSceneManager.instance.ShowProtocolStatusDialog 
                ((int)service.resultCode, service.response.status,
                 "OnCloseStatusError", gameObject);
            return;
        }
        currentLog.Clear ();
        foreach (ProtocolStruct.RaidLog log in service.response.logs) {
            if (log != null) {
                TDUserData userData = TDDataManager.instance.userData;
                TDRaidLog tdLog = new TDRaidLog (log);
                if (log.userName != null && log.userName.CompareTo (service.response.mvpName) == 0) {
                    tdLog.textColor = "[FF0000]";
                } else if (log.userName != null &&
                    userData != null &&
                    userData.nickname != null) {
                    if (log.userName.CompareTo (userData.nickname) == 0) {
                        tdLog.textColor = "[00FF00]";
                    }
                }
                currentLog.Add (tdLog);
            }
        }
        // The empty label follows the raw response length, so null entries skipped above still
        // count as entries.
        _noLogLabel.gameObject.SetActiveRecursively (service.response.logs.Length == 0);
        logContainer.SetContents (currentLog.ToArray ());
        isWaiting = false;
    }
    #endregion  戦闘ログ

    #region 個人討伐モード
    /// <summary>
    /// Fetches the individual ranking. OnReceiveRaidGetMemberRanking hands the response list
    /// straight to memberContainer.
    /// </summary>
    IEnumerator CoGetMemberRanking ()
    {
        isWaiting = true;
        ProtocolService.RaidGetMemberRankingService service = new ProtocolService.RaidGetMemberRankingService ();

        TDProtocolManager.AddProtocolListener (service.protocolId, gameObject, "OnReceiveRaidGetMemberRanking");
        service.isUseDefaultStatusErrorHandler = false;
        TDProtocolManager.Request (service, IndicatorPosition.Center);
        while (isWaiting) {
            yield return 0;
        }
    }

    void OnReceiveRaidGetMemberRanking (CommonProtocolEvent prt_event)
    {
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;

        Debug.Log ("OnReceiveRaidGetMemberRanking");
        ProtocolService.RaidGetMemberRankingService service = prt_event.protocolService as ProtocolService.RaidGetMemberRankingService;
        if (service.response.status > 0) {
            
            TDSceneManager.instance.ShowProtocolStatusDialog 
                ((int)service.resultCode, service.response.status,
                 "OnCloseStatusError", gameObject);
            return;
        }
        
        memberContainer.SetContents (service.response.raidRankingInfo);
        isWaiting = false;
    }
    #endregion 個人討伐モード

    #region 団体貢献モード
    /// <summary>
    /// Requests one team ranking page from minRankSeq to maxRankSeq. It first updates currentMin,
    /// currentMax and the prev/next buttons, clamping to rd.teamRankCnt when that count is above 0.
    /// The request is sent only if the range changed or isCheckChange is false. Example with
    /// teamRankCnt 35: after 18–28, a call with 26 and 35 enables prev, keeps currentMax at 35,
    /// disables next, and sends.
    /// </summary>
    IEnumerator CoGetTeamRanking (int minRankSeq, int maxRankSeq, bool isCheckChange=true)
    {

        isWaiting = true;

        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;

        // The previous range is kept for the change test further down.
        int prevMin = currentMin;
        int prevMax = currentMax;
        currentMin = minRankSeq;
        currentMax = maxRankSeq;
        // Prev is judged on the requested minimum before any clamping; a page starting at 1 has
        // nothing before it.
        if (currentMin <= 1) {
            _rankingPrevButton.isEnabled = false;
        } else {
            _rankingPrevButton.isEnabled = true;
        }
        
        // When teamRankCnt is 0 or less, neither bound is clamped and next stays enabled.
        if (rd.teamRankCnt > 0 &&
            currentMin >= rd.teamRankCnt) {
            currentMin = rd.teamRankCnt;
        }
        if (rd.teamRankCnt > 0 &&
            currentMax >= rd.teamRankCnt) {
            currentMax = rd.teamRankCnt;
            _rankingNextButton.isEnabled = false;
        } else {
            _rankingNextButton.isEnabled = true;
        }
        // An isCheckChange of false, as passed by OnTapReload, forces a request even when the
        // range is unchanged.
        if ((isCheckChange == false) ||
            prevMin != currentMin ||
            prevMax != currentMax) {
            Debug.Log("取得:" + minRankSeq + "->" + maxRankSeq);
            ProtocolService.RaidGetTeamRankingService service = new ProtocolService.RaidGetTeamRankingService ();

            // The request carries the arguments as passed, not the clamped currentMin and
            // currentMax. The clamped values only drive paging and the change test.
            service.request.minRankSeq = minRankSeq;
            service.request.maxRankSeq = maxRankSeq;

            TDProtocolManager.AddProtocolListener (service.protocolId, gameObject, "OnReceiveRaidGetTeamRanking");
            service.isUseDefaultStatusErrorHandler = false;
            TDProtocolManager.Request (service, IndicatorPosition.Center);
            while (isWaiting) {
                yield return 0;
            }
        }else{
            Debug.Log("Cnt:" + rd.teamRankCnt);
            Debug.Log("Min:" + prevMin + "->" + currentMin);
            Debug.Log("Max:" + prevMax + "->" + currentMax);
            // Unchanged range: nothing is sent, so isWaiting is cleared here and the caller
            // continues at once.
            isWaiting = false;
        }
    }

    /// <summary>
    /// Stores the total count, the team's rank and its sequence from the response. Paging and
    /// OnTapMyTeamRanking read these, so the first page request also supplies the teamRankCnt used
    /// for clamping.
    /// </summary>
    void OnReceiveRaidGetTeamRanking (CommonProtocolEvent prt_event)
    {
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;

        Debug.Log ("OnReceiveRaidGetTeamRanking");
        ProtocolService.RaidGetTeamRankingService service = prt_event.protocolService as ProtocolService.RaidGetTeamRankingService;
        if (service.response.status > 0) {
            
            TDSceneManager.instance.ShowProtocolStatusDialog 
                ((int)service.resultCode, service.response.status,
                 "OnCloseStatusError", gameObject);
            return;
        }

        rd.teamRankCnt = service.response.teamRankCnt;
        rd.teamRankNo = service.response.teamRankNo;
        rd.teamRankSeq = service.response.teamRankSeq;

        teamContainer.SetContents (service.response.raidRankingInfo);
        isWaiting = false;
    }

    #endregion 団体貢献ランキング
    
    #region 設定関連

    /// <summary>
    /// Sends notification settings as opt-out bits, with a flag set when the matching notification
    /// is off. Escape on and relief off sends only isNotNotifyRaidRelief; both on sends None.
    /// </summary>
    IEnumerator CoOptionUpdate (bool isNotifyEscape, bool isNotifyRelief)
    {
        isWaiting = true;
        ProtocolService.OptionUpdateSettingsService service = new ProtocolService.OptionUpdateSettingsService ();
        ProtocolService.OptionUpdateSettingsService.OptionSetting setting = ProtocolService.OptionUpdateSettingsService.OptionSetting.None;
        // フラグを外して通信する
        if (!isNotifyEscape) {
            setting |= ProtocolService.OptionUpdateSettingsService.OptionSetting.isNotNotifyRaidEscape;
        }
        if (!isNotifyRelief) {
            setting |= ProtocolService.OptionUpdateSettingsService.OptionSetting.isNotNotifyRaidRelief;
        }
        service.request.settings = (int)setting;
        
        TDProtocolManager.AddProtocolListener (service.protocolId, gameObject, "OnReceiveOptionUpdate");
        service.isUseDefaultStatusErrorHandler = false;
        TDProtocolManager.Request (service, IndicatorPosition.Center);
        while (isWaiting) {
            yield return 0;
        }
    }
    
    
    void OnReceiveOptionUpdate (CommonProtocolEvent prt_event)
    {
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;
        Debug.Log ("OnReceiveOptionUpdate");
        ProtocolService.OptionUpdateSettingsService service = prt_event.protocolService as ProtocolService.OptionUpdateSettingsService;
        if (service.response.status > 0) {
            
            TDSceneManager.instance.ShowProtocolStatusDialog 
                ((int)service.resultCode, service.response.status,
                 "OnCloseStatusError", gameObject);
            return;
        }
        // The stored option comes from the request that was sent, not from the response, so it
        // holds the user's chosen bits.
        dm.optionSetting = (ProtocolService.OptionUpdateSettingsService.OptionSetting)service.request.settings;
        TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, gameObject, "通知設定已變更", "設定", true);
        isWaiting = false;
    }
    #endregion 設定関連

    #region XML(討伐報酬)関連

    /// <summary>
    /// Starts the script load for the named reward XML and waits. isWaiting stays set until
    /// CoLoadedXML has passed the text to xmlViewer, not just until the text arrives.
    /// </summary>
    IEnumerator CoLoadXML (string scriptName)
    {
        TDSceneManager.instance.indicator.ShowIndicator (Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage);
        
        isWaiting = true;
        TDSceneManager.instance.indicator.HideIndicator ();
        AssetBundleLoader.instance.LoadScript (scriptName, OnLoadXML);
        while (isWaiting) {
            yield return 0;
        }
    }

    /// <summary>
    /// Loader callback: keeps the text and continues in a coroutine, because xmlViewer.SetXml is
    /// itself a coroutine.
    /// </summary>
    void OnLoadXML (string xml)
    {
        rewardXML = xml;
        StartCoroutine(CoLoadedXML(xml));
    }
    
    IEnumerator CoLoadedXML(string xml)
    {
        TDSceneManager.instance.indicator.ShowIndicator (Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage);
        
        yield return StartCoroutine(xmlViewer.SetXml (xml));
        // Cleared only after SetXml finishes. This releases CoLoadXML and lets OnTapReward unblock
        // input.
        isWaiting = false; 
        Debug.Log("XMK :: HideIndicator");
        TDSceneManager.instance.indicator.HideIndicator();
    }
    
    #endregion XML(討伐報酬)関連
    
    #region （昼休み充実）討伐戦 戦闘関連

    /// <summary>
    /// Sends an attack on boss seqId with the chosen commandId. The wait can span several
    /// callbacks, because a point shortage keeps isWaiting set through the purchase dialog and a
    /// possible resend.
    /// </summary>
    IEnumerator CoRaidBattle (int seqId, int commandId)
    {
        isWaiting = true;
        ProtocolService.RaidBattleService service = new ProtocolService.RaidBattleService ();
        service.request.seqId = seqId;
        service.request.commandId = commandId;
        TDProtocolManager.AddProtocolListener (service.protocolId, gameObject, "OnReceiveRaidBattle");
        service.isUseDefaultStatusErrorHandler = false;
        TDProtocolManager.Request (service, IndicatorPosition.Center);
        while (isWaiting) {
            yield return 0;
        }
    }

    /// <summary>
    /// Copies the response status into battleStatus.attackStatus, which OnTapCommand reads after
    /// the wait. Success stores the battle data and releases the wait. PointShortage opens the
    /// purchase dialog with this service as data so it can be resent. Any other status shows a
    /// dialog whose close handler releases the wait.
    /// </summary>
    void OnReceiveRaidBattle (CommonProtocolEvent prt_event)
    {
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;

        Debug.Log ("OnReceiveRaidBattle");
        ProtocolService.RaidBattleService service = prt_event.protocolService as ProtocolService.RaidBattleService;
        
        TDRaidBattleStatus battleStatus = rd.battleStatus;
        battleStatus.attackStatus = (TDRaidBattleStatus.ProtocolStatus)service.response.status;
        switch (battleStatus.attackStatus) {
        case TDRaidBattleStatus.ProtocolStatus.Success:
            battleStatus.SetData (service);

            TDDataManager.instance.SetRaidBattleResponse (service);
            isWaiting = false;
            break;
        case TDRaidBattleStatus.ProtocolStatus.PointShortage:
            TDSceneManager.instance.BlockControl (false);
            // Input is unblocked for the dialog, and isWaiting stays set, so CoRaidBattle keeps
            // waiting until OnShortagePurchased decides.
            ShowPurchase (true, OnShortagePurchased, service);
            break;
        default:
            TDSceneManager.instance.ShowProtocolStatusDialog 
                ((int)service.resultCode, service.response.status,
                 "OnCloseRaidBattleProtocolStatusDialog", gameObject);
            break;
        }
    }

    /// <summary>
    /// Close handler for battle error dialogs. Afterwards OnTapCommand reads the stored
    /// attackStatus: Escaped and Killed refresh the list, other statuses only unblock input.
    /// </summary>
    void OnCloseRaidBattleProtocolStatusDialog (Dialog dialog)
    {
        isWaiting = false;       
    }

    /// <summary>
    /// Purchase dialog callback after a point shortage. Only a finished purchase whose data is the
    /// original RaidBattleService resends it, with OnReceiveRaidBattle registered again so the
    /// answer goes through the same switch. Otherwise isWaiting is cleared, and OnTapCommand finds
    /// PointShortage and takes its default branch.
    /// </summary>
    void OnShortagePurchased(S105_PurchaseDialog dialog)
    {
        Debug.Log("OnShortagePurchased:" + dialog.type + "/" + dialog.data);
        TDSceneManager.instance.BlockControl (true);
        bool isResend = false;
        if (dialog != null &&
            dialog.type == PurchaseType.PURCHASED &&
            dialog.data != null) {
            // 再送用のプロトコルがあった
            ProtocolService.RaidBattleService service = dialog.data as ProtocolService.RaidBattleService;
            
            if (service != null) {
                Debug.Log("RESEND REQUEST");
                // The resent service is the same object, so it keeps
                // isUseDefaultStatusErrorHandler false and the original seqId and commandId.
                TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnReceiveRaidBattle");
                TDProtocolManager.Request(service, IndicatorPosition.Center);
                isResend = true;
            }
        }
        if (!isResend) {
            isWaiting = false;
        }
    }
    
    /// <summary>
    /// Close handler shared by the status-error dialogs of most requests. It only releases the
    /// waiting coroutine, which then continues with the data it already had.
    /// </summary>
    void OnCloseStatusError ()

    {
        isWaiting = false;
    }

    #endregion 討伐戦 戦闘関連

    #region 同時撃破
    /// <summary>
    /// Starts the friend-kill flow only when raidData flags it. It is called on each entry to List
    /// and after a List reload.
    /// </summary>
    void IsKillByFriend ()
    {
        TDRaidData rd = TDDataManager.instance.raidData;
        if (rd.isKillByFriend) {
            StartCoroutine (CoFriendKill ());
        }
    }
    
    /// <summary>
    /// Shows the result of a boss defeated by a friend: enters Result, fetches the rewards, marks
    /// the battle as a win, and waits for the notice to close. Then it reverses the start-up
    /// animation and shows the reward window. The friend-kill flag and names are cleared before
    /// returning to List, because entering List calls IsKillByFriend and would otherwise start this
    /// flow again.
    /// </summary>
    IEnumerator CoFriendKill ()
    {
        // 結果フェーズ以降のタップを封じる
        yield return ChangePhase (RaidPhase.Result);
        TDRaidData rd = TDDataManager.instance.raidData;

        // CoRaidGetReward fills friendKilledBoss, friendKilledBossName and battleStatus, which the
        // alert and the reward window below read.
        yield return StartCoroutine (CoRaidGetReward ());

        // 友人の討伐完了報告OK
        isWaiting = true;
        TDRaidBattleStatus battleStatus = rd.battleStatus;
        battleStatus.battleResult = TDRaidBattleStatus.BattleResult.Win;
        // The isWaiting set above is cleared by OnCloseFriendKill when this alert closes.
        TDSceneManager.instance.ShowAlertDialog (DialogStyle.AlertDialog, "OnCloseFriendKill",
                                                 gameObject, 
                                                 rd.friendKilledBoss + "已成功討伐！", rd.friendKilledBossName, false);
        while (isWaiting) {
            yield return 0;
        }
        _list.SetActiveRecursively (false);
        TDSceneManager.instance.HideFooter();
        TDSceneManager.instance.BlockControl (true);
        yield return StartCoroutine (
            TDGameObjectUtility.CoPlayAnimation(
            animation,
            "RaidSceneStartUp",
            true,
            AnimationOrTween.Direction.Reverse));
        TDSceneManager.instance.BlockControl (false);
        // Passing true adds the entry, kill and MVP groups to the count rewards.
        yield return ShowResult(true);
        // 友人の討伐完了報告OK
        rd.isKillByFriend = false;
        rd.friendKilledBoss = String.Empty;
        rd.friendKilledBossName = String.Empty;

        yield return ChangePhase (RaidPhase.List);
        
        if (rd.isOutbreakRaidBoss) {
            yield return StartCoroutine (CoOutbreakRaidBoss ());
        }
    }

    /// <summary>
    /// Releases the wait in CoFriendKill once the notice is closed.
    /// </summary>
    void OnCloseFriendKill ()
    {
        TDRaidData rd = TDDataManager.instance.raidData;
        isWaiting = false;
    }
    #endregion 同時撃破

    #region 討伐報酬リクエスト(再開用)
    /// <summary>
    /// Requests the pending raid rewards. The friend-kill flow uses it to fill battleStatus and the
    /// friend and boss names.
    /// </summary>
    IEnumerator CoRaidGetReward ()
    {
        isWaiting = true;
        ProtocolService.RaidGetRewardsService service = new ProtocolService.RaidGetRewardsService ();
        TDProtocolManager.AddProtocolListener (service.protocolId, gameObject, "OnReceiveRaidGetReward");
        service.isUseDefaultStatusErrorHandler = false;
        TDProtocolManager.Request (service, IndicatorPosition.Center);
        while (isWaiting) {
            yield return 0;
        }
    }

    void OnReceiveRaidGetReward (CommonProtocolEvent prt_event)
    {
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;

        Debug.Log ("OnReceiveRaidGetReward");
        ProtocolService.RaidGetRewardsService service = prt_event.protocolService as ProtocolService.RaidGetRewardsService;
        if (service.response.status > 0) {
            TDSceneManager.instance.ShowProtocolStatusDialog 
                ((int)service.resultCode, service.response.status,
                 "OnCloseStatusError", gameObject);
            return;
        }
        
        // The names go into raidData for the alert and for CoShowResult, which falls back to
        // friendKilledBossName when battleStatus has no raidBoss.
        rd.friendKilledBoss = service.response.friendName;
        rd.friendKilledBossName = service.response.bossName;
        rd.battleStatus.SetData(service);
        TDDataManager.instance.SetRaidGetRewardResponse (service);
        isWaiting = false;
    }

    #endregion 討伐報酬リクエスト(再開用)

    #region 救援

    /// <summary>
    /// Sends a relief request for boss seqId. OnReceiveRelief marks the boss and shows a
    /// confirmation.
    /// </summary>
    IEnumerator CoRelief (int seqId)
    {        
        isWaiting = true;
        ProtocolService.RaidReliefRequestService service = new ProtocolService.RaidReliefRequestService ();
        service.request.seqId = seqId;
        TDProtocolManager.AddProtocolListener (service.protocolId, gameObject, "OnReceiveRelief");
        service.isUseDefaultStatusErrorHandler = false;
        TDProtocolManager.Request (service, IndicatorPosition.Center);
        while (isWaiting) {
            yield return 0;
        }
    }

    void OnReceiveRelief (CommonProtocolEvent prt_event)
    {
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;

        Debug.Log ("OnReceiveRelief");
        ProtocolService.RaidReliefRequestService service = prt_event.protocolService as ProtocolService.RaidReliefRequestService;
        
        // The boss is marked and the view refreshed before the status check, so the relief button
        // is disabled even when the server returns an error status.
        currentboss.isRelief = true;
        UpdateObjectActive ();
        if (service.response.status > 0) {
            TDSceneManager.instance.ShowProtocolStatusDialog 
                ((int)service.resultCode, service.response.status,
                 "OnCloseStatusError", gameObject);
            return;
        }
        // isWaiting is cleared before the confirmation alert opens, so OnTapRelief unblocks input
        // without waiting for the alert to close.
        isWaiting = false;
        TDSceneManager.instance.ShowAlertDialog (DialogStyle.AlertDialog,null, gameObject, "您已向好友發出救援申請", "救援申請", true);

    }
    #endregion 救援

    #region イベントタップ
    /// <summary>
    /// Each tab handler sets the title sprite's scale to the outer width and height of its new
    /// sprite before switching to it. Here the phase change comes first, and leaving List clears
    /// the boss grid before the log request starts.
    /// </summary>
    IEnumerator OnTapLog ()
    {
        TDSceneManager.instance.BlockControl (true);
        UIAtlas uat = _sprite_Menu_Title.atlas;
        float height = uat.GetSprite ("moji_raid_boss_info2").outer.height;
        float width = uat.GetSprite ("moji_raid_boss_info2").outer.width;
        _sprite_Menu_Title.transform.localScale = new Vector3 (width, height, 1);
        _sprite_Menu_Title.spriteName = "moji_raid_boss_info2";
        yield return ChangePhase (RaidPhase.Log);
        yield return StartCoroutine (CoGetLog (currentboss.seqId));
        TDSceneManager.instance.BlockControl (false);
    }

    IEnumerator OnTapShowList ()
    {
        TDSceneManager.instance.BlockControl (true);
        UIAtlas uat = _sprite_Menu_Title.atlas;
        float height = uat.GetSprite ("moji_raid_boss_list").outer.height;
        float width = uat.GetSprite ("moji_raid_boss_list").outer.width;
        _sprite_Menu_Title.transform.localScale = new Vector3 (width, height, 1);
        _sprite_Menu_Title.spriteName = "moji_raid_boss_list";
        yield return ChangePhase (RaidPhase.List);
        TDSceneManager.instance.BlockControl (false);
    }

    IEnumerator OnTapMemberRanking ()
    {
        TDSceneManager.instance.BlockControl (true);
        UIAtlas uat = _sprite_Menu_Title.atlas;
        float height = uat.GetSprite ("moji_raid_boss_mem").outer.height;
        float width = uat.GetSprite ("moji_raid_boss_mem").outer.width;
        
        _sprite_Menu_Title.transform.localScale = new Vector3 (width, height, 1);
        _sprite_Menu_Title.spriteName = "moji_raid_boss_mem";
        yield return ChangePhase (RaidPhase.MemberRanking);

        
        // Member ranking fetches are throttled: a request is sent only when the interval counter
        // is not running, and starting it begins a new interval. Inside an interval no request is
        // sent.
        if (!_memberRankingReloadInterval.isCounting) {
            _memberRankingReloadInterval.StartCounting ();
            yield return StartCoroutine (CoGetMemberRanking ());
        }
        TDSceneManager.instance.BlockControl (false);
    }

    IEnumerator OnTapTopTeamRanking ()
    {
        TDSceneManager.instance.BlockControl (true);
        UIAtlas uat = _sprite_Menu_Title.atlas;
        float height = uat.GetSprite ("moji_raid_boss_team").outer.height;
        float width = uat.GetSprite ("moji_raid_boss_team").outer.width;
        _sprite_Menu_Title.transform.localScale = new Vector3 (width, height, 1);
        _sprite_Menu_Title.spriteName = "moji_raid_boss_team";
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;
        yield return ChangePhase (RaidPhase.TeamRanking);
        // The top page covers ranks 1 to rankingCount, for example 1 to 10.
        yield return StartCoroutine (CoGetTeamRanking (1, rd.rankingCount));
        TDSceneManager.instance.BlockControl (false);
    }

    IEnumerator OnTapMyTeamRanking ()
    {
        TDSceneManager.instance.BlockControl (true);
        UIAtlas uat = _sprite_Menu_Title.atlas;
        float height = uat.GetSprite ("moji_raid_boss_team").outer.height;
        float width = uat.GetSprite ("moji_raid_boss_team").outer.width;
        _sprite_Menu_Title.transform.localScale = new Vector3 (width, height, 1);
        _sprite_Menu_Title.spriteName = "moji_raid_boss_team";
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;
        yield return ChangePhase (RaidPhase.TeamRanking);
        // Centres the page on the team's own sequence. With rankingCount 10 and teamRankSeq 23,
        // half is 5 and the range is 18 to 28. With teamRankSeq 3 the start would be -2, so the
        // range becomes 1 to 10.
        int half = rd.rankingCount / 2;
        int minSeq = rd.teamRankSeq - half;
        int maxSeq = rd.teamRankSeq + half;
        if (minSeq < 1) {
            minSeq = 1;
            maxSeq = rd.rankingCount;
        }
        
        yield return StartCoroutine (CoGetTeamRanking (minSeq, maxSeq));
        TDSceneManager.instance.BlockControl (false);
    }

    /// <summary>
    /// Previous page, started by a right swipe or by any other caller. It first waits out a request
    /// in progress, then asks for the rankingCount ranks ending just before currentMin. With
    /// rankingCount 10, currentMin 26 gives 16 to 25; currentMin 5 would give -5, so the range
    /// becomes 1 to 10.
    /// </summary>
    public IEnumerator GetPrevTeamRanking ()
    {
        Debug.Log("GetPrevTeamRanking");
        while (isWaiting) {
            yield return 0;
        }
        
        TDSceneManager.instance.BlockControl (true);
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;
        int minSeq = currentMin - rd.rankingCount;
        int maxSeq = currentMin - 1;
        if (minSeq < 1) {
            minSeq = 1;
            maxSeq = rd.rankingCount;
        }
        yield return StartCoroutine (CoGetTeamRanking (minSeq, maxSeq));
        TDSceneManager.instance.BlockControl (false);
    }

    /// <summary>
    /// Next page, starting just after currentMax. With rankingCount 10, teamRankCnt 35 and
    /// currentMax 28, the range 29 to 38 runs past the end, so it is moved to the last full page,
    /// 26 to 35. With teamRankCnt 0 or less the range is not moved.
    /// </summary>
    public IEnumerator GetNextTeamRanking ()
    {
        Debug.Log("GetNextTeamRanking");
        while (isWaiting) {
            yield return 0;
        }
        TDSceneManager.instance.BlockControl (true);
        TDDataManager dm = TDDataManager.instance;
        TDRaidData rd = dm.raidData;
        int minSeq = currentMax + 1;
        int maxSeq = currentMax + rd.rankingCount;
        Debug.Log("teamRankCnt" + rd.teamRankCnt);
        if (rd.teamRankCnt > 0 && maxSeq >= rd.teamRankCnt) {
            minSeq = rd.teamRankCnt - rd.rankingCount + 1;
            maxSeq = rd.teamRankCnt;
        }
        yield return StartCoroutine (CoGetTeamRanking (minSeq, maxSeq));
        TDSceneManager.instance.BlockControl (false);
    }

    IEnumerator OnTapReward ()
    {
        TDSceneManager.instance.BlockControl (true);
        UIAtlas uat = _sprite_Menu_Title.atlas;
        float height = uat.GetSprite ("moji_raid_boss_resalt").outer.height;
        float width = uat.GetSprite ("moji_raid_boss_resalt").outer.width;
        _sprite_Menu_Title.transform.localScale = new Vector3 (width, height, 1);
        _sprite_Menu_Title.spriteName = "moji_raid_boss_resalt";
        // The reward page loads its content by script name through CoLoadXML, and input stays
        // blocked until xmlViewer has taken the text.
        yield return ChangePhase (RaidPhase.Reward);
        // 直で読まなくなったので、XML取得
        yield return StartCoroutine (CoLoadXML ("RaidReward"));
        TDSceneManager.instance.BlockControl (false);
    }

    /// <summary>
    /// Setting needs no request: entering the phase makes UpdateObjectActive set both sliders from
    /// dm.optionSetting. The returned coroutine is not waited on here.
    /// </summary>
    void OnTapSetting ()
    {
        UIAtlas uat = _sprite_Menu_Title.atlas;
        float height = uat.GetSprite ("moji_raid_boss_setting").outer.height;
        float width = uat.GetSprite ("moji_raid_boss_setting").outer.width;
        _sprite_Menu_Title.transform.localScale = new Vector3 (width, height, 1);
        _sprite_Menu_Title.spriteName = "moji_raid_boss_setting";
        ChangePhase (RaidPhase.Setting);
    }
    
    /// <summary>
    /// Input stays blocked until the relief response, or the close of its error dialog, releases
    /// isWaiting.
    /// </summary>
    IEnumerator OnTapRelief ()
    {
        TDSceneManager.instance.BlockControl (true);
        yield return StartCoroutine (CoRelief (currentboss.seqId));
        TDSceneManager.instance.BlockControl (false);
    }
    
    /// <summary>
    /// Attacks currentboss with the tapped command, then branches on the stored attackStatus once
    /// CoRaidBattle returns. Success reverses the start-up animation and loads the battle. Escaped
    /// or Killed refetches the info and goes back to List. Any other status only unblocks input.
    /// </summary>
    IEnumerator OnTapCommand (ProtocolStruct.RaidCommand command)
    {
        TDSceneManager.instance.BlockControl (true);
        TDRaidData rd = TDDataManager.instance.raidData;
        // A first attack (id 0) adds a new first-attack command to rd.commands, which UpdateInfos
        // walks the next time it builds the command buttons.
        if (command.id == 0) {
            ProtocolStruct.RaidCommand firstAttackCommand = new ProtocolStruct.RaidCommand();
            firstAttackCommand.name = "初次攻擊!";
            firstAttackCommand.detail = "討伐點數消費無";
            firstAttackCommand.usePoint = 0;
            firstAttackCommand.id = 0;
            rd.commands.Add ( firstAttackCommand );
        }
        // The skip button is labelled and disabled before the battle request; CoLoadRaidBattle
        // enables it once loading is under way.
        _loadingSkipButton.label.text = "讀取跳過\n顯示結果";
        _loadingSkipButton.isEnabled = false;
        yield return StartCoroutine (CoRaidBattle (currentboss.seqId, command.id));
        switch (rd.battleStatus.attackStatus) {
        case TDRaidBattleStatus.ProtocolStatus.Success:
                _detail.SetActiveRecursively (false);
                TDSceneManager.instance.BlockControl (true);
                yield return StartCoroutine (
                    TDGameObjectUtility.CoPlayAnimation (
                        animation,
                        "RaidSceneStartUp",
                        true,
                        AnimationOrTween.Direction.Reverse));
                TDSceneManager.instance.BlockControl (false);
                yield return ChangePhase (RaidPhase.BattleLoad);
                TDSceneManager.instance.BlockControl (false);
                yield return StartCoroutine (CoLoadRaidBattle ());
            break;
            
        case TDRaidBattleStatus.ProtocolStatus.Escaped:
        case TDRaidBattleStatus.ProtocolStatus.Killed:
            yield return StartCoroutine (CoGetInfo ());
            yield return ChangePhase (RaidPhase.List);
            TDSceneManager.instance.BlockControl (false);
            break;
        default:
            TDSceneManager.instance.BlockControl (false);
            break;
        }
    }

    IEnumerator OnTapApplySetting ()
    {
        TDSceneManager.instance.BlockControl (true);
        // IsRight() true on a slider is passed as notify on, so CoOptionUpdate leaves that opt-out
        // bit clear.
        yield return StartCoroutine (CoOptionUpdate (escapeSlider.IsRight(), reliefSlider.IsRight()));
        TDSceneManager.instance.BlockControl (false);
    }
    #endregion イベントタップ

    #region Boss選択
    /// <summary>
    /// Called when a boss is chosen: stores it as currentboss, fills the detail panel and enters
    /// Detail. There, UpdateObjectActive reads the boss for the relief and first-attack buttons.
    /// </summary>
    public void OnSelectRaidBoss (TDRaidBoss bossData)
    {
        UIAtlas uat = _sprite_Menu_Title.atlas;
        float height = uat.GetSprite ("moji_raid_boss_info").outer.height;
        float width = uat.GetSprite ("moji_raid_boss_info").outer.width;
        _sprite_Menu_Title.transform.localScale = new Vector3 (width, height, 1);
        _sprite_Menu_Title.spriteName = "moji_raid_boss_info";
        currentboss = bossData;
        _bossDetail.SetData (currentboss);
        ChangePhase (RaidPhase.Detail);
    }
    #endregion Boss選択

    #region GEM購入
    /// <summary>
    /// Opens the purchase dialog with no shortage mark, no callback and no data.
    /// </summary>
    void ShowPurchase ()
    {
        ShowPurchase (false, null, null);
    }
    
    /// <summary>
    /// Opens the point purchase dialog with a slide animation. The shortage mark, the callback and
    /// the data go to the dialog, so OnShortagePurchased can get back the battle request that
    /// failed.
    /// </summary>
    void ShowPurchase (bool isShortage, S105_PurchaseDialog.OnPurchased purchased, object data)
    {
        Animation anim = _purchaseDialog.GetComponent<Animation> ();
        _purchaseDialog.data = data;
        _purchaseDialog.onPurchased = purchased;
        _purchaseDialog.isShortage = isShortage;
        _purchaseDialog.type = PurchaseType.RAID_POINT_HEAL;
        // The dialog is enabled before the animation plays in reverse, and disabled after a
        // forward play.
        TDActiveAnimation.Play (anim,
                                "S104_Card_Slide",
                                AnimationOrTween.Direction.Reverse,
                                AnimationOrTween.EnableCondition.EnableThenPlay,
                                AnimationOrTween.DisableCondition.DisableAfterForward);


    }

    
    #endregion GEM購入

    #region 再接続
    /// <summary>
    /// Refetches what the current phase shows. List refetches the info and checks for a friend
    /// kill, and Log and MemberRanking refetch their lists, here without the member interval check.
    /// TeamRanking refetches the current page with isCheckChange false. Other phases only block and
    /// unblock input.
    /// </summary>
    IEnumerator OnTapReload ()
    {
        TDSceneManager.instance.BlockControl (true);
        switch (_phase) {
        case RaidPhase.List:
            yield return StartCoroutine (CoGetInfo ());
            IsKillByFriend ();
            break;
        case RaidPhase.Log:
            yield return StartCoroutine (CoGetLog (currentboss.seqId));
            break;
        case RaidPhase.MemberRanking:
            yield return StartCoroutine (CoGetMemberRanking ());
            break;
        case RaidPhase.TeamRanking:
            yield return StartCoroutine (CoGetTeamRanking (currentMin, currentMax, false));
            break;
        default:
            break;
        }
        TDSceneManager.instance.BlockControl (false);
    }
    #endregion 再接続

    #region PHASE関連
    
    /// <summary>
    /// Starts a phase change only when the phase differs and returns its Coroutine so callers can
    /// yield on it. For the same phase it logs and returns null, which a yield treats as a
    /// one-frame wait.
    /// </summary>
    Coroutine ChangePhase (RaidPhase newPhase)
    {
        if (_phase != newPhase) {
            return StartCoroutine (CoChangePhase (newPhase));
        } else {
            Debug.Log ("すでに" + _phase + "のため取り消し");
        }
        return null;
    }

    /// <summary>
    /// _phase is set and the panels switched before the old phase is cleaned up, so
    /// UpdateObjectActive already sees the new phase. Leaving Result also plays the start-up
    /// animation forward and brings back the footer. Entering List ends with the friend-kill check.
    /// </summary>
    IEnumerator CoChangePhase (RaidPhase newPhase)
    {
        Debug.Log ("ChangePhase:" + newPhase.ToString ());
        RaidPhase oldPhase = _phase;
        _phase = newPhase;
        
        UpdateObjectActive ();

        // 過去のをクリア用
        switch (oldPhase) {
        case RaidPhase.None:
            break;
        case RaidPhase.List:
            _bossContainer.Clear();
            break;
        case RaidPhase.Detail:
            break;
        case RaidPhase.Log:
            logContainer.Clear();
            break;
        case RaidPhase.MemberRanking:
            memberContainer.Clear(); 
            break;
        case RaidPhase.TeamRanking:
            // Set to -1 so the next team ranking request is not treated as unchanged.
            currentMax = -1;
            currentMin = -1;
            teamContainer.Clear(); 
            break;
        case RaidPhase.Reward:
            break;
        case RaidPhase.Setting:
            break;
        case RaidPhase.BattleLoad:
            break;
        case RaidPhase.Battle:
            break;
        case RaidPhase.Result:
            TDSceneManager.instance.BlockControl (true);
            yield return StartCoroutine (
                TDGameObjectUtility.CoPlayAnimation(
                animation,
                "RaidSceneStartUp",
                true,
                AnimationOrTween.Direction.Forward));
            TDSceneManager.instance.BlockControl (false);
            TDSceneManager.instance.ShowFooter();
            break;
        default:
            break;
        }
        if (_phase == RaidPhase.List) {
            IsKillByFriend ();
        }
    }

    /// <summary>
    /// Back navigation: List leaves for the my-page scene, and Detail drops the selected boss and
    /// returns to List. Sub pages return to Detail while a boss is selected, else to List. None and
    /// the battle phases do nothing.
    /// </summary>
    void OnTapReturn ()
    {
        switch (_phase) {
        case RaidPhase.None:
            break;
        case RaidPhase.List:
            TDSceneManager.instance.ChangeScene (TDSceneId.S102_MyPage);
            break;
        case RaidPhase.Detail:
            currentboss = null;
            ChangePhase (RaidPhase.List);
            break;
        case RaidPhase.Log:
        case RaidPhase.MemberRanking:
        case RaidPhase.TeamRanking:
        case RaidPhase.Reward:
        case RaidPhase.Setting:
            if (currentboss == null) {
                ChangePhase (RaidPhase.List);
            } else {
                ChangePhase (RaidPhase.Detail);
            }
            break;
        case RaidPhase.BattleLoad:
            break;
        case RaidPhase.Battle:
            break;
        case RaidPhase.Result:
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Hides every content panel and enables every tab button, then turns on the header, command
    /// bar and panel of the current phase and disables that phase's own tab. Battle phases hide the
    /// header and command bar instead.
    /// </summary>
    void UpdateObjectActive ()
    {
        TDRaidData rd = TDDataManager.instance.raidData;
        _list.SetActiveRecursively (false);
        _detail.SetActiveRecursively (false);
        _log.SetActiveRecursively (false);
        _member.SetActiveRecursively (false);
        _team.SetActiveRecursively (false);
        _reward.SetActiveRecursively (false);
        _setting.SetActiveRecursively (false);
        _battleload.SetActiveRecursively (false);
        _battle.SetActiveRecursively (false);
        _result.SetActiveRecursively (false);
        _listButton.isEnabled = true;
        _memberRankingButton.isEnabled = true;
        _teamRankingButton.isEnabled = true;
        _rewardButton.isEnabled = true;
        _settingButton.isEnabled = true;

        switch (_phase) {
        case RaidPhase.None:
            break;
        case RaidPhase.List:
            _header.SetActiveRecursively (true);
            _command.SetActiveRecursively (true);
            _list.SetActiveRecursively (true);
            _listButton.isEnabled = false;
            // Showing the list rebuilds the boss grid and command buttons from raidData each time.
            UpdateInfos ();

            break;
        case RaidPhase.Detail:
            _header.SetActiveRecursively (true);
            _command.SetActiveRecursively (true);
            _detail.SetActiveRecursively (true);
            if (currentboss != null) {
                // A boss with a non-empty friendName gets no relief button. Otherwise the button
                // stays enabled until a relief request has marked the boss.
                if (currentboss.friendName.Length > 0) {
                    // 救援されたやつか
                    _reliefButton.gameObject.SetActiveRecursively (false);
                } else {
                    _reliefButton.button.isEnabled = !currentboss.isRelief;
                }
            }
            // The command table and the first-attack button exclude each other: before the first
            // attack only the first-attack button shows.
            _commandTable.gameObject.SetActiveRecursively (currentboss.isFirstAttack);
            _firstAttackButton.gameObject.SetActiveRecursively (!currentboss.isFirstAttack);
            break;
        case RaidPhase.Log:
            _header.SetActiveRecursively (true);
            _command.SetActiveRecursively (true);
            _log.SetActiveRecursively (true);
            _noLogLabel.gameObject.SetActiveRecursively (false);
            break;
        case RaidPhase.MemberRanking:
            _header.SetActiveRecursively (true);
            _command.SetActiveRecursively (true);
            _member.SetActiveRecursively (true);
            _memberRankingButton.isEnabled = false;
            break;
        case RaidPhase.TeamRanking:
            _header.SetActiveRecursively (true);
            _command.SetActiveRecursively (true);
            _team.SetActiveRecursively (true);
            _teamRankingButton.isEnabled = false;
            break;
        case RaidPhase.Reward:
            _header.SetActiveRecursively (true);
            _command.SetActiveRecursively (true);
            _reward.SetActiveRecursively (true);
            _rewardButton.isEnabled = false;
            xmlViewer.resetActiveNow = true;
            xmlViewer.repositionNow = true;
            break;
        case RaidPhase.Setting:
            _header.SetActiveRecursively (true);
            _command.SetActiveRecursively (true);
            _setting.SetActiveRecursively (true);
            _settingButton.isEnabled = false;  
            
            // Sliders mirror the opt-out bits: a set bit puts the slider at 0 and a clear bit at
            // 1.
            ProtocolService.OptionUpdateSettingsService.OptionSetting option = TDDataManager.instance.optionSetting;
            if ((option & 
                ProtocolService.OptionUpdateSettingsService.OptionSetting.isNotNotifyRaidEscape) == 
                ProtocolService.OptionUpdateSettingsService.OptionSetting.isNotNotifyRaidEscape) {
                escapeSlider.sliderValue = 0;
            } else {
                escapeSlider.sliderValue = 1;
            }
            if ((option & 
                ProtocolService.OptionUpdateSettingsService.OptionSetting.isNotNotifyRaidRelief) == 
                ProtocolService.OptionUpdateSettingsService.OptionSetting.isNotNotifyRaidRelief) {
                reliefSlider.sliderValue = 0;
            } else {
                reliefSlider.sliderValue = 1;

            }
            break;
        case RaidPhase.BattleLoad:
            _header.SetActiveRecursively (false);
            _command.SetActiveRecursively (false);
            _battleload.SetActiveRecursively (true);
            break;
        case RaidPhase.Battle:
            _header.SetActiveRecursively (false);
            _command.SetActiveRecursively (false);
            _battle.SetActiveRecursively (true);
            break;
        case RaidPhase.Result:
            _header.SetActiveRecursively (false);
            _command.SetActiveRecursively (false);
            _result.SetActiveRecursively (true);
            break;
        default:
            break;
        }
        // The present icon is updated only while the header is active, and it is hidden when
        // numPresent is 0.
        if (_header.active) {
            // プレゼントのアイコンの存在を表示
            if (rd.numPresent > 0) {
                presentIcon.gameObject.SetActiveRecursively(true);
                presentIcon.num = rd.numPresent;
            } else {
                presentIcon.gameObject.SetActiveRecursively(false);
            }
        }
    }
    #endregion PHASE関連

    #region スワイプ処理
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable ties swipe handling to the object being
    /// enabled, so the static event keeps no handler after the object is disabled.
    /// </summary>
    void OnEnable()
    {
        FingerGestures.OnFingerSwipe +=FingerGestures_OnFingerSwipe;
    }
    
    void OnDisable()
    {
        FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;
    }

    /// <summary>
    /// Swipes only page the team ranking: left goes to the next page and right to the previous.
    /// Each works only while its button is enabled, which reflects the limits CoGetTeamRanking set.
    /// </summary>
    void FingerGestures_OnFingerSwipe (int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
        if (_phase == RaidPhase.TeamRanking) {
            if (direction == FingerGestures.SwipeDirection.Left) {
                if (_rankingNextButton.isEnabled) {
                    StartCoroutine(GetNextTeamRanking());
                }
            } else if (direction == FingerGestures.SwipeDirection.Right) {
                if (_rankingPrevButton.isEnabled) {
                    StartCoroutine(GetPrevTeamRanking());
                }
            }
        }
    }
    #endregion 

    #region 戦闘シーン
    /// <summary>
    /// Loads what the battle playback needs behind a progress indicator: unit cards and instances,
    /// the boss unit, effect instances and the stage background. Progress rises by 0.04 per unit,
    /// 0.2 for the boss and 0.3 spread over the effects, then is set to 1.0. A skip cuts loading
    /// short at the stage checks, and the result window then opens without playback.
    /// </summary>
    IEnumerator CoLoadRaidBattle ()
    {
        TDSoundManager.Instance.SetBGM (TDSoundManager.BGM_WinAndResult,
                                        _ac_win);
        TDSceneManager.instance.HideFooter();
        {
            Indicator indi = TDSceneManager.instance.indicator;
            yield return indi.ShowIndicator (Indicator.Mode.Loading, 
                                             IndicatorPosition.Center, IndicatorProgressType.Percentage, true);

            // Input is unblocked during loading so the skip button and the navigation character
            // can be tapped.
            TDSceneManager.instance.BlockControl (false);

            yield return StartCoroutine (StartLoading ());
            isWaiting = true;
            // Reset after StartLoading, so each battle's loading starts with no skip.
            isSkipLoading = false;

            TDRaidData rd = TDDataManager.instance.raidData;
            TDRaidBattleStatus rbs = rd.battleStatus;
            
            // Links the selected boss to the battle status, and the next line rebuilds its hp from
            // the response; for example, remaining hp 700 and totalDamage 300 give 1000.
            rbs.raidBoss = currentboss;
            // HPの数値が違う場合があるので通信のデータで上書き
            rbs.raidBoss.hp = rbs.raidDirection.hp + rbs.raidDirection.totalDamage;
            _loadingSkipButton.label.text = "讀取跳過\n顯示結果";
            _loadingSkipButton.isEnabled = true;
            TDUnitManager um = TDUnitManager.instance;
            if (!isSkipLoading) {
                // Counts how many cards use each unitId while loading every card through
                // raidBattlePlayer; three cards with unitId 5 give a count of 3 for 5.
                Dictionary<int, int> loadCountList = new Dictionary<int, int> ();
                foreach ( TDRaidUnit ru in  rbs.units) {
                    int unitId = ru.cardData.unitId;
                    if (loadCountList.ContainsKey (unitId)) {
                        loadCountList [unitId]++;
                    } else {
                        loadCountList.Add (unitId, 1);
                    }
                    yield return raidBattlePlayer.LoadCard(  ru.cardData );
                }
                foreach ( TDRaidUnit ru in rbs.units) {
                    if (isSkipLoading) {
                        break;
                    } 
                    int unitId = ru.cardData.unitId;
                    // A unit is loaded only while the manager holds fewer instances of that unitId
                    // than the battle needs, so existing instances are reused.
                    if (um.GeCreatedCount (unitId) < loadCountList [unitId]) {
                        yield return StartCoroutine (um.LoadUnit (ru.cardData.unitId, true));
                    }
                    indi.progress += 0.04f;
                }
            }

            // ボス側の処理
            if (!isSkipLoading) {
                int raidBossUnitId = rbs.raidBoss.unitId;
                // The boss unit is loaded only when no instance of it exists yet.
                if (um.GeCreatedCount (raidBossUnitId) <= 0) {
                    yield return StartCoroutine (um.LoadUnit (raidBossUnitId, true));
                }
                raidBattlePlayer.raidBossUnitId = raidBossUnitId;
                indi.progress += 0.2f;
            }

            // 今回のバトルで発生するエフェクトをピックアップ
            if (!isSkipLoading) {
                TDEffectManager em = TDEffectManager.instance;
                // The list repeats each id once per instance needed: 5 summon, 10 each of dead,
                // skill, damage and heal, plus one per unit. That unit entry is the skill
                // attribute effect when the card has a normal skill, or the physical attack effect
                // when its attack type is not a heal.
                List<EffectId> effects = new List<EffectId>();
                // 登場
                AddEffect(ref effects,EffectId.E00001SummonUnit,5);
                // 倒される
                AddEffect(ref effects,EffectId.E00002DeadUnit,10);
                // スキル
                AddEffect(ref effects,EffectId.E00021Skill,10);
                // ダメージ
                AddEffect(ref effects,EffectId.E00012Damage,10);
                // 回復
                AddEffect(ref effects,EffectId.E00013Heal,10);
                foreach ( TDRaidUnit ru in rbs.units) {
                    TDCardData cardData = ru.cardData;
                    if (cardData.normalSkId > 0) {
                        SkillMap sm = SkillMap.GetSkill (cardData.normalSkId);
                        if (sm!=null) {
                            AddEffect(ref effects, TDEffectData.GetAttackEffectIdFromAttribute((Attribute)sm.attribute), 1);
                        }
                    } else {
                        AtkTypeDetail detail = TDCardUtility.GetAtkTypeDetail((AtkType)cardData.atkType);
                        if (!detail.isHeal) {
                            // 物理攻撃
                            AddEffect(ref effects,EffectId.E00011Attack,1);
                        }
                    }
                }
                // The 45 fixed entries keep the count above zero; for example, 45 plus 5 unit
                // entries give 0.3 / 50 = 0.006 per entry.
                float prg = 0.3f / effects.Count;
                // Counts per effect id, as was done for units, so that each id is loaded only up
                // to the number of copies the list holds.
                Dictionary<int, int> loadCountList = new Dictionary<int, int> ();
                foreach ( EffectId id in effects) {
                    if (loadCountList.ContainsKey ((int)id)) {
                        loadCountList [(int)id]++;
                    } else {
                        loadCountList.Add ((int)id, 1);
                    }
                }

                foreach ( EffectId id in effects) {
                    if (isSkipLoading) {
                        break;
                    } 
                    // An effect is loaded only while fewer instances exist than the list asks for.
                    if (em.GeCreatedCount ((int)id) < loadCountList [(int)id]) {
                        yield return em.LoadEffect ((int)id, true);
                    }
                    indi.progress += prg;
                }
            }

            // The background is loaded on both the skip and the normal path.
            yield return StartCoroutine(CoLoadbackgroud());

            indi.progress = 1.0f;
            isWaiting = false;

            _loadingSkipButton.isEnabled = false;
            yield return StartCoroutine (EndLoading ());
            indi.HideIndicator ();

            // スキップ受付モードだった場合は、即結果表示モード
            if (isSkipLoading) {
                // Skip path: there is no playback, so the result shows directly. A Win refreshes
                // currentboss from the boss list by seqId and returns to Detail; anything else
                // returns to List.
                yield return ChangePhase (RaidPhase.Result);
                yield return ShowResult(true);
                // 誰かに殺されるか、逃げきられた時にここに来る
                if (TDDataManager.instance.raidData.battleStatus.battleResult == TDRaidBattleStatus.BattleResult.Win) {
                    TDDataManager dm = TDDataManager.instance;
                    TDRaidBoss[] raidbosslist = dm.raidData.bosses.ToArray ();
                    // 個人のハイスコアなどの情報を入れ替える
                    for (int i=0; i<raidbosslist.Length; i++) {
                        if (currentboss.seqId == raidbosslist [i].seqId) {
                            currentboss = raidbosslist [i];
                        }
                    }
                    _bossDetail.SetData (currentboss);
                    yield return ChangePhase (RaidPhase.Detail);
                } else {
                    yield return ChangePhase (RaidPhase.List);
                }
                // 同時撃破チェック
                if (rd.isOutbreakRaidBoss) {
                    yield return StartCoroutine (CoOutbreakRaidBoss ());
                }
            } else {
                // Normal path: Battle shows the battle panel, and CoShowBattle plays the battle.
                yield return ChangePhase (RaidPhase.Battle);
                ShowBattle ();
            }
        }

    }
    /// <summary>
    /// Appends id count times; for example, count 10 adds ten copies.
    /// </summary>
    void AddEffect (ref List<EffectId> list, EffectId id, int count)
    {
        for (int i = 0; i < count; i++) {
            list.Add (id);
        }
    }
    /// <summary>
    /// Skip button handler: marks the skip, disables the button, and detaches the navigation
    /// character's touch and voice in the same way as EndLoading.
    /// </summary>
    void OnTapSkipLoading ()
    {
        _loadingSkipButton.label.text = "讀取中\n點擊可跳過";
        _loadingSkipButton.isEnabled = false;
        isSkipLoading = true;
        if (NaviCharacter.main != null) {
            NaviCharacter navi = NaviCharacter.main;
            CommonTouch touch = navi.GetComponent<CommonTouch> ();
            touch.enabled = false;
            touch.onDownEvent -= OnDown;
            navi.collider.enabled = false;
            TDSoundManager.Instance.StopVoice ();
        }
    }

    // ロード中演出
    IEnumerator StartLoading ()
    {
        // ナビ召喚
        if (NaviCharacter.main != null) {
            // Brings the navigation character in from the right edge and waits until it stops
            // moving. It then plays one voice picked at random from the list and enables touch so
            // OnDown can answer taps during loading.
            NaviCharacter navi = NaviCharacter.main;
            navi.HideBalloon (false);
            navi.HideCharacter (NaviCharacter.Position.RightOut, false);
            navi.ShowCharacter (NaviCharacter.Position.Right);
            while (navi.isMoving) {
                yield return 0;
            }
            List<int> loadingVoice = new List<int>();
            TDAffiliationCode affiliation = (TDAffiliationCode)TDDataManager.instance.userData.affiliation;
            int gradeId = TDDataManager.instance.userData.gradeId;
            // 宣戦布告
            loadingVoice.Add(11201);
            loadingVoice.Add(11202);
            loadingVoice.Add(11203);
            loadingVoice.Add(11204);
            loadingVoice.Add(11205);
            loadingVoice.Add(11206);
            loadingVoice.Add(11207);
            loadingVoice.Add(11208);
            loadingVoice.Add(11209);
            loadingVoice.Add(11210);
            loadingVoice.Add(11211);
            loadingVoice.Add(11212);
            loadingVoice.Add(11213);
            loadingVoice.Add(11214);
            loadingVoice.Add(11215);
            loadingVoice.Add(11216);
            loadingVoice.Add(11217);
            loadingVoice.Add(11218);
            loadingVoice.Add(11219);
            loadingVoice.Add(11220);
            loadingVoice.Add(11221);
            loadingVoice.Add(11222);
            loadingVoice.Add(11223);
            loadingVoice.Add(11224);
            loadingVoice.Add(11225);
            loadingVoice.Add(11226);
            loadingVoice.Add(11227);
            loadingVoice.Add(11228);
            loadingVoice.Add(11229);
            loadingVoice.Add(11230);
            // Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1
            // can be picked.
            navi.PlayVoice (loadingVoice[UnityEngine.Random.Range(0,loadingVoice.Count)], null, null);
            CommonTouch touch = navi.GetComponent<CommonTouch> ();
            touch.enabled = true;
            touch.onDownEvent += OnDown;
            navi.collider.enabled = true;
        }
    }

    /// <summary>
    /// Undoes StartLoading: detaches OnDown and stops the voice. It waits until no voice is
    /// loading, talking or playing before hiding the character.
    /// </summary>
    IEnumerator EndLoading ()
    {
        // ナビ送還
        if (NaviCharacter.main != null) {
            NaviCharacter navi = NaviCharacter.main;
            CommonTouch touch = navi.GetComponent<CommonTouch> ();
            touch.enabled = false;
            touch.onDownEvent -= OnDown;
            navi.collider.enabled = false;
            TDSoundManager.Instance.StopVoice ();
            while (navi.isLoadingVoice || navi.isTalking || TDSoundManager.Instance.IsPlayingVoice())
            {
                yield return 0;
            }
            navi.HideBalloon (false);
            navi.HideCharacter (NaviCharacter.Position.None, true);
        }
    }

    /// <summary>
    /// Plays a random voice, chosen by the player's grade class, when the navigation character is
    /// tapped. Taps are ignored while the skip button is disabled or a voice is loading or playing.
    /// </summary>
    void OnDown (CommonTouchEvent ev)
    {
        // ロード中やしゃべってるなら帰る
        if (!_loadingSkipButton.isEnabled) {
            return;
        }
        if (NaviCharacter.main != null) {
            NaviCharacter navi = NaviCharacter.main;
            CommonTouch touch = navi.GetComponent<CommonTouch> ();
            if (navi.isLoadingVoice || navi.isTalking || TDSoundManager.Instance.IsPlayingVoice()) {
                return;
            }

            int voiceId = 0;
            TDGrade.ClassId classId = TDGrade.GetClassId (TDDataManager.instance.userData.gradeId);
            switch (classId) {
            case TDGrade.ClassId.A:
            case TDGrade.ClassId.S:
                // The upper bound is excluded, so this range picks one of 10201 to 10210.
                voiceId = UnityEngine.Random.Range (10201, 10211);
                break;
            case TDGrade.ClassId.B:
                voiceId = UnityEngine.Random.Range (10301, 10313);
                break;
            case TDGrade.ClassId.C:
                voiceId = UnityEngine.Random.Range (10401, 10414);
                break;
            case TDGrade.ClassId.D:
            case TDGrade.ClassId.None:
                voiceId = UnityEngine.Random.Range (10501, 10514);
                break;
            }
            // A class outside the listed cases leaves voiceId at 0, and no voice plays.
            if (voiceId != 0) {
                navi.PlayVoice (voiceId, null, null);
            }
        }
    }

    void ShowBattle ()
    {
        StartCoroutine (CoShowBattle ());
    }

    /// <summary>
    /// Plays the battle, stops the boss-quest BGM if it is the current track, unloads the battle
    /// player and shows the result window with battle rewards. A Win then returns to Detail with
    /// currentboss refreshed from the boss list. Anything else returns to List with no boss
    /// selected. An outbreak flagged meanwhile is shown last.
    /// </summary>
    IEnumerator CoShowBattle ()
    {
        yield return raidBattlePlayer.PlayBattle ();

        TDDataManager dataManager = TDDataManager.instance;
        string questBGMName = TDSoundManager.GetBGMFileName(TDSoundManager.BGM_BossQuest);
        if (TDSoundManager.Instance.currentBGM == questBGMName) {
            TDSoundManager.Instance.StopBGM (true,2.0f);
            yield return new WaitForSeconds (1.0f);
        }
        raidBattlePlayer.Unload();
        yield return ChangePhase (RaidPhase.Result);
        // 結果
        yield return ShowResult(true);

        // 誰かに殺されるか、逃げきられた時にここに来る
        if (TDDataManager.instance.raidData.battleStatus.battleResult == TDRaidBattleStatus.BattleResult.Win) {
            TDDataManager dm = TDDataManager.instance;
            TDRaidBoss[] raidbosslist = dm.raidData.bosses.ToArray ();
            // 個人のハイスコアなどの情報を入れ替える
            for (int i=0; i<raidbosslist.Length; i++) {
                if (currentboss.seqId == raidbosslist [i].seqId) {
                    currentboss = raidbosslist [i];
                }
            }
            _bossDetail.SetData (currentboss);
            yield return ChangePhase (RaidPhase.Detail);
        } else {
            currentboss = null;
            yield return ChangePhase (RaidPhase.List);
        }
        // 同時撃破チェック
        TDRaidData rd = dataManager.raidData;
        if (rd.isOutbreakRaidBoss) {
            yield return StartCoroutine (CoOutbreakRaidBoss ());
        }
    }
    
    /// <summary>
    /// Returns the started coroutine so callers can yield until the reward window has closed.
    /// </summary>
    Coroutine ShowResult (bool isShowBattleReward)
    {
        return  StartCoroutine (CoShowResult (isShowBattleReward));
    }

    /// <summary>
    /// Shows the reward window after a battle or a friend kill. Rewards are grouped by category,
    /// and empty groups are left out. With isShowBattleReward the entry, kill and MVP groups are
    /// added. The count group is added whenever it has items and countRewardCount is above 0. After
    /// the window closes, the boss and result BGM are unloaded and the main BGM restarts.
    /// </summary>
    IEnumerator CoShowResult (bool isShowBattleReward)
    {
        yield return TDSceneManager.instance.ShowBackground (1.0f);
        TDQuestManager qm = TDQuestManager.instance;
        qm.CameraDeactive();
        {
            TDRaidData rd = TDDataManager.instance.raidData;
            TDRaidBattleStatus rbs = rd.battleStatus;
            // When raidBattlePlayer.raidResultBGM is set, no music change happens here and the
            // flag is only reset. Otherwise the BGM stops and, after 0.5 s, a Win starts the
            // win/result BGM while any other result plays the game-over clip.
            if (!raidBattlePlayer.raidResultBGM) {
                TDSoundManager.Instance.StopBGM(true,2.0f);
                yield return new WaitForSeconds (0.5f);
                if (rbs.battleResult == TDRaidBattleStatus.BattleResult.Win) {
                    TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_WinAndResult,true,3.0f);
                } else {
                    TDSoundManager.Instance.PlaySE(_ac_gameOver);
                }
            } else {
                raidBattlePlayer.raidResultBGM = false;
            }

            List<TDRewardData> entry = new List<TDRewardData>();//Entry
            List<TDRewardData> kill = new List<TDRewardData>();//Kill
            List<TDRewardData> mvp = new List<TDRewardData>();//Mvp
            List<TDRewardData> count = new List<TDRewardData>();

            // Rewards whose category is none of the four handled values are left out.
            foreach (ProtocolStruct.RaidBattleReward r in rbs.rewards) {
                TDRewardData reward = new TDRewardData (r);
                switch ((TDRaidBattleStatus.BattleRewardCategory)r.category) {
                case TDRaidBattleStatus.BattleRewardCategory.Entry:
                    entry.Add (reward);
                    break;
                case TDRaidBattleStatus.BattleRewardCategory.Kill:
                    kill.Add (reward);
                    break;
                case TDRaidBattleStatus.BattleRewardCategory.Mvp:
                    mvp.Add (reward);
                    break;
                case TDRaidBattleStatus.BattleRewardCategory.Count:
                    count.Add(reward);
                    break;
                }
            }

            List<KeyValuePair<string,List<TDRewardData>>> rewards = new List<KeyValuePair<string, List<TDRewardData>>>();
            if (isShowBattleReward) {
                if (entry.Count > 0) {
                    rewards.Add (new KeyValuePair<string, List<TDRewardData>> ("参加報酬", entry));
                }
                // The kill group also needs killRewardCount above 0; kill items alone are not
                // enough.
                if (rbs.killRewardCount > 0 && kill.Count > 0) {
                    rewards.Add (new KeyValuePair<string, List<TDRewardData>> ("討伐報酬", kill));
                }
                if (mvp.Count > 0) {
                    rewards.Add (new KeyValuePair<string, List<TDRewardData>> ("MVP獎勵", mvp));
                }
            }
            if (rbs.countRewardCount > 0 && count.Count > 0) {
                rewards.Add (new KeyValuePair<string, List<TDRewardData>> ("討伐數獎勵", count));
            }
            string bossName;
            // Without a raidBoss in battleStatus, the name is taken from friendKilledBossName.
            if (rbs.raidBoss != null) {
                bossName = rbs.raidBoss.bossName;
            } else {
                bossName = rd.friendKilledBossName;
            }
            // Show, wait for tap and hide are yielded in order, so this coroutine ends only after
            // the window is closed.
            raidRewardWindow.SetParam (bossName, rewards);
            yield return raidRewardWindow.Show ();
            yield return raidRewardWindow.WaitForButtonTap (true);
            yield return raidRewardWindow.Hide ();
            TDSoundManager.Instance.StopBGM(true,2.0f);
            TDSoundManager.Instance.UnloadBGM(TDSoundManager.GetBGMFileName(TDSoundManager.BGM_BossQuest));
            TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_WinAndResult);
            TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_Main,true,3.0f);
        }
    }
    #endregion 戦闘シーン
}
