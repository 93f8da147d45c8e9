/*
 * Holds the static tutorial data and steps. Three tables give each tutorial battle step its stage
 * name, area name and end conditions. StepTutorial sends a step to the server and waits for the
 * response. On success it stores the step and calls ReloadUserInfo, which sets the user's level,
 * currency, cards, experience and caps to a fixed state chosen by the stored step. The first call
 * to ReloadUserInfo captures the user's original card list and vm in static fields, and later
 * calls restore those values for some steps. GetQuestReward maps a battle step to an area and
 * builds that area's reward list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TDTutorialUtility
{
  /// <summary>
  /// The three tables have entries only for the five quest battle steps; looking up any other step
  /// with the indexer throws KeyNotFoundException.
  /// </summary>
  public static Dictionary<TDTutorialStep, string> stageNameMap =
    new Dictionary<TDTutorialStep, string>() {
    { TDTutorialStep.T02_QuestBattle_01, "召喚士的心得" },
    { TDTutorialStep.T03_QuestBattle_02, "新手教學關卡" },
    { TDTutorialStep.T04_QuestBattle_03, "新手教學關卡" },
    { TDTutorialStep.T05_QuestBattle_04, "新手教學關卡" },
    { TDTutorialStep.T07_QuestBattle_05, "新手教學關卡" },
  };

  public static Dictionary<TDTutorialStep, string> areaNameMap =
    new Dictionary<TDTutorialStep, string>() { 
    { TDTutorialStep.T02_QuestBattle_01, "召喚開始！" },
    { TDTutorialStep.T03_QuestBattle_02, "新手教學任務2" },
    { TDTutorialStep.T04_QuestBattle_03, "新手教學任務3" },
    { TDTutorialStep.T05_QuestBattle_04, "新手教學任務4" },
    { TDTutorialStep.T07_QuestBattle_05, "新手教學任務5" },
  };

  /// <summary>
  /// Each battle has two end conditions; the second (type 3, trigger 1) is the shared losing
  /// condition, and fields not set keep their default values.
  /// </summary>
  public static Dictionary<TDTutorialStep, EndInfo[]> endInfoMap =
    new Dictionary<TDTutorialStep, EndInfo[]>() { 
    { TDTutorialStep.T02_QuestBattle_01, new [] {
      new EndInfo() { text = "敵人全滅" },
      new EndInfo() { type = 3, triggerType = 1, text = "召喚士的生命為0" } } },
    { TDTutorialStep.T03_QuestBattle_02, new [] {
      new EndInfo() { text = "敵人全滅" },
      new EndInfo() { type = 3, triggerType = 1, text = "召喚士的生命為0" } } },
    { TDTutorialStep.T04_QuestBattle_03, new [] {
      new EndInfo() { text = "敵人全滅" },
      new EndInfo() { type = 3, triggerType = 1, text = "召喚士的生命為0" } } },
    { TDTutorialStep.T05_QuestBattle_04, new [] {
      new EndInfo() { text = "敵人全滅" },
      new EndInfo() { type = 3, triggerType = 1, text = "召喚士的生命為0" } } },
    { TDTutorialStep.T07_QuestBattle_05, new [] {
      new EndInfo() { triggerType = 2, value = 1, text = "打倒BOSS" },
      new EndInfo() { type = 3, triggerType = 1, text = "召喚士的生命為0" } } },
  };

  public static Coroutine StepTutorial(MonoBehaviour sender, TDTutorialStep step = TDTutorialStep.None)
  {
    // None means "the next step": a stored T02 step requests the step that follows it in enum
    // order.
    if (step == TDTutorialStep.None) {
      step = TDDataManager.instance.userData.tutorialStep + 1;
    }

    return sender.StartCoroutine(CoStepTutorial(sender, step));
  }

  private static System.Collections.IEnumerator CoStepTutorial(MonoBehaviour sender, TDTutorialStep step)
  {
    var service = new ProtocolService.UpdateTutorialStep();
    service.isShowIndicator = false;
    service.request.tutorialStep = (int)step;
    // tutorialEnd is 1 for Finished and for any step after it in the enum.
    service.request.tutorialEnd = step >= TDTutorialStep.Finished ? 1 : 0;
    service.isUseDefaultStatusErrorHandler = false;
    // Yields on the request so the response is read only after it has completed.
    yield return TDProtocolManager.Request(service, IndicatorPosition.Center);

    // A nonzero status stops every coroutine on sender, shows the error dialog and throws, so the
    // step is never stored.
    if (service.response.status != 0) {
      sender.StopAllCoroutines();
      TDSceneManager.instance.ShowErrorDialog("檢測出不正常連線。\n遊戲中斷返回登入畫面。", "錯誤");

      var e = new InvalidOperationException(string.Format(
        "新手教學教程更新失敗 result : {0}, status : {1}",
        service.resultCode, service.response.status));
      throw e;
    }

    // Stored only after a successful response, before the user info is rebuilt and the update
    // event is sent.
    TDDataManager.instance.userData.tutorialStep = step;
    ReloadUserInfo(true);
  }

  /// <summary>
  /// Interpolates between the previous level's nextExp and this level's nextExp: if they are 100
  /// and 300, a progress of 0.5 gives 100 + 200 × 0.5 = 200; level 1 starts from 0.
  /// </summary>
  private static int GetExp(int currentLevel, float progress)
  {
    var beforeLevel = currentLevel > 1 ? UserLevelMap.GetUserLevel(currentLevel - 1) : null;
    var currentLevelData = UserLevelMap.GetUserLevel(currentLevel);
    var startExp = beforeLevel != null ? beforeLevel.nextExp : 0;
    var toNextExp = (currentLevelData.nextExp - startExp);

    return (int)(startExp + (toNextExp * progress));
  }

  /// <summary>
  /// A null list and -1 mean "not yet captured"; the first ReloadUserInfo call fills them in.
  /// </summary>
  private static List<TDCardData> _baseCardData = null;
  private static int _baseVm = -1;
  private static int _baseExp = -1;

  public static void ReloadUserInfo(bool dispatchUpdateEvent = true)
  {
    // Keeps a reference to the same list object, not a copy, so later changes to that list show up
    // when it is restored.
    if (_baseCardData == null) { _baseCardData = TDDataManager.instance.userData.cardData; }
    if (_baseVm < 0) { _baseVm = TDDataManager.instance.userData.vm; }
    if (_baseExp < 0) { _baseExp = 0; }

    // Stays 1 for every step except Finished, which sets it to 3.
    int level = 1;
    switch (TDDataManager.instance.userData.tutorialStep) {
    case TDTutorialStep.T02_QuestBattle_01:
      TDDataManager.instance.userData.vm = 0;
      TDDataManager.instance.userData.cardData = _baseCardData;
      TDDataManager.instance.userData.exp = GetExp(1, 0f);
      break;
    case TDTutorialStep.T03_QuestBattle_02:
      // The steps from T03 to T09 only rewrite the stored step to T01 and then receive level 1
      // stats.
      TDDataManager.instance.userData.tutorialStep = TDTutorialStep.T01_Gacya;
      break;
    case TDTutorialStep.T04_QuestBattle_03:
      TDDataManager.instance.userData.tutorialStep = TDTutorialStep.T01_Gacya;
      break;
    case TDTutorialStep.T05_QuestBattle_04:
      TDDataManager.instance.userData.tutorialStep = TDTutorialStep.T01_Gacya;
      break;
    case TDTutorialStep.T06_CardSynthesis:
      TDDataManager.instance.userData.tutorialStep = TDTutorialStep.T01_Gacya;
      break;
    case TDTutorialStep.T07_QuestBattle_05:
      TDDataManager.instance.userData.tutorialStep = TDTutorialStep.T01_Gacya;
      break;
    case TDTutorialStep.T08_DominionBattle:
      TDDataManager.instance.userData.tutorialStep = TDTutorialStep.T01_Gacya;
      break;
    case TDTutorialStep.T09_DominionBattleResult:
      TDDataManager.instance.userData.tutorialStep = TDTutorialStep.T01_Gacya;
      break;
    case TDTutorialStep.None:
    case TDTutorialStep.T01_Gacya:
      // The card list is rebuilt as the leader card followed by the deck; experience is set to
      // GetExp(2, 0), which is level 1's nextExp.
      TDDataManager.instance.userData.cardData = new List<TDCardData>();
      TDDataManager.instance.userData.cardData.Add(TDDataManager.instance.userData.leaderCard);
      TDDataManager.instance.userData.cardData.AddRange(
        TDDataManager.instance.userData.deckData);
      TDDataManager.instance.userData.exp = GetExp(2, 0f);
      break;
    // Finished sets level 3, 5000 vm, 200 battle points, the captured card list and experience at
    // the start of level 3.
    case TDTutorialStep.Finished:
      level = 3;
      TDDataManager.instance.userData.vm = 5000;
      TDDataManager.instance.userData.battlePt = 200;
      TDDataManager.instance.userData.cardData = _baseCardData;
      TDDataManager.instance.userData.exp = GetExp(3, 0f);
      break;
    }

    // The chosen level's data sets hp, mp, action points, deck cost and friend cap to their
    // maximum values.
    var levelData = UserLevelMap.GetUserLevel(level);
    TDDataManager.instance.userData.level = level;
    TDDataManager.instance.userData.nextExp = UserLevelMap.GetUserLevel(level).nextExp;
    TDDataManager.instance.userData.hp = levelData.maxHp;
    TDDataManager.instance.userData.mp = levelData.maxMp;
    TDDataManager.instance.userData.actPt = levelData.maxActPt;
    TDDataManager.instance.userData.maxActPt = levelData.maxActPt;
    TDDataManager.instance.userData.deckCost = levelData.maxCost;
    TDDataManager.instance.userData.maxFriends = levelData.maxFriends;

    if (dispatchUpdateEvent) {
      TDDataManager.instance.userData.dispatchUpdateUserInfo();
    }
  }

  public static List<TDRewardData> GetQuestReward(TDTutorialStep step)
  {
    int areaNo = 0;
    // T02 maps to area 1, T03 to 2, T04 to 3, T05 to 4 and T07 to 5; any other step leaves area 0,
    // which yields an empty list.
    switch (step) {
    case TDTutorialStep.T02_QuestBattle_01:
      areaNo = 1;
      break;
    case TDTutorialStep.T03_QuestBattle_02:
      areaNo = 2;
      break;
    case TDTutorialStep.T04_QuestBattle_03:
      areaNo = 3;
      break;
    case TDTutorialStep.T05_QuestBattle_04:
      areaNo = 4;
      break;
    case TDTutorialStep.T07_QuestBattle_05:
      areaNo = 5;
      break;
    }

    return GetQuestReward(areaNo);
  }

  public static List<TDRewardData> GetQuestReward(int areaNo)
  {
    var ret = new List<TDRewardData>();

    var vm = 0;
    TDCardData cardData = null;
    // Area 1 gives four fixed card entries plus 100 vm, five entries in all; areas 2 to 5 each
    // look up one card in the user's data and set a vm amount.
    switch (areaNo) {
    case 1:
      vm = 100;
      ret.Add(new TDRewardData(RewardType.Card, 14, 1));
      ret.Add(new TDRewardData(RewardType.Card, 42, 2));
      ret.Add(new TDRewardData(RewardType.Card, 61, 1));
      ret.Add(new TDRewardData(RewardType.Card, 82, 1));
      break;
    case 2:
      vm = 400;
      cardData = TDDataManager.instance.userData.GetCard(8);
      break;
    case 3:
      vm = 1000;
      cardData = TDDataManager.instance.userData.GetCard(9);
      break;
    case 4:
      vm = 1500;
      cardData = TDDataManager.instance.userData.GetCard(10);
      break;
    case 5:
      vm = 2000;
      cardData = TDDataManager.instance.userData.GetCard(15);
      break;
    }

    // The card entry is added only when GetCard returned a card.
    if (cardData != null) {
      ret.Add(new TDRewardData(RewardType.Card, cardData.cardId, 1));
    }

    // The vm entry comes last and is skipped when the amount is 0.
    if (vm > 0) {
      ret.Add(new TDRewardData(RewardType.VM, vm, 1));
    }

    return ret;
  }
}
