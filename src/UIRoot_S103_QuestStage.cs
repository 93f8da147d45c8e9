/*
 * Drives the quest stage screen: it opens the stage, area and guest selection sub-scenes in turn,
 * keeps the chosen stageInfo, areaInfo, guestInfo and isEndlessQuest, and starts a quest from
 * them. StartQuest registers a protocol listener and sends a start request; the matching handler
 * removes that listener, stores the response, fills TDQuestManager from the area map or the
 * endless response, and adds the S201_Quest scene. Areas whose AreaMap type is 1 skip guest
 * selection and play a scenario through CoPlayScenario, whose finish reply leads to CompleteQuest.
 * CompleteQuest shows any S-rank reward, then routes to stage clear, raid or back to selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ProtocolStruct;
using ProtocolService;

public class UIRoot_S103_QuestStage : MonoBehaviour
{

    /// <summary>
    /// Stage select sub-scene; its slide is hidden when a quest start reply arrives.
    /// </summary>
    public UIRoot_S103_QuestStage_001_SelectStage stageSelecter;

    public UIRoot_S103_QuestStage_002_SelectArea areaSelecter;      // エリア選択部分
    [SerializeField]
    private Transform _playerParent;
    [SerializeField]
    private GameObject _scenarioPlayerPrefab;       // シナリオ再生プレハブ

    [SerializeField]
    S103_SRankReward _sRankBonusPanel;              // S通過報酬パネル


    //現在選択しているステージ
    public StageInfo stageInfo;
    //現在選択してるエリア
    public AreaInfo areaInfo;
    //現在選択してる協力プレイヤー
    public OtherPlayerInfo guestInfo;
    //エンドレス戦場のフラグ
    public bool isEndlessQuest;
    //エンドレスシナリオ用
    public string scenarioDefinition = string.Empty;
    public string scenarioScript = string.Empty;

    private IEnumerator CoPlayScenario()
    {
        // Scenario path for areas of type 1: it hides both selectors when assigned and sends a
        // start request whose reply goes to OnReceiveScenarioStartProtocol instead of the normal
        // quest handler.
        Resources.UnloadUnusedAssets();

        if (stageSelecter != null)
        {
            stageSelecter.gameObject.SetActiveRecursively(false);
        }
        if (areaSelecter != null)
        {
            areaSelecter.gameObject.SetActiveRecursively(false);
        }

        // START_QUEST のプロトコルリスナー登録
        TDProtocolManager.AddProtocolListener(ProtocolId.StartQuest, this.gameObject, "OnReceiveScenarioStartProtocol", 0, false);

        // 戦場開始プロトコルを作成
        StartQuestService service = new StartQuestService();
        service.request.stageId = stageInfo.stageId;
        service.request.areaId = areaInfo.areaId;
        // No guest is sent on this path, even if guestInfo was set earlier.
        service.request.guestId = 0;
        service.isUseDefaultStatusErrorHandler = false;

        // 戦場開始プロトコル生成
        var indicatorPos = IndicatorPosition.Center;
        yield return TDProtocolManager.Request(service, indicatorPos);
    }
    /// <summary>
    /// プロトコル内容を受けてインゲーム開始
    /// </summary>
    public IEnumerator OnReceiveScenarioStartProtocol(CommonProtocolEvent prt_event)
    {
        //バトル時の音楽スタート
        TDSoundManager.Instance.StopBGM(true, 2f); // バトルは、いったん音楽スタートを待つ

        // START_QUEST のプロトコルリスナー削除
        TDProtocolManager.RemoveProtocolListener(ProtocolId.StartQuest, this.gameObject, "OnReceiveScenarioStartProtocol");

        // 戦場開始プロトコルの受け取り
        StartQuestService start = prt_event.protocolService as StartQuestService;

        // A positive status is an error. CompleteQuest then runs with an empty reward array, so it
        // skips reward display and only clears areaInfo and routes the screen, and the status
        // dialog is shown.
        if (start.response.status > 0)   //エラー
        {
            // クリア後クエスト情報更新用のダミーデータを任意
            StartCoroutine(
                CompleteQuest(new ProtocolStruct.stageRewards[0])
                );
            TDSceneManager.instance.ShowProtocolStatusDialog(0, start.response.status, null, null);
            yield break;
        }

        // UserDataを保持する
        TDDataManager.instance.userData.SetStartQuestResponse(start);
        // Stamina is taken from the server response.
        TDDataManager.instance.userData.actPt = start.response.actPt;

        // シナリオ生成
        GameObject o = TDGameObjectUtility.CreateObjectFromPrefab(_scenarioPlayerPrefab, _playerParent);
        // The scenario player is instantiated under _playerParent, and the footer is hidden while
        // it runs.
        TDScenarioPlayer player = o.GetComponent<TDScenarioPlayer>();

        player.gameObject.SetActiveRecursively(true);

        // ウィンドウ非表示
        TDSceneManager.instance.HideFooter();

        // ロード！
        yield return player.LoadScenario(stageInfo.stageId, areaInfo.areaId);
        player.PlayScenario();

        // Polls once per frame until the player reports Finished, with no timeout.
        while (player.status != TDScenarioPlayer.Status.Finished)
        {
            yield return 0;
        }

        // The player object is destroyed before the finish request, so each run creates a new one.
        player.gameObject.SetActiveRecursively(false);
        Destroy(o);

        // FINISH_QUEST のプロトコルリスナー登録
        TDProtocolManager.AddProtocolListener(ProtocolId.FinishQuest, this.gameObject, "OnReceiveFinishQuestProtocol", 0, false);

        // 戦場終了プロトコルを作成
        FinishQuestService service = new FinishQuestService();
        // The finish request uses fixed values: clear code and rank 1, empty card, skill and item
        // lists, and zero for every point field.
        service.request.clearCode = 1;
        service.request.clearRank = 1;
        service.request.cards = new int[] { };
        service.request.skills = new int[] { };
        service.request.items = new int[] { };
        service.request.vm = 0;
        service.request.ep = 0;
        service.request.lp = 0;
        service.request.fp = 0;

        // 戦場終了プロトコル生成
        yield return TDProtocolManager.Request(service, IndicatorPosition.Center);

        //ノーマル画面の音楽流す
        TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_Main, true, 3f);
    }


    /// <summary>
    /// 戦場終了プロトコルを受けて、クリア後演出
    /// </summary>
    /// <param name="prt_event"></param>
    public void OnReceiveFinishQuestProtocol(CommonProtocolEvent prt_event)
    {
        // Removes its own listener, stores the finish response in the user data, then starts
        // CompleteQuest with the returned stage rewards.
        Debug.Log("OnReceiveFinishQuestProtocol");

        // FINISH_QUEST のプロトコルリスナー削除
        TDProtocolManager.RemoveProtocolListener(ProtocolId.FinishQuest, this.gameObject, "OnReceiveFinishQuestProtocol");

        // 戦場終了プロトコルの受け取り
        FinishQuestService finish = prt_event.protocolService as FinishQuestService;
        ProtocolService.FinishQuestService.Response response = finish.response;
        TDUserData userData = TDDataManager.instance.userData;

        userData.setFinishQuestResponse(finish);

        // クリア後演出開始
        StartCoroutine(CompleteQuest(response.stageRewards));
    }


    /// <summary>
    /// シーン開始時の処理
    /// </summary>
    /// <param name="ev"></param>
    private IEnumerator OnStartScene(TDSceneEvent ev)
    {
        // Footer buttons are disabled and the custom background is awaited before the header and
        // navigation character are hidden and the stage select sub-scene is added.
        TDSceneManager.instance.rootFooter.SetEnableFooterButton(false);
        yield return TDSceneManager.instance.ShowCustomBackground(4);

        TDSceneManager.instance.HideHeader();

        NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);

        TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_001_SelectStage);

        // The S-rank panel starts hidden here and in OnEnable; CheckAndShowSRankRewards shows it
        // only while a reward is on display.
        _sRankBonusPanel.gameObject.SetActiveRecursively(false);
    }


    /// <summary>
    /// OnEnable
    /// </summary>
    private void OnEnable()
    {
        _sRankBonusPanel.gameObject.SetActiveRecursively(false);
    }


    /// <summary>
    /// ステージ決定ボタンで呼ばれる処理
    /// ※本当はこれをすべきでは無いが、スクロールビューに複数ボタンおいたらタップしてもスクロールしてしまったため
    /// </summary>
    /// <param name="obj"></param>
    public void SelectStage(object obj)
    {
        // Choosing a story stage clears the endless flag and stores the stage for the area select
        // sub-scene.
        isEndlessQuest = false;
        // An argument that is not a StageInfo leaves stageInfo null.
        stageInfo = obj as StageInfo;
        TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_002_SelectArea);
    }

    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public void BackSelectStage()
    {
        // Defaults the argument passed to stage select to "story".
        BackSelectStage("story");
    }

    public void BackSelectStage(string args)
    {
        // Both sub-scenes are removed before stage select is added again with args passed through,
        // for example "story" from the button or "endless" from BackFromSelectGuest.
        stageInfo = null;
        TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_002_SelectArea);
        TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_001_SelectStage);
        TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_001_SelectStage, args);
    }


    /// <summary>
    /// トップページに戻る
    /// </summary>
    public void BackMypage()
    {
        // Clears the selection and the endless flag, closes both sub-scenes, and changes to
        // S102_MyPage.
        stageInfo = null;
        isEndlessQuest = false;
        TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_002_SelectArea);
        TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_001_SelectStage);
        TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
    }

    /// <summary>
    /// エリア決定ボタンで呼ばれる処理
    /// </summary>
    /// <param name="obj"></param>
    public void SelectArea(object obj)
    {
        isEndlessQuest = false;
        areaInfo = obj as AreaInfo;

        // 无限塔的场合
        bool infiniteArea = false;
        // An area counts as infinite only when both selections are set and its AreaMap exists with
        // type 1.
        if (stageInfo != null && areaInfo != null)
        {
            AreaMap map = AreaMap.GetArea(stageInfo.stageId, areaInfo.areaId);
            if (map != null && map.type == 1)
            {
                infiniteArea = true;
            }
        }
        // 跳过选择同行者
        if (infiniteArea)
        {
            // Infinite areas skip guest selection and go straight to the scenario path.
            StartCoroutine(CoPlayScenario());
            return;
        }
        
        //同行者選択へ
        TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_003_SelectGuest);
    }


    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public void BackFromSelectGuest()
    {
        // An endless quest returns to stage select with "endless"; otherwise only the area
        // selection is cleared.
        if (isEndlessQuest)
        {
            BackSelectStage("endless");
        }
        else
        {
            BackSelectArea();
        }
    }


    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public void BackSelectArea()
    {
        // Only clears the chosen area; the open sub-scenes are left as they are.
        areaInfo = null;
    }

    /// <summary>
    /// エンドレス戦場を選択
    /// </summary>
    public void SelectEndlessQuest()
    {
        // Endless quests go straight to guest selection, and StartQuest then reads
        // currentEndlessData instead of stageInfo and areaInfo.
        isEndlessQuest = true;
        TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_003_SelectGuest);
    }

    /// <summary>
    /// 協力プレイヤー選択ボタンで呼ばれる処理
    /// </summary>
    /// <param name="obj"></param>
    public void SelectGuest(object obj = null)
    {
        // A null or non-OtherPlayerInfo argument means no guest, which StartQuest sends as guestId
        // 0.
        guestInfo = obj as OtherPlayerInfo;
        StartQuest();
    }

    /// <summary>
    /// 协力キャンセルボタン
    /// </summary>
    public void NoGuest()
    {
        // Same as choosing no guest: the quest starts with guestId 0.
        SelectGuest();
    }

    /// <summary>
    /// クエストのクリア後演出
    /// </summary>
    /// <returns></returns>
    public IEnumerator CompleteQuest(ProtocolStruct.stageRewards[] stageRewards)
    {
        // クエスト情報をnullに
        areaInfo = null;

        // Reward handling runs only for a non-empty array. Error paths pass an empty one and fall
        // through to routing, and areaInfo has already been cleared in every case.
        if (stageRewards != null && stageRewards.Length > 0)
        {
            // 奖励处理
            yield return StartCoroutine(CheckAndShowSRankRewards(stageRewards));

            // If any reward has the QUEST_SPECIAL_REWARD category, both select sub-scenes are
            // closed and the stage clear sub-scene receives the whole reward array, ending the
            // method here.
            bool isShow004 = false;
            foreach (var reward in stageRewards)
            {
                // 説明のみはスキップ
                if (reward.category == (int)PresentMap.PresentCategory.QUEST_SPECIAL_REWARD)
                {
                    isShow004 = true;
                    break;
                }
            }
            if (isShow004)
            {
                stageInfo = null;
                TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_002_SelectArea);
                TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_001_SelectStage);
                TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_004_StageClear, stageRewards);
                yield break;
            }
        }

        // レイド関連（無双襲来）の場合は襲来画面(S203)へ
        if (TDDataManager.instance.raidData.isOutbreakRaidBoss)
        {
            // While a raid boss has appeared, the screen changes to the raid scene instead of
            // returning to area select.
            TDSceneManager.instance.ChangeScene(TDSceneId.S203_Raid);
        }
        else
        {
            TDSceneManager.instance.ShowFooter();
            TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_002_SelectArea);
            // Area select is removed and added again so it is rebuilt for the next choice, with
            // the footer shown.
            TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_002_SelectArea);
            yield return 0;
        }
    }

    /// <summary>
    /// クエストのクリア後演出:エンドレス用
    /// </summary>
    /// <returns></returns>
    public IEnumerator CompleteQuest(ProtocolStruct.ProgressRewards[] progressRewards)
    {
        // Endless version of the same checks. On a special reward only stage select is closed, and
        // the normal route reopens stage select with "endless".
        if (progressRewards != null && progressRewards.Length > 0)
        {
            //s报酬表示
            yield return StartCoroutine(CheckAndShowSRankRewards(progressRewards));

            bool isShow004 = false;
            foreach (var reward in progressRewards)
            {
                // 説明のみはスキップ
                if (reward.category == (int)PresentMap.PresentCategory.QUEST_SPECIAL_REWARD)
                {
                    isShow004 = true;
                    break;
                }
            }
            if (isShow004)
            {
                stageInfo = null;
                TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_001_SelectStage);
                TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_004_StageClear, progressRewards);
                yield break;
            }
        }

        // レイド関連（無双襲来）の場合は襲来画面(S203)へ
        if (TDDataManager.instance.raidData.isOutbreakRaidBoss)
        {
            TDSceneManager.instance.ChangeScene(TDSceneId.S203_Raid);
        }
        else
        {
            TDSceneManager.instance.ShowFooter();
            TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_001_SelectStage);

            // エンドレスクエストの続きから始める
            TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_001_SelectStage, "endless");

            yield return 0;
        }
    }


    /// <summary>
    /// S奖励的显示处理
    /// </summary>
    /// <param name="stageRewards"></param>
    private IEnumerator CheckAndShowSRankRewards(ProtocolStruct.stageRewards[] stageRewards)
    {
        // Checks whether any reward has the servant category and keeps the first such reward; only
        // that one is shown.
        bool hasSRankReward = false;
        ProtocolStruct.stageRewards topReward = null;

        // 奖励表示判定
        foreach (var reward in stageRewards)
        {
            // S奖励的场合
            if (reward.category == TDRewardType.ID_SERVANT)
            {
                hasSRankReward = true;

                // 只表示第一个S奖励
                if (topReward == null)
                {
                    topReward = reward;
                }
            }
        }

        // S奖励获得通知
        if (hasSRankReward && topReward != null)
        {
            // The panel shows that reward's icon and full name.
            TDRewardData data = new TDRewardData(topReward);
            _sRankBonusPanel.rewardIcon.data = data;
            _sRankBonusPanel.label.text = "S通關報酬\n" + data.GetFullName() + "獲得";

            var twp = _sRankBonusPanel.tween;

            // 表示
            _sRankBonusPanel.gameObject.SetActiveRecursively(true);
            // Slides the panel from x 1500 to 0 over one second, waits that second, then waits for
            // the primary mouse button. After that it slides the panel to -1500 and hides it.
            TDGameObjectUtility.SetAndPlayTween(twp, new Vector3(1500, 0, 0), Vector3.zero, 1f);

            // 演出時間待ち
            yield return new WaitForSeconds(1);

            // 点击待ち
            float time = 0;
            while (!Input.GetMouseButton(0))
            {
                time += Time.deltaTime;
                // Time sums Time.deltaTime, so without a press the wait ends on the first frame
                // past 10 seconds, for example after about 600 frames at 60 frames per second.
                if (time > 10f)
                {
                    break;
                }
                yield return 0;
            }

            // 消去
            TDGameObjectUtility.SetAndPlayTween(twp, Vector3.zero, new Vector3(-1500, 0, 0), 1f);

            // 演出時間待ち
            yield return new WaitForSeconds(1);

            // 非表示
            _sRankBonusPanel.gameObject.SetActiveRecursively(false);
        }

        // Yields one more frame whether or not a reward was shown.
        yield return 0;
    }


    /// <summary>
    /// ページに入って始まるイベントの開始
    /// </summary>
    public void StartQuest()
    {
        // Story path: OnReceiveQuestStartProtocol is registered before sending, so the reply has a
        // handler. The request carries the selected stage and area and the guest's userId, or 0.
        if (!isEndlessQuest)
        {
            // START_QUEST のプロトコルリスナー登録
            TDProtocolManager.AddProtocolListener(ProtocolId.StartQuest, this.gameObject, "OnReceiveQuestStartProtocol", 0, false);

            // 戦場開始プロトコルを作成
            StartQuestService service = new StartQuestService();
            service.request.stageId = stageInfo.stageId;
            service.request.areaId = areaInfo.areaId;
            if (guestInfo != null)
            {
                service.request.guestId = guestInfo.userId;
            }
            else
            {
                service.request.guestId = 0;
            }
            // Status errors are left to the reply handler, which checks response.status itself.
            service.isUseDefaultStatusErrorHandler = false;

            // 戦場開始プロトコル生成
            TDProtocolManager.Request(service, IndicatorPosition.Center);
            // The request is not awaited here. The footer is hidden right away and the reply
            // arrives through the listener.
            TDSceneManager.instance.HideFooter();
        }
        else
        {
            // START_ENDLESS_QUEST のプロトコルリスナー登録
            TDProtocolManager.AddProtocolListener(ProtocolId.StartEndlessQuest, this.gameObject, "OnReceiveEndlessQuestStartProtocol", 0, false);

            // エンドレス戦場開始プロトコルを作成
            StartEndlessQuest service = new StartEndlessQuest();
            // Endless path: the quest id comes from currentEndlessData rather than from stageInfo
            // or areaInfo.
            service.request.questId = TDDataManager.instance.currentEndlessData.questId;
            if (guestInfo != null)
            {
                service.request.guestId = guestInfo.userId;
            }
            else
            {
                service.request.guestId = 0;
            }
            service.isUseDefaultStatusErrorHandler = false;

            // エンドレス戦場開始プロトコル生成
            TDProtocolManager.Request(service, IndicatorPosition.Center);
            TDSceneManager.instance.HideFooter();
        }
    }


    /// <summary>
    /// イベント情報受取
    /// </summary>
    /// <param name="prt_event"></param>
    public void OnReceiveQuestStartProtocol(CommonProtocolEvent prt_event)
    {
        // Hides the stage and area selector slides before the quest scene is added.
        stageSelecter.slide.gameObject.SetActiveRecursively(false);
        areaSelecter.slide.gameObject.SetActiveRecursively(false);

        // START_QUEST のプロトコルリスナー削除
        TDProtocolManager.RemoveProtocolListener(ProtocolId.StartQuest, this.gameObject, "OnReceiveQuestStartProtocol");

        // 戦場開始プロトコルの受け取り
        StartQuestService start = prt_event.protocolService as StartQuestService;

        // Same error handling as the scenario path: an empty reward array makes CompleteQuest only
        // reset and route the screen.
        if (start.response.status > 0)   //エラー
        {
            // クリア後クエスト情報更新用のダミーデータを往返
            StartCoroutine(
                CompleteQuest(new ProtocolStruct.stageRewards[0])
                );
            TDSceneManager.instance.ShowProtocolStatusDialog(0, start.response.status, null, null);
            return;
        }

        // UserDataを保持する
        TDDataManager.instance.userData.SetStartQuestResponse(start);
        TDDataManager.instance.userData.actPt = start.response.actPt;

        TDQuestManager questMgr = TDQuestManager.instance;

        // Quest manager data is released before it is refilled from the selection and the
        // response.
        questMgr.ReleaseQuestData();

        questMgr.isEndlessQuest = false;
        questMgr.stageId = stageInfo.stageId;
        questMgr.areaId = areaInfo.areaId;

        // Pads both ids to three digits; for example, stage 5 and area 12 give
        // "AreaScript_005_012".
        questMgr.scriptName = string.Format("AreaScript_{0:D3}_{1:D3}", questMgr.stageId, questMgr.areaId);
        questMgr.enemyProgressMod = 1.0f;
        questMgr.clearVm = start.response.clearVm;
        // Only the first entry of otherPlayerInfo becomes the guest, and an empty array clears it.
        if (start.response.otherPlayerInfo.Length > 0)
        {
            questMgr.guestInfo = start.response.otherPlayerInfo[0];
        }
        else
        {
            questMgr.guestInfo = null;
        }
        questMgr.items = start.response.items;

        StageMap stagemap = StageMap.GetStage(stageInfo.stageId);
        AreaMap areamap = AreaMap.GetArea(stageInfo.stageId, areaInfo.areaId);
        // Area data and limits are copied only when both map entries exist; otherwise these fields
        // are not set here.
        if (stagemap != null && areamap != null)
        {
            questMgr.questName = areamap.areaName;
            questMgr.stagetype = stagemap.type;
            questMgr.endInfo = areamap.endInfo;
            questMgr.limitInfo = areamap.limitInfo;
            questMgr.rewards = areamap.rewards;
            questMgr.contFlag = areamap.contFlag;
            questMgr.actPt = areamap.actPt;

            foreach (LimitInfo li in areamap.limitInfo)
            {
                switch ((LimitType)li.type)
                {
                    case LimitType.ManaStartUpRateLimit:
                        // Rate limits are in ten-thousandths, so a value of 5000 gives 0.5.
                        // SummonLimit and DrawLimit use the value as is, and limit types not
                        // listed are ignored.
                        questMgr.startupManaRate = li.value / 10000f;
                        break;
                    case LimitType.ManaRecovoryLimit:
                        questMgr.manaRecovoryRate = li.value / 10000f;
                        break;
                    case LimitType.SummonLimit:
                        questMgr.summonMax = li.value;
                        break;
                    case LimitType.DrawLimit:
                        questMgr.drawCardLimit = li.value;
                        break;
                    case LimitType.EnemyDontKillOnAttacked:
                        questMgr.IsEnemyDontKillOnAttacked = true;
                        questMgr.enemyPlayerAttackRate = li.value / 10000f;
                        break;
                    case LimitType.KnockBackRange:
                        // Scales 1100 by the rate; for example, 5000 gives 1100 * 0.5 = 550.
                        questMgr.continueKnockBackRange = 1100f * (li.value / 10000f);
                        break;
                }
            }

        }
        // Limit grids are cleared on every start.
        questMgr.limitGrids.Clear();

        // 一度でも選択したらそのステージ/エリアを一度でも選択したことを保存する
        string stageKey = "stage_" + stageInfo.stageId.ToString();
        string areaKey = "area_" + stageInfo.stageId.ToString() + "_" + areaInfo.areaId;
        PlayerPrefs.SetInt(stageKey, 1);
        PlayerPrefs.SetInt(areaKey, 1);
        PlayerPrefs.Save();

        Debug.Log("Recieve Quest Start Protocol... Start Quest");
        // Adds the in-game quest scene after TDQuestManager is filled.
        TDSceneManager.instance.AddScene(TDSceneId.S201_Quest);
    }

    /// <summary>
    /// エンドレスイベント情報受取
    /// </summary>
    /// <param name="prt_event"></param>
    public void OnReceiveEndlessQuestStartProtocol(CommonProtocolEvent prt_event)
    {
        // Hides each selector's slide only when that selector is assigned.
        if (stageSelecter != null)
        {
            stageSelecter.slide.gameObject.SetActiveRecursively(false);
        }
        if (areaSelecter != null)
        {
            areaSelecter.slide.gameObject.SetActiveRecursively(false);
        }

        // START_ENDLESS_QUEST のプロトコルリスナー削除
        TDProtocolManager.RemoveProtocolListener(ProtocolId.StartEndlessQuest, this.gameObject, "OnReceiveEndlessQuestStartProtocol");

        // 戦場開始プロトコルの受け取り
        StartEndlessQuest start = prt_event.protocolService as StartEndlessQuest;

        if (start.response.status > 0)   //エラー
        {
            // クリア後クエスト情報更新用のダミーデータを往返
            StartCoroutine(
                CompleteQuest(new ProtocolStruct.ProgressRewards[0])
                );
            TDSceneManager.instance.ShowProtocolStatusDialog(0, start.response.status, null, null);
            return;
        }

        // UserDataを保持する
        TDDataManager.instance.userData.SetStartEndlessQuestResponse(start);
        TDDataManager.instance.userData.actPt = start.response.actPt;

        TDQuestManager questMgr = TDQuestManager.instance;
        TDEndlessData endlessData = TDDataManager.instance.currentEndlessData;
        // The script id from the response is stored on the current endless data before the quest
        // manager is filled.
        endlessData.scriptId = start.response.scriptId;

        questMgr.ReleaseQuestData();

        questMgr.isEndlessQuest = true;
        questMgr.questId = endlessData.questId;
        // Pads the script id to six digits; for example, 42 gives "EndlessScript_000042".
        questMgr.scriptName = string.Format("EndlessScript_{0:D6}", endlessData.scriptId);
        // Enemy scaling comes from the endless data, while the story path fixes it at 1.0.
        questMgr.enemyProgressMod = endlessData.GetProgressMod();
        questMgr.contFlag = start.response.contFlag;
        questMgr.clearVm = start.response.clearVm;
        if (start.response.otherPlayerInfo.Length > 0)
        {
            questMgr.guestInfo = start.response.otherPlayerInfo[0];
        }
        else
        {
            questMgr.guestInfo = null;
        }
        questMgr.items = start.response.items;

        // End and limit info come from the response rather than an AreaMap, and stagetype is set
        // to 0.
        questMgr.endInfo = start.response.endInfo;
        questMgr.limitInfo = start.response.limitInfo;

        questMgr.questName = endlessData.name;
        questMgr.stagetype = 0;

        // Applies limits with the same rules and scales as the story handler.
        foreach (LimitInfo li in start.response.limitInfo)
        {
            switch ((LimitType)li.type)
            {
                case LimitType.ManaStartUpRateLimit:
                    questMgr.startupManaRate = li.value / 10000f;
                    break;
                case LimitType.ManaRecovoryLimit:
                    questMgr.manaRecovoryRate = li.value / 10000f;
                    break;
                case LimitType.SummonLimit:
                    questMgr.summonMax = li.value;
                    break;
                case LimitType.DrawLimit:
                    questMgr.drawCardLimit = li.value;
                    break;
                case LimitType.EnemyDontKillOnAttacked:
                    questMgr.IsEnemyDontKillOnAttacked = true;
                    questMgr.enemyPlayerAttackRate = li.value / 10000f;
                    break;
                case LimitType.KnockBackRange:
                    questMgr.continueKnockBackRange = 1100f * (li.value / 10000f);
                    break;
            }
        }
        questMgr.limitGrids.Clear();


        Debug.Log("Recieve Quest Start Protocol... Start Quest");

        TDSceneManager.instance.AddScene(TDSceneId.S201_Quest);
    }
}
