/*
 * Runs the battle phase of a grid-based quest. Units come from area events, dragged cards and
 * enemy AI scripts, and each frame the code moves, knocks back, attacks with and scripts every
 * unit. When an end condition is met it reports drops to the server and walks the player through
 * the result, level-up, friend and continue windows. Start creates the unit lists and waits for a
 * first summon, and the first successful SummonUnit starts InitializeSummonButtle, which switches
 * Update over to PlayingUpdate. Shared state includes _unitAllList (all units), its player-side
 * subset _unitPlayerList, the _zocList grid rebuilt by UpdateZoC and read by MoveLimit and
 * CheckZoC, and the global pause flag set through Pause and Unpause. Animation triggers
 * (OnUnitAttack, OnUnitDown, OnExecuteAICode, OnBombMotion) finish the actions started each frame,
 * and finishing coroutines end in BackToAreaList.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ProtocolStruct;

public class P003_Playing : P000_QuestPhaseBase
{
    /// <summary>
    /// Shown by ShowContinue when the quest allows continuing; the YES or NO result arrives through
    /// OnCloseContinueWindow and CoCloseContinueWindow.
    /// </summary>
    [SerializeField]
    private S201_ContinueWindow _continueWindow;

    [SerializeField]
    private S201_FriendWindow _friendWindow;

    /// <summary>
    /// Filled and faded in by CoShowResult; both finishing coroutines activate its next button
    /// before the server request is sent.
    /// </summary>
    [SerializeField]
    private S201_ResultWindow _resultWindow;

    /// <summary>
    /// Shown only when the finish response reports a level gain greater than zero.
    /// </summary>
    [SerializeField]
    private S201_LevelUpWindow _levelupWindow;

    /// <summary>
    /// Visible from Start until InitializeSummonButtle hides it, so it marks the wait for the first
    /// summon.
    /// </summary>
    [SerializeField]
    private GameObject _firstSummonArrow;

    /// <summary>
    /// Prefab cloned by CreateArrow for every ranged attack or ranged skill; the clone needs an
    /// S201_ArrowBehaviour for its owner, target and rate to be set.
    /// </summary>
    [SerializeField]
    public GameObject _rangeAttack;

    /// <summary>
    /// Plays the player's leader-skill animation and calls onFinishLeaderAnimation when done.
    /// </summary>
    [SerializeField]
    private S201_LeaderSkillEffect leaderEffect;

    /// <summary>
    /// Plays the enemy leader-skill animation; when it is null, a -LeaderSkill AI code is marked
    /// complete and does nothing else.
    /// </summary>
    [SerializeField]
    public S201_LeaderSkillEffectEnemy leaderSkillEffectEnemy;

    /// <summary>
    /// Plays the synchronous (awaited) and unsynchronous effects: game start, win, game over,
    /// camera shake, mana shortage icon and card rebirth.
    /// </summary>
    [SerializeField]
    private EffectController effectController;

    [SerializeField]
    private S201_Option _option;

    /// <summary>
    /// Played at the end of both the landing and the bounce of every dropped enemy, boss or not.
    /// </summary>
    [SerializeField]
    private AudioClip _ac_bossLanding;

    [SerializeField]
    private AudioClip _ac_bossCry;

    [SerializeField]
    private AudioClip _ac_playerDamage;

    [SerializeField]
    private AudioClip _ac_gameOver;

    [SerializeField]
    private AudioClip _ac_gameStart;

    private bool _playing = false;
    /// <summary>
    /// Sub-phase of the battle. Start sets WaitFirstSummon, InitializeSummonButtle sets Playing and
    /// ShowWin sets Result; Update acts only in Playing and WaitFirstSummon.
    /// </summary>
    private PlayingPhase _ppPhase;
    /// <summary>
    /// Every unit on the field, both sides. PlayingUpdate walks it backwards because UnsummonUnit
    /// removes entries during that loop.
    /// </summary>
    private List<BaseUnitBehaviour> _unitAllList;
    /// <summary>
    /// Player-side subset of _unitAllList, so the number of enemies on the field is always
    /// _unitAllList.Count minus this count; it is also compared with summonMax.
    /// </summary>
    private List<BaseUnitBehaviour> _unitPlayerList;
    public List<BaseUnitBehaviour> unitPlayerList
    {
        get { return _unitPlayerList; }
    }
    /// <summary>
    /// Drop items of removed enemies, added in UnsummonUnit and summed by the finishing coroutines;
    /// CoGameOver empties it so a lost or retired quest reports no drops.
    /// </summary>
    private List<S201_DropItemData> _dropItemList;

    /// <summary>
    /// Per cell, the bitwise OR of the attack-area flags of all player units. UpdateZoC rebuilds it
    /// from scratch, and enemy movement reads it to stop at player zones.
    /// </summary>
    private AtkAreaFlags[,] _zocList = new AtkAreaFlags[Grid.GridWidth, Grid.GridDepth];

    /// <summary>
    /// True while a card or a placed unit is being dragged; while set, PlayingUpdate drains mana
    /// after a one-second grace period.
    /// </summary>
    private bool _isEnergyFlux = false;
    public bool isEnergyFlux
    {
        get { return _isEnergyFlux; }
        set { _isEnergyFlux = value; }
    }
    /// <summary>
    /// Seconds since the current drag started; mana drain begins once this passes 1.0.
    /// </summary>
    private float _energyFluxTimer;

    /// <summary>
    /// Battle time in seconds, advanced only while unpaused and in Playing. It drives TimeOut end
    /// conditions and the "Time" AI check, and OnUseLeaderSkill refuses while it is still 0.
    /// </summary>
    private float _time;
    public float time
    {
        get { return _time; }
        set { _time = value; }
    }
    /// <summary>
    /// Clock passed to GenerateEvent. It advances only while the enemy count is below the cap, so
    /// the event schedule halts while the field is full.
    /// </summary>
    private float _eventTimer;
    /// <summary>
    /// Set after a guest card is summoned; OnDropCard then rejects further guest cards, and nothing
    /// in this class sets it back to false.
    /// </summary>
    private bool isSummonedGuest;

    /// <summary>
    /// Clear code stored by the finishing coroutines; the protocol handlers read it to choose
    /// between showing results and going straight back to the area list.
    /// </summary>
    private ClearCode code;
    private bool _isSpeedUp;
    /// <summary>
    /// Gate checked by OnDropCard and OnUnitDrop; SetTouchEnable writes it together with the UI and
    /// unit touch flags.
    /// </summary>
    private bool touchEnable = true;

    /// <summary>
    /// クエストに存在するすべてのインスタンス化されたオブジェクトを破棄する
    /// </summary>
    public void Release()
    {
        // Unit data with a null reference is skipped. The game objects are not returned here;
        // BackToAreaList calls RemoveAllUnit for that before this method.
        foreach (var unit in _unitAllList)
        {
            if (unit.unitData != null)
            {
                unit.unitData.Release();
            }
        }
        _unitAllList.Clear();
        _unitPlayerList.Clear();
        _dropItemList.Clear();
    }

    private void Start()
    {
        // The lists are created here, so no method that touches them may run before Unity calls
        // Start.
        _unitAllList = new List<BaseUnitBehaviour>();
        _unitPlayerList = new List<BaseUnitBehaviour>();
        _dropItemList = new List<S201_DropItemData>();
        // The quest component on the same GameObject; Update writes its loading status, and the
        // finishing code stores rewards in it and advances its phase.
        _s201_Quest = base.gameObject.GetComponent<S201_Quest>();
        _ppPhase = PlayingPhase.WaitFirstSummon;
        _firstSummonArrow.gameObject.SetActiveRecursively(true);
    }

    private void Update()
    {
        // Combines the quest's phase name and the local sub-phase with a colon, refreshed every
        // frame.
        _s201_Quest.loadingStatus = _s201_Quest.phase.ToString() + ":" + _ppPhase.ToString();
        if (_ppPhase == PlayingPhase.Playing)
        {
            PlayingUpdate();
        }
        // Before the first summon only warnings are processed: isPreStart makes the pop and rush
        // cases do nothing. _eventTimer is not advanced in this state.
        if (_ppPhase == PlayingPhase.WaitFirstSummon)
        {
            CheckAndExecuteAreaEvent(true);
        }
    }

    // クエスト初期化処理
    public IEnumerator InitializeSummonButtle()
    {
        // Set before the first yield. StartCoroutine runs the body synchronously up to that yield,
        // so SummonUnit's WaitFirstSummon check cannot start this coroutine twice, and a caller
        // like OnDropCard already sees Playing.
        _ppPhase = PlayingPhase.Playing;

        CardContainer container = UIRoot_S201_Quest.instance.cardContainer;
        _firstSummonArrow.SetActiveRecursively(false);

        // Waits for the start effect to finish before the start sound and unpausing.
        yield return effectController.SyncPlayEffect(EffectCode.GameStart);
        TDSoundManager.Instance.PlaySE(this._ac_gameStart);
        Unpause();

        // The timers are reset after the start effect, so the animation time does not count toward
        // battle time or event timing.
        _time = 0.0f;
        _eventTimer = 0.0f;
        _isEnergyFlux = false;
    }

    /// <summary>
    /// Knockback slide speed in world units per second, scaled by Time.deltaTime in
    /// CheckAttackAndMove.
    /// </summary>
    private static readonly float knockbackSpeed = 800.0f;
    /// <summary>
    /// Euler rotation of 180 degrees about Y applied to animations to face a unit the other way;
    /// enemies use it by default.
    /// </summary>
    private static readonly Vector3 animationReverse = new Vector3(0.0f, 180.0f, 0.0f);
    /// <summary>
    /// Time.timeScale used while speed-up is on; it also triples every deltaTime-based timer, mana
    /// regeneration and knockback.
    /// </summary>
    private static readonly float speedUpSpeed = 3.0f;

    // バトル中の進行管理
    private void PlayingUpdate()
    {
        // The mana and UI block runs even while paused. Only the regeneration inside it checks the
        // pause, so the drag drain still applies during a drag pause.
        TDQuestManager qm = TDQuestManager.instance;
        UIRoot_S201_Quest ui = UIRoot_S201_Quest.instance;

        if (qm != null && ui != null && qm.userData != null)
        {
            if (!S201_QuestUtil.Pause)
            {
                // Regeneration per second is manaMax × manaRecovoryRate. For example, manaMax 100
                // and a rate of 0.05 refill from 0 in 20 seconds, adding 0.1 per 0.02 s frame
                // before the clamp to manaMax.
                qm.userData.mana += qm.userData.manaMax * qm.manaRecovoryRate * Time.deltaTime;
                if (qm.userData.mana > qm.userData.manaMax)
                {
                    qm.userData.mana = qm.userData.manaMax;
                }
            }
            if (_isEnergyFlux)
            {
                // The drag drain removes the same per-frame amount that regeneration would add.
                // Since dragging pauses the game and stops regeneration, mana falls at that rate
                // once the one-second grace period is over, and it is clamped at 0.
                _energyFluxTimer += Time.deltaTime;
                if (_energyFluxTimer > 1.0f)
                {
                    qm.userData.mana -= qm.userData.manaMax * qm.manaRecovoryRate * Time.deltaTime;
                    if (qm.userData.mana < 0.0f)
                    {
                        qm.userData.mana = 0.0f;
                    }
                }
            }
            ui.UpdateSliderToSetStatus(qm.userData, 0.02f);
            ui.UpdateWinCond(_time, qm.maxTime);
        }

        //一時停止中は、以下の処理を行わない
        if (S201_QuestUtil.Pause)
        {
            return;
        }

        // Both end checks run in the same frame, win first. ShowWin switches to Result, and
        // ShowContinue pauses the game, so neither repeats on later frames until play resumes.
        if (isEnd(EndType.Clear))
        {
            ShowWin();
        }
        if (isEnd(EndType.Lose))
        {
            ShowContinue();
        }

        _time += Time.deltaTime;
        if (qm != null)
        {
            // An enemysSameTimeCountMax of 0 means no cap. With a cap of 5 and 8 units of which 3
            // are players, there are 5 enemies, 5 < 5 is false, and the event clock holds.
            if (qm.enemysSameTimeCountMax == 0 || _unitAllList.Count - _unitPlayerList.Count < qm.enemysSameTimeCountMax)
            {
                _eventTimer += Time.deltaTime;
            }
        }
        //プットされているバトル処理
        for (int i = _unitAllList.Count - 1; i >= 0; i--)
        {
            BaseUnitBehaviour unit = _unitAllList[i];

            if (unit == null) continue;
            if (unit.unitData != null)
            {
                unit.unitData.Update();
            }
            // A dead unit is unsummoned (Down animation) and still goes through CheckAttackAndMove
            // this frame, which returns early once the Down animation is playing.
            if (unit.IsDead())
            {
                TDEffectManager.instance.setEffect(EffectId.E00002DeadUnit, unit.gameObject.transform.position);
                UnsummonUnit(unit);
            }
            CheckAttackAndMove(unit);
        }
        // Area events are generated after the units have been updated, so newly popped enemies
        // start acting on the next frame.
        CheckAndExecuteAreaEvent();
    }

    // エリアイベントチェック
    public void CheckAndExecuteAreaEvent(bool isPreStart = false)
    {
        // Pulls events from GenerateEvent until it returns null or the enemy cap is reached.
        // enemyCount counts the pops made in this call and is subtracted from the cap, so each pop
        // tightens the limit for the next pull.
        TDQuestManager qm = TDQuestManager.instance;

        if (qm == null)
        {
            return;
        }

        int enemyCount = 0;
        S201_AreaEventData ed = null;
        if (qm.enemysSameTimeCountMax == 0 || _unitAllList.Count - _unitPlayerList.Count < qm.enemysSameTimeCountMax - enemyCount)
        {
            ed = qm.GenerateEvent(_eventTimer);
        }
        if (ed != null)
        {
            while (ed != null)
            {
                if (ed != null)
                {
                    // Each event type casts ed.detail to its own detail class, so the detail
                    // object must match the type or the cast throws.
                    switch (ed.type)
                    {
                        // 待機開始から数秒後に発生する予告イベント
                        case AreaEventType.Warning:
                            S201_AreaEvenDetail_Warning warning = (S201_AreaEvenDetail_Warning)ed.detail;
                            UIRoot_S201_Area.instance.DrawWarning(warning);
                            break;

                        // 待機開始から数秒後に発生する予告セルイベント
                        case AreaEventType.WarningCell:
                            S201_AreaEvenDetail_WarningCell warningCell = (S201_AreaEvenDetail_WarningCell)ed.detail;
                            UIRoot_S201_Area.instance.DrawWarningCell(warningCell);
                            break;
                        // 指定した位置に敵を出す
                        case AreaEventType.PopMonster:
                            // Only the default pop effect summons the data built here. The two
                            // landing effects start CoDropEnemy, which builds its own unit data
                            // from the same detail.
                            if (!isPreStart)
                            {
                                S201_AreaEvenDetail_PopMonster pmd = (S201_AreaEvenDetail_PopMonster)ed.detail;
                                EnemyMap map = EnemyMap.GetEnemy(pmd.id);
                                S201_UnitData enemy = new S201_UnitData(map, Side.Enemy, pmd.ai, pmd.dropItem, qm.enemyProgressMod);
                                switch ((EnemyPopEffect)pmd.effectId)
                                {
                                    case EnemyPopEffect.Landing:
                                        StartCoroutine(CoDropEnemy(pmd));
                                        break;
                                    case EnemyPopEffect.WarningLanding:
                                        StartCoroutine(CoDropEnemy(pmd));
                                        break;
                                    default:
                                        SummonUnit(enemy, pmd.gridPosition);
                                        break;
                                }
                                enemyCount++;
                            }
                            break;
                        // 指定した位置にボスを出す
                        case AreaEventType.PopBoss:
                            if (!isPreStart)
                            {
                                S201_AreaEvenDetail_PopMonster pmd = (S201_AreaEvenDetail_PopMonster)ed.detail;
                                EnemyMap map = EnemyMap.GetEnemy(pmd.id);
                                S201_UnitData enemy = new S201_UnitData(map, Side.Enemy, pmd.ai, pmd.dropItem, qm.enemyProgressMod);
                                switch ((EnemyPopEffect)pmd.effectId)
                                {
                                    case EnemyPopEffect.Landing:
                                        StartCoroutine(CoDropBoss(pmd));
                                        break;
                                    case EnemyPopEffect.WarningLanding:
                                        StartCoroutine(CoDropBoss(pmd));
                                        break;
                                    default:
                                        // The default path marks the boss here; the landing paths
                                        // set isBoss inside CoDropBoss.
                                        enemy.isBoss = true;
                                        SummonUnit(enemy, pmd.gridPosition);
                                        break;
                                }
                                enemyCount++;
                            }
                            break;
                        case AreaEventType.MonsterRush:
                            if (!isPreStart)
                            {
                                // The rush only plays an effect with touch and pause held; it
                                // spawns nothing by itself.
                                StartCoroutine(CoMonsterRush());
                            }
                            break;
                        // Minion and AIEffect events cause no action in this phase.
                        case AreaEventType.Minion:
                            break;
                        case AreaEventType.AIEffect:
                            break;
                    }
                }
                // The cap is checked again after each event. Once the limit is hit, ed is forced
                // to null and the loop ends, even if more events are due.
                if (qm.enemysSameTimeCountMax == 0 || _unitAllList.Count - _unitPlayerList.Count < qm.enemysSameTimeCountMax - enemyCount)
                {
                    ed = TDQuestManager.instance.GenerateEvent(_eventTimer);
                }
                else
                {
                    ed = null;
                }
            }
        }
    }

    public IEnumerator CoDropEnemy(S201_AreaEvenDetail_PopMonster ed)
    {
        // Summons without the summon effect, because the drop animation replaces it. isPause is
        // false, so both animations freeze while the game is paused by something else.
        EnemyMap map = EnemyMap.GetEnemy(ed.id);
        S201_UnitData enemyData = new S201_UnitData(map, Side.Enemy, ed.ai, ed.dropItem, TDQuestManager.instance.enemyProgressMod);
        BaseUnitBehaviour unit = SummonUnit(enemyData, ed.gridPosition, false);
        bool isPause = false;
        if (unit != null)
        {
            yield return StartCoroutine(CoLandingEnemy(unit, isPause));
            float boundDuration = 0.6f;
            float boundHeight = 60.0f;
            yield return StartCoroutine(CoBoundEnemy(unit, boundHeight, boundDuration, false, isPause));
            // SummonUnit already requested the "Summoned" block for enemies; SafeChangeAIBlock
            // ignores a block that is already current, so this runs the block only if the earlier
            // switch failed.
            SafeChangeAIBlock(unit, "Summoned");
        }
    }

    public IEnumerator CoDropBoss(S201_AreaEvenDetail_PopMonster ed)
    {
        // The boss drop holds the pause and blocks touch without blackout. isPause = true lets the
        // landing and bounce animate through that pause, and CoBoundEnemy or OnBossStartComplete
        // releases it.
        Pause();
        SetTouchEnable(false, false);
        EnemyMap map = EnemyMap.GetEnemy(ed.id);
        S201_UnitData bossData = new S201_UnitData(map, Side.Enemy, ed.ai, ed.dropItem, TDQuestManager.instance.enemyProgressMod);
        bossData.isBoss = true;
        BaseUnitBehaviour unit = SummonUnit(bossData, ed.gridPosition, false);
        bool isPause = true;
        if (unit != null)
        {
            SafeChangeAIBlock(unit, "Summoned");
            yield return StartCoroutine(CoLandingEnemy(unit, isPause));
            float boundDuration = 0.6f;
            float boundHeight = 60.0f;
            yield return StartCoroutine(CoBoundEnemy(unit, boundHeight, boundDuration, true, isPause));
        }
    }

    public IEnumerator CoLandingEnemy(BaseUnitBehaviour unit, bool isPause)
    {
        Debug.Log("CoLandingEnemy");

        // The unit is raised 300 units and falls for 1 s with a cubic ease-in: y = start + h −
        // h·t³. At t = 0.5 the value is 0.125, so y = start + 262.5; at t = 1, y = start.
        float duration = 1.0f;
        float height = 300.0f;
        GameObject chara = unit.unit.root;

        Vector3 target = chara.transform.localPosition;

        chara.transform.Translate(Vector3.up * height);
        Vector3 pos = chara.transform.localPosition;
        float start = target.y;

        float currentTime = 0;
        while (currentTime < duration)
        {
            // When this animation does not own the pause and the game is paused, it waits a frame
            // without advancing its clock.
            if (!isPause && S201_QuestUtil.Pause)
            {
                yield return 0;
            }
            else
            {
                currentTime += Time.deltaTime;
                float t = Mathf.Clamp01(currentTime / duration);
                float value = t * t * t;
                pos = chara.transform.localPosition;
                pos.y = start + height - height * value;
                chara.transform.localPosition = pos;
                yield return 0;
            }
        }

        TDSoundManager.Instance.PlaySE(this._ac_bossLanding);
        // Snaps to the exact starting position, removing any rounding left by the last eased
        // frame.
        chara.transform.localPosition = target;
        effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);
    }

    public IEnumerator CoBoundEnemy(BaseUnitBehaviour unit, float height, float duration, bool isBoss, bool isPause)
    {
        // A height of 10 or less skips the bounce but still releases the pause and touch when the
        // caller holds them, so a boss drop does not stay paused.
        GameObject chara = unit.unit.root;

        if (height <= 10.0)
        {
            if (isPause)
            {
                SetTouchEnable(true, false);
                Unpause();
            }
            yield break;
        }

        Vector3 pos = chara.transform.localPosition;
        float defaultY = pos.y;

        float currentTime = 0;
        while (currentTime < duration)
        {
            if (!isPause && S201_QuestUtil.Pause)
            {
                yield return 0;
            }
            else
            {
                currentTime += Time.deltaTime;
                // Rise phase: t runs from 1 down to 0, so y climbs from defaultY to defaultY +
                // height, fast at first. With height 60 at half time, t = 0.5 and y = defaultY +
                // 52.5.
                float t = 1.0f - Mathf.Clamp01(currentTime / duration);
                float value = t * t * t;
                pos = chara.transform.localPosition;
                pos.y = defaultY + height - height * value;
                chara.transform.localPosition = pos;
                yield return 0;
            }
        }

        currentTime = 0;
        while (currentTime < duration)
        {
            if (!isPause && S201_QuestUtil.Pause)
            {
                yield return 0;
            }
            else
            {
                currentTime += Time.deltaTime;
                // Fall phase mirrors the landing ease-in. With height 60 at 90% of the time, the
                // value is 0.729 and y ≈ defaultY + 16.3.
                float t = Mathf.Clamp01(currentTime / duration);
                float value = t * t * t;
                pos = chara.transform.localPosition;
                pos.y = defaultY + height - height * value;
                chara.transform.localPosition = pos;
                yield return 0;
            }
        }

        TDSoundManager.Instance.PlaySE(this._ac_bossLanding);
        pos = chara.transform.localPosition;
        pos.y = defaultY;
        chara.transform.localPosition = pos;
        // Only bosses release the pause here. With a "Start" animation, OnBossStart fires from its
        // trigger, the cry plays 0.5 s later and the pause is released 0.5 s after the trigger.
        // Without one, the release is immediate.
        if (isBoss)
        {
            if (unit.hasAnimation("Start"))
            {
                Debug.Log("unit has animation start");
                unit.RegisterUserTrigger("Start", new AnimeCallback(OnBossStart), unit);
                unit.Play("Start", 1);
                Invoke("PlayBossCry", 0.5f);
            }
            else
            {
                Debug.Log("unpause");
                SetTouchEnable(true, false);
                Unpause();
            }
        }
    }

    private void OnBossStart(System.Object sender, System.Object data)
    {
        // Invoke looks the method up by name, so renaming OnBossStartComplete or PlayBossCry
        // silently stops these calls.
        Invoke("OnBossStartComplete", 0.5f);
    }

    private void OnBossStartComplete()
    {
        SetTouchEnable(true, false);
        Unpause();
    }

    public void PlayBossCry()
    {
        TDSoundManager.Instance.PlaySE(this._ac_bossCry);
    }

    public IEnumerator CoMonsterRush()
    {

        // The rush effect runs with touch blocked (blackout on) and the game paused, and both are
        // restored once the effect has finished.
        SetTouchEnable(false, true);
        Pause();
        yield return effectController.SyncPlayEffect(EffectCode.MonsterRush);
        Unpause();
        SetTouchEnable(true, true);

    }

    //カードをドラッグした際に可能な判定を描くための処理
    public void OnDragCard(GameObject obj)
    {
        // Pauses the battle while a card is dragged. The drain timer is reset only when no drag
        // was active, so repeated drag events do not restart the one-second grace period.
        Pause();
        if (!_isEnergyFlux)
        {
            _isEnergyFlux = true;
            _energyFluxTimer = 0;
        }
        Card card = obj.GetComponent<Card>();
        
        // Draws the preview of placeable cells and the attack area for the dragged card's unit.
        UIRoot_S201_Area.instance.CreateSelectAndAttackArea(card.lastSendEvent, card.unitData);
    }

    //カードをドロップした際の処理はここから行われる
    public void OnDropCard(GameObject obj)
    {
        // When touch is disabled the drop is ignored, including the unpause at the end of this
        // method.
        if (!this.touchEnable)
        {
            return;
        }
        Card card = obj.GetComponent<Card>();

        // Removes the preview and returns the grid cell under the drop point, which all the checks
        // below use.
        Vector2 groundPosition = UIRoot_S201_Area.instance.RemoveSelectAndAttackArea(card.lastSendEvent);

        bool isSummonable = false;

        // A summon needs a cell without a player unit, a column and row in the placeable range, a
        // cell not limited by the quest, a free summon slot and, for a guest card, no earlier
        // guest summon. With summonMax 3 and 3 player units on the field, the drop is refused.
        isSummonable = CheckNoUnit(groundPosition);
        isSummonable = isSummonable && CheckAreaLimit(groundPosition);
        isSummonable = isSummonable && (_unitPlayerList.Count < TDQuestManager.instance.summonMax);
        if (card.unitData.IsGuest)
        {
            isSummonable = isSummonable && !isSummonedGuest;
        }
        BaseUnitBehaviour summonUnit = null;
        if (isSummonable)
        {
            int cost = card.unitData.summonCost;
            if (CheckMana(cost))
            {
                // Mana is charged before SummonUnit; the unit, its card and the container are then
                // linked so that OnUnitDown and OnUnitDrag can find the card again.
                UseMana(cost);
                summonUnit = SummonUnit(card.unitData, groundPosition);
                if (card.unitData.IsGuest)
                {
                    isSummonedGuest = true;
                }
                CardContainer container = UIRoot_S201_Quest.instance.cardContainer;
                container.DetachCard(card);
                summonUnit.card = card;
                card.unit = summonUnit;
                card.gameObject.SetActiveRecursively(false);
                // Replaces the used card with the next one from the deck, sliding it in over 0.2
                // s.
                StartCoroutine(this.CoDealCard(0.2f));
            }
            else
            {
                this.effectController.ShowManaShortageIcon(card.lastSendEvent.touchPoint);
            }
        }
        // A successful first summon also reaches this branch, because SummonUnit has already
        // started InitializeSummonButtle, which sets Playing before its first yield.
        if (_ppPhase == PlayingPhase.Playing)
        {
            _isEnergyFlux = false;
            _energyFluxTimer = 0;
            Unpause();
        }
    }

    private IEnumerator CoDealCard(float duration)
    {
        CardContainer container = UIRoot_S201_Quest.instance.cardContainer;

        TDQuestManager qm = TDQuestManager.instance;
        S201_QuestUserData qud = qm.userData;

        // drawCard returns null when nothing is left to draw; no card is dealt then.
        S201_UnitData ud = qud.drawCard();
        if (ud != null)
        {
            //カードの新規作成
            GameObject obj = TDCardManager.instance.AddCard(ud.cardData.cardId, container.gameObject, Card.CardSize.M);
            Card card = obj.GetComponent<Card>();
            card.unitData = ud;
            // The new card sits in the last slot: x = −217.5 + (drawCardLimit − 1) × 109, so a
            // limit of 5 gives x = 218.5.
            obj.transform.localPosition = new Vector3(-217.5f + (qm.drawCardLimit - 1) * 109, -100.0f, 0);

            card.reciever = _s201_Quest.gameObject;
            card.viewCamera = TDApplication.instance.uiCamera;

            container.AttachCard(card);
            // The slide-in waits until the card's assets are loaded.
            while (!card.isLoadComplete)
            {
                yield return 0;
            }
            float currentTime = 0;
            //カード登場アニメ
            Vector3 startPosition = card.gameObject.transform.localPosition;
            startPosition.y = 0;

            while (currentTime < duration)
            {
                if (S201_QuestUtil.Pause)
                {
                    yield return 0;
                }
                else
                {
                    currentTime += Time.deltaTime;
                    float v = Mathf.Clamp01(currentTime / duration);
                    // The offset −100 × (1 − v³) moves the card from y = −100 up to 0; at v = 0.5
                    // it is at −87.5. The card cannot be dragged until the slide ends.
                    float v2 = 1.0f - v * v * v;

                    card.gameObject.transform.localPosition = startPosition + new Vector3(0.0f, -100.0f * v2, 0.0f);
                    yield return 0;
                }
            }
            card.dragable = true;
        }
        yield return 0;
    }

    private bool CheckMana(int cost)
    {
        S201_QuestUserData qud = TDQuestManager.instance.userData;
        // True when mana covers the cost; a cost of 0 always passes.
        if (qud.mana >= cost)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    private void UseMana(int cost)
    {
        S201_QuestUserData qud = TDQuestManager.instance.userData;
        // Clamped at 0 so that a charge made without CheckMana cannot leave mana negative.
        qud.mana -= cost;
        if (qud.mana < 0)
        {
            qud.mana = 0;
        }
    }

    //戦場に対象のユニットをカードデータに基づいて召喚する
    private BaseUnitBehaviour SummonUnit(S201_UnitData data, Vector2 gridPosition, bool isShowEffect = true)
    {
        // The unit manager places the object at the world position of the grid cell. A null object
        // means nothing is registered and null is returned.
        GameObject obj = TDUnitManager.instance.setUnit(data.unitId, Grid.GridLocaleToWorldPosition(gridPosition, 0));
        if (obj != null)
        {
            BaseUnit unit = obj.GetComponent<BaseUnit>();
            obj.SetActiveRecursively(true);

            obj.transform.parent = UIRoot_S201_Area.instance.gameObject.transform;

            BaseUnitBehaviour bubh = null;
            // The behaviour component depends on the asset type. Any other asset type leaves bubh
            // null, so the method returns null and the unit is put in no list.
            if (unit.assetType == BaseUnit.AssetType.SmoothMoves)
            {
                bubh = obj.AddComponent<SMUnitBehaviour>();
            }
            else if (unit.assetType == BaseUnit.AssetType.SpriteStudio)
            {
                bubh = obj.AddComponent<SSUnitBehaviour>();
            }
            if (bubh != null)
            {
                bubh.reciever = base.gameObject;
                bubh.unitData = data;
                bubh.SetUnit(unit);
                unit.viewCamera = TDQuestManager.instance.QuestCamera;
                unit.touchEnabled = true;
                if (isShowEffect)
                {
                    // The summon effect id is chosen by unitData.isFavorable.
                    if (!bubh.unitData.isFavorable)
                    {
                        TDEffectManager.instance.setEffect(EffectId.E00001SummonUnit, Grid.GridLocaleToWorldPosition(gridPosition, 0.0f));
                    }
                    else
                    {
                        TDEffectManager.instance.setEffect(EffectId.E00064SummonEnemy, Grid.GridLocaleToWorldPosition(gridPosition, 0.0f));
                    }
                }
                // Every summoned unit joins _unitAllList. Player units face forward, join the
                // player list and knock back enemies on their cell (which also rebuilds ZoC);
                // enemies face the other way and start their "Summoned" AI block.
                _unitAllList.Add(bubh);
                if (bubh.IsPlayerSide())
                {
                    bubh.animationEulerAngles = Vector3.zero;
                    _unitPlayerList.Add(bubh);
                    SummonKnockback(bubh, gridPosition);
                }
                else
                {
                    bubh.animationEulerAngles = animationReverse;
                    SafeChangeAIBlock(bubh, "Summoned");
                }
                bubh.Play("Idle", 0);
                // Any successful summon during WaitFirstSummon starts the battle. Pop events are
                // skipped before the start, so in practice this is the player's first card.
                if (_ppPhase == PlayingPhase.WaitFirstSummon)
                {
                    StartCoroutine(InitializeSummonButtle());
                }
            }
            return bubh;
        }
        return null;
    }
    public void UnsummonUnit(BaseUnitBehaviour unit, bool isPlayAnimation = true)
    {
        // Removing a player unit rebuilds the ZoC grid at once, so enemies are no longer held by
        // its zone.
        if (unit.IsPlayerSide())
        {
            _unitPlayerList.Remove(unit);
            UpdateZoC();
        }
        _unitAllList.Remove(unit);
        if (!unit.IsPlayerSide())
        {
            // The enemy's drop is recorded at removal time, before the Down animation ends.
            S201_UnitData data = unit.unitData;
            if (data.dropItem != null)
            {
                _dropItemList.Add(data.dropItem);
            }
        }

        // With the animation, the final cleanup (UnsetUnit) waits for the "Down" trigger in
        // OnUnitDown; without it, cleanup happens immediately.
        if (isPlayAnimation)
        {
            unit.RegisterUserTrigger("Down", new AnimeCallback(this.OnUnitDown), unit);
            unit.Play("Down", 1);
        }
        else
        {
            UnsetUnit(unit);
        }
    }

    private void UnsetUnit(BaseUnitBehaviour unit)
    {
        // Returns the object to the unit manager and updates the quest counters that isEnd and the
        // finishing code read.
        TDQuestManager qm = TDQuestManager.instance;
        TDUnitManager.instance.unsetUnit(unit.gameObject);
        if (!unit.IsPlayerSide())
        {
            qm.killCount++;
            if (unit.unitData.isBoss)
            {
                qm.killBossCount++;
            }
            // In an endless subjugation quest, only kills of the target enemy id raise reach,
            // which is sent in the endless finish request.
            if (qm.isEndlessQuest)
            {
                TDEndlessData endlessData = TDDataManager.instance.currentEndlessData;
                if (endlessData.questType == EndlessQuestType.Subjugation)
                {
                    if (unit.unitData.id == endlessData.targetID)
                    {
                        qm.reach++;
                    }
                }
            }
            // Three kill rewards can add up. With manaMax 100 and a relative rate of 0.1 (+10), a
            // flat 5 (+5) and 2 per level on a level-3 enemy (+6), mana gains 21 and is clamped by
            // PlayingUpdate on the next unpaused frame.
            if (qm.killEnemyHealManaRelative > 0)
            {
                qm.userData.mana += qm.userData.manaMax * qm.killEnemyHealManaRelative;
            }
            if (qm.killEnemyHealMana > 0)
            {
                qm.userData.mana += qm.killEnemyHealMana;
            }
            if (qm.killEnemyHealManaLevel > 0)
            {
                qm.userData.mana += qm.killEnemyHealManaLevel * unit.unitData.level;
            }
        }
        else
        {
            // Each player death raises deadCount, which the AllyAnnihilation condition and
            // CheckRank read.
            qm.deadCount++;
        }
        // A dead minion gives one slot back to the minionCount budget that -SummonMinion spends.
        if (unit.unitData.IsMinion)
        {
            qm.minionCount++;
        }
    }

    private void OnUnitDown(System.Object sender, System.Object data)
    {
        // Runs from the "Down" animation trigger registered in UnsummonUnit; the sender is the
        // unit's BaseUnit.
        BaseUnit unit = sender as BaseUnit;
        BaseUnitBehaviour bh = unit.GetComponent<BaseUnitBehaviour>();
        S201_UnitData ud = bh.unitData;
        if (!bh.IsPlayerSide())
        {
            if (ud.dropItem != null)
            {
                this.effectController.PlayDropItemEffect(ud.dropItem, unit.gameObject.transform.position);
            }
           
        }
        if (bh.IsPlayerSide())
        {
            Card card = bh.card;
            if (card != null)
            {
                card.gameObject.SetActiveRecursively(false);
            }
            // If this unit was being dragged when it died, the drag is cancelled: the preview is
            // removed, the drain stops and the game unpauses.
            if (_isEnergyFlux)
            {
                if (card != null)
                {
                    card.isMoveToOldPosition = true;
                }
                Vector2 backToGrid = UIRoot_S201_Area.instance.RemoveSelectAndAttackArea(bh.lastSendEvent);
                _isEnergyFlux = false;
                _energyFluxTimer = 0;
                Unpause();
            }
            CardContainer container = UIRoot_S201_Quest.instance.cardContainer;

            Card reCard = null;
            // When the hand has a free slot, the unit's card is placed at the last slot, x =
            // −217.5 + (maxCount − 1) × 109 (218.5 for 5 slots). It stays non-draggable, and a
            // non-guest card reserves a slot.
            if (container.maxCount > container.Count)
            {
                reCard = bh.card;
                reCard.dragable = false;
                reCard.gameObject.transform.localPosition =
                    new Vector3(-217.5f + (container.maxCount - 1) * 109, 0.0f, 0.0f);
                if (reCard.unitData != null && !reCard.unitData.IsGuest)
                {
                    container.reserveCount++;
                }
            }
            // The unit data is reset before the rebirth effect carries it back to the hand, so a
            // re-summon starts from fresh stats.
            ud.Reset();
            effectController.CreateRebirthCardEffect(container, unit.transform.position, ud, reCard);
        }

        UnsetUnit(bh);
    }

    //敵モンスターが使用する行動コードを実行する
    public void ExecuteAICode(BaseUnitBehaviour unit, S201_UnitData data)
    {
        // Clears the idle state and pops the first code of currentBlock into currentCode; an empty
        // block leaves currentCode null and does nothing. Arguments are parsed on every run, so a
        // malformed number throws FormatException.
        TDQuestManager qm = TDQuestManager.instance;
        data.isIdleFromCode = false;
        data.codeIdleTime = 0;
        data.codeIdleTimeCurrent = 0;
        data.currentCode = null;
        if (data.currentBlock.Count > 0)
        {
            data.currentCode = data.currentBlock[0];
            data.currentCode.isCompleteCode = false;
            data.currentBlock.RemoveAt(0);
        }
        TDQuestAICode code = data.currentCode;
        if (code != null)
        {
            if (code.name.CompareTo("-Walk") == 0)
            {
                // Walk targets only set the column here. CheckAttackAndMove performs the walk and
                // marks the code complete on arrival, and the next frame pulls the following code.
                data.moveToX = int.Parse(code.args[0]);
            }
            else if (code.name.CompareTo("-WalkDiff") == 0)
            {
                // Relative walk, clamped to the grid. From column 2, an argument of −5 gives −3,
                // which is clamped to 0.
                int moveTo = (int)unit.gridPosition.x;
                moveTo = moveTo + int.Parse(code.args[0]);
                if (moveTo < 0) moveTo = 0;
                if (moveTo > Grid.GridWidth - 1) moveTo = Grid.GridWidth - 1;
                data.moveToX = moveTo;
            }
            else if (code.name.CompareTo("-WalkPath") == 0)
            {
                data.moveToX = int.Parse(code.args[0]);
            }
            else if (code.name.CompareTo("-WalkEscape") == 0)
            {
                data.moveToX = int.Parse(code.args[0]);
            }
            else if (code.name.CompareTo("-StopWalk") == 0)
            {
                // Unlike -Stop, this sets only the idle time and leaves isIdleFromCode false.
                data.codeIdleTime = int.Parse(code.args[0]);
            }
            else if (code.name.CompareTo("-ChangeLine") == 0)
            {
                int dist = 0;
                int start = int.Parse(code.args[0]);
                // Random.Range with int arguments excludes its upper bound, so 1 is added to make
                // the second argument inclusive. Arguments −1, 1, 1 give −1 or 1: a third argument
                // above 0 rerolls 0. The row is then clamped to the grid.
                int end = int.Parse(code.args[1]) + 1;
                if (int.Parse(code.args[2]) > 0)
                {
                    while (dist == 0)
                    {
                        dist = UnityEngine.Random.Range(start, end);
                    }
                }
                else
                {
                    dist = UnityEngine.Random.Range(start, end);
                }
                int moveTo = (int)unit.gridPosition.y;
                moveTo = moveTo + dist;
                if (moveTo < 0) moveTo = 0;
                if (moveTo > Grid.GridDepth - 1) moveTo = Grid.GridDepth - 1;
                data.moveToY = moveTo;
            }
            else if (code.name.CompareTo("-Motion") == 0)
            {
                // Plays the motion once; OnExecuteAICode completes the code from its trigger. A
                // second argument of 0 or less also holds the unit idle until then.
                unit.Play(code.args[0], 1);
                unit.RegisterUserTrigger(code.args[0], new AnimeCallback(this.OnExecuteAICode), code);
                if (int.Parse(code.args[1]) <= 0)
                {
                    data.isIdleFromCode = true;
                }
            }
            else if (code.name.CompareTo("-ChangeBlock") == 0)
            {
                // On success the new block's first code runs in the same frame.
                if (ChangeAIBlock(data, code.args[0]))
                {
                    ExecuteAICode(unit, data);
                }
                else
                {
                    Debug.Log("-ChangeBlock Fail");
                }
            }
            else if (code.name.CompareTo("-Stop") == 0)
            {
                data.isIdleFromCode = true;
                data.codeIdleTimeCurrent = 0f;
                data.codeIdleTime = int.Parse(code.args[0]);
            }
            else if (code.name.CompareTo("-CheckStatus") == 0)
            {
                string type = code.args[0];
                string cheker = code.args[1];
                // Compares a chosen value with argument 2 using the operator in argument 1, and on
                // a match jumps to the block named in argument 3. For "HPPercent" the argument is
                // a percentage, so "30" is compared as 0.3 against hp / maxhp.
                float iSetVal = float.Parse(code.args[2]);
                float iSetValue = 0;
                float iCheckValue = 0;
                if (type.CompareTo("HPPercent") == 0)
                {
                    iSetValue = iSetVal / 100f;
                    iCheckValue = unit.unitData.hp / unit.unitData.maxhp;
                }
                else if (type.CompareTo("CurrentX") == 0)
                {
                    iSetValue = iSetVal;
                    iCheckValue = unit.gridPosition.x;
                }
                else if (type.CompareTo("CurrentY") == 0)
                {
                    iSetValue = iSetVal;
                    iCheckValue = unit.gridPosition.y;
                }
                else if (type.CompareTo("LocalCount") == 0)
                {
                    iSetValue = iSetVal;
                    iCheckValue = unit.unitData.aiCount;
                }
                else if (type.CompareTo("Time") == 0)
                {
                    iSetValue = iSetVal;
                    iCheckValue = _time;
                }
                else if (type.CompareTo("Minion") == 0)
                {
                    iSetValue = iSetVal;
                    iCheckValue = qm.minionCount;
                }
                else
                {
                    // An unknown type leaves both values at 0, so only the operator decides the
                    // match.
                    Debug.LogError("Undefined Type");
                }

                bool isMatch = false;
                if (cheker.CompareTo("<=") == 0)
                {
                    isMatch = (iCheckValue <= iSetValue);
                }
                else if (cheker.CompareTo("<") == 0)
                {
                    isMatch = (iCheckValue < iSetValue);
                }
                else if (cheker.CompareTo("==") == 0)
                {
                    isMatch = (iCheckValue == iSetValue);
                }
                else if (cheker.CompareTo(">") == 0)
                {
                    isMatch = (iCheckValue > iSetValue);
                }
                else if (cheker.CompareTo(">=") == 0)
                {
                    isMatch = (iCheckValue >= iSetValue);
                }
                else if (cheker.CompareTo("!=") == 0)
                {
                    isMatch = (iCheckValue != iSetValue);
                }
                else
                {
                    Debug.LogError("Undefined CheckResult");
                }
                if (isMatch == true)
                {
                    if (ChangeAIBlock(data, code.args[3]))
                    {
                        ExecuteAICode(unit, data);
                    }
                    else
                    {
                        Debug.Log("-ChangeBlock Fail");
                    }
                }
                // code is the entry read before any jump, so this marks the CheckStatus entry
                // complete, not the code a matching jump has just made current.
                code.isCompleteCode = true;
            }
            else if (code.name.CompareTo("-SummonMinion") == 0)
            {
                int id = int.Parse(code.args[0]);
                // The spawn cell is an offset from the caller's cell. The minion is summoned only
                // while the minionCount budget is above 0, and each success also raises
                // totalEnemyCount, so enemy annihilation waits for it.
                int x = int.Parse(code.args[1]) + (int)unit.gridPosition.x;
                int y = int.Parse(code.args[2]) + (int)unit.gridPosition.y;
                string ai = code.args[3];
                if (qm.minionCount > 0)
                {
                    S201_AreaEvenDetail_PopMonster pmd = new S201_AreaEvenDetail_PopMonster(id, x, y, 0, 0, ai);
                    EnemyMap map = EnemyMap.GetEnemy(pmd.id);
                    S201_UnitData enemy = new S201_UnitData(map, Side.Enemy, pmd.ai, pmd.dropItem, qm.enemyProgressMod);
                    enemy.IsMinion = true;
                    BaseUnitBehaviour enemySummoned = SummonUnit(enemy, pmd.gridPosition);
                    if (enemySummoned != null)
                    {
                        qm.totalEnemyCount++;
                        qm.minionCount--;
                    }
                }
                code.isCompleteCode = true;
            }
            else if (code.name.CompareTo("-Effect") == 0)
            {
                int effectId = int.Parse(code.args[0]);
                int x = int.Parse(code.args[1]) + (int)unit.gridPosition.x;
                int y = int.Parse(code.args[2]) + (int)unit.gridPosition.y;
                // The effect plays at an offset cell, 10 units up, and the next code is pulled at
                // once in the same frame.
                TDEffectManager.instance.setEffect(effectId, Grid.GridLocaleToWorldPosition(new Vector2(x, y), 10f));
                code.isCompleteCode = true;
                ExecuteAICode(unit, data);
            }
            else if (code.name.CompareTo("-Heal") == 0)
            {
                int effectId = int.Parse(code.args[0]);
                int power = int.Parse(code.args[1]);
                TDEffectManager.instance.setEffect(effectId, unit.gameObject.transform.position);
                data.Heal(power);
                code.isCompleteCode = true;
            }
            else if (code.name.CompareTo("-LocalCountSet") == 0)
            {
                int value = int.Parse(code.args[0]);
                // aiCount is the counter that CheckStatus "LocalCount" tests.
                data.aiCount = value;
                code.isCompleteCode = true;
            }
            else if (code.name.CompareTo("-LocalCountInc") == 0)
            {
                int value = int.Parse(code.args[0]);
                data.aiCount += value;
                code.isCompleteCode = true;
            }
            else if (code.name.CompareTo("-Kill") == 0)
            {
                // The unit is removed by PlayingUpdate on the next frame, when IsDead becomes
                // true.
                data.Kill();
                code.isCompleteCode = true;
            }
            else if (code.name.CompareTo("-Bomb") == 0)
            {
                if (!unit.IsDead())
                {
                    unit.Play(code.args[0], 1);
                    unit.RegisterUserTrigger(code.args[0], new AnimeCallback(this.OnBombMotion), code);
                    // The unit stays idle until OnBombMotion runs from the animation trigger and
                    // applies the blast.
                    data.isIdleFromCode = true;
                }
            }
            else if (code.name.CompareTo("-LeaderSkill") == 0)
            {
                if (null == leaderSkillEffectEnemy)
                {
                    code.isCompleteCode = true;
                    return;
                }

                // The skill id and caster are kept in fields for CoFinishEnemyLeaderAnimation, so
                // one enemy leader cast can be pending at a time.
                this._temp_enemy_leader_skill_id = int.Parse(code.args[0]);
                this._temp_enemy_data = data;
                this.SetTouchEnable(false, true);
                Pause();
                this.leaderSkillEffectEnemy.StartLeaderSkillAnimation(this.onFinishEnemyLeaderAnimation, this._temp_enemy_leader_skill_id, unit.unitData.unitId);
                code.isCompleteCode = true;
            }
        }
    }

    public void OnBombMotion(System.Object sender, System.Object reciever)
    {
        BaseUnit unit = sender as BaseUnit;
        BaseUnitBehaviour bh = unit.GetComponent<BaseUnitBehaviour>();
        S201_UnitData ud = bh.unitData;
        TDQuestAICode code = reciever as TDQuestAICode;
        // Completes the -Bomb code and releases the idle state before the damage is applied.
        code.isCompleteCode = true;
        ud.isIdleFromCode = false;
        int power = int.Parse(code.args[1]);
        // Each entry is (column offset, row offset, flag, rate), as IsInRange reads them. "large"
        // is a diamond of radius 2 (13 cells), "middle" a 3×3 square and "small" a plus sign of 5
        // cells. An unknown name gives an empty list and no damage.
        List<Vector4> list = new List<Vector4>();
        switch (code.args[2])
        {
            case "large":
                list.Add(new Vector4(-2, 0, 3, 1));
                list.Add(new Vector4(-1, 1, 3, 1));
                list.Add(new Vector4(-1, 0, 3, 1));
                list.Add(new Vector4(-1, -1, 3, 1));
                list.Add(new Vector4(0, 2, 3, 1));
                list.Add(new Vector4(0, 1, 3, 1));
                list.Add(new Vector4(0, 0, 3, 1));
                list.Add(new Vector4(0, -1, 3, 1));
                list.Add(new Vector4(0, -2, 3, 1));
                list.Add(new Vector4(1, 1, 3, 1));
                list.Add(new Vector4(1, 0, 3, 1));
                list.Add(new Vector4(1, -1, 3, 1));
                list.Add(new Vector4(2, 0, 3, 1));
                break;
            case "middle":
                list.Add(new Vector4(-1, 1, 3, 1));
                list.Add(new Vector4(-1, 0, 3, 1));
                list.Add(new Vector4(-1, -1, 3, 1));
                list.Add(new Vector4(0, 1, 3, 1));
                list.Add(new Vector4(0, 0, 3, 1));
                list.Add(new Vector4(0, -1, 3, 1));
                list.Add(new Vector4(1, 1, 3, 1));
                list.Add(new Vector4(1, 0, 3, 1));
                list.Add(new Vector4(1, -1, 3, 1));
                break;
            case "small":
                list.Add(new Vector4(-1, 0, 3, 1));
                list.Add(new Vector4(0, 1, 3, 1));
                list.Add(new Vector4(0, 0, 3, 1));
                list.Add(new Vector4(0, -1, 3, 1));
                list.Add(new Vector4(1, 0, 3, 1));
                break;
            default:
                break;
        }
        // isSelfSideContain = true hits units of both sides, apart from the bomber itself. The
        // entries' rate is not applied: every target takes the flat power from argument 1.
        List<TargetObject> targets = IsInRange(bh, list, true);
        foreach (TargetObject t in targets)
        {
            t.target.unitData.Damage(power);
            if (!t.target.IsDead())
            {
                t.target.Play("Damage", 1);
            }
            if (!t.target.IsPlayerSide())
            {
                SafeChangeAIBlock(t.target, "Damaged");
            }
        }
    }

    public void OnExecuteAICode(System.Object sender, System.Object reciever)
    {
        BaseUnit unit = sender as BaseUnit;
        BaseUnitBehaviour bh = unit.GetComponent<BaseUnitBehaviour>();
        S201_UnitData ud = bh.unitData;
        TDQuestAICode code = reciever as TDQuestAICode;
        // Only -Motion codes are completed by their trigger here; other code types registered on
        // an animation are left as they are.
        if (code.name.CompareTo("-Motion") == 0)
        {
            code.isCompleteCode = true;
            ud.isIdleFromCode = false;
        }
    }

    //敵の行動AIを変更する
    public bool ChangeAIBlock(S201_UnitData data, string newName)
    {
        if (data.enemyAI != null)
        {
            if (data.enemyAI.codes.ContainsKey(newName))
            {
                // The named block is copied, because ExecuteAICode removes entries from
                // currentBlock and the AI definition must stay intact for later switches.
                data.currentBlock = new List<TDQuestAICode>(data.enemyAI.codes[newName]);
                data.currentBlockName = newName;
                // A walk in progress is marked complete so that it ends when the block changes.
                if (data.currentCode != null && data.currentCode.name.IndexOf("-Walk") >= 0)
                {
                    data.currentCode.isCompleteCode = true;
                }
                return true;
            }
        }
        return false;
    }

    public void SafeChangeAIBlock(BaseUnitBehaviour unit, string blockName)
    {
        S201_UnitData data = unit.unitData;
        // Only enemies, and only when the block differs from the current one, so repeated hits do
        // not restart a "Damaged" block every time.
        if (!unit.IsPlayerSide() && data.currentBlockName != blockName)
        {
            if (ChangeAIBlock(data, blockName))
            {
                ExecuteAICode(unit, data);
            }
            else
            {
                if (data.currentCode == null)
                {
                    // When the AI has no such block and no code, a -Walk code is installed so that
                    // CheckAttackAndMove's walk branch moves the unit toward data.moveToX.
                    data.currentCode = new TDQuestAICode(new string[] { "-Walk", "0" });
                }
            }
        }
    }

    public void CheckAttackAndMove(BaseUnitBehaviour unit)
    {
        S201_UnitData data = unit.unitData;
        if (data == null)
        {
            return;
        }



        if (unit.unitData.isStop)
        {
            return;
        }

        // The knockback field is a budget of distance. It is spent first by sliding at 800 units/s
        // (player units left, enemies right) and then by a recovery phase at 100 units/s until it
        // reaches −150.
        if (unit.isKnockback)
        {
            float speed = 0;
            if (unit.knockback > 0)
            {
                Vector3 target = unit.IsPlayerSide() ? Vector3.left : Vector3.right;
                Vector3 amount = target * Time.deltaTime * knockbackSpeed;
                if (unit.IsPlayerSide())
                {
                    if (unit.gameObject.transform.localPosition.x > Grid.GridMinX)
                    {
                        unit.gameObject.transform.Translate(amount);
                    }
                    else
                    {
                        // At the field edge the unit stops sliding and the budget is set to 1, so
                        // this frame's subtraction ends the slide.
                        unit.knockback = 1;
                        speed = 2f;
                    }
                }
                else
                {
                    if (unit.gameObject.transform.localPosition.x < Grid.GridMaxX +
                        (Grid.GridScale * Grid.GridWidth))
                    {
                        unit.gameObject.transform.Translate(amount);
                    }
                    else
                    {
                        unit.knockback = 1;
                        speed = 2f;
                    }
                }
                speed = amount.x;
            }
            else
            {
                speed = 100f * Time.deltaTime;
            }
            if (unit.knockback > 0)
            {
                // At 0.02 s frames a 150 push spends 16 per frame and ends after 10 frames with
                // the Down animation. Recovery then spends 2 per frame, so it takes 75 frames (1.5
                // s) to reach −150.
                unit.knockback -= Mathf.Abs(speed);
                if (unit.knockback <= 0)
                {
                    unit.Play("Down", 1);
                }
            }
            else
            {
                unit.knockback -= Mathf.Abs(speed);
            }
            // Once recovery ends, the ZoC grid is rebuilt because the unit has moved cells.
            if (unit.knockback <= -150)
            {
                unit.isKnockback = false;
                UpdateZoC();
            }
            return;
        }

        if (unit.IsPlaying("Down"))
        {
            return;
        }

        if (unit.isKnockback)
        {
            return;
        }

        // A completed code is replaced by the next one in the block before movement and attack are
        // evaluated.
        if (data.currentCode != null && data.currentCode.isCompleteCode)
        {
            ExecuteAICode(unit, data);
        }

        if (data.isIdleFromCode)
        {
            return;
        }

        if (!unit.IsAttacking())
        {
            if (unit.IsPlayerSide())
            {
                unit.animationEulerAngles = Vector3.zero;
            }
            else
            {
                unit.animationEulerAngles = animationReverse;
            }
            // Targets are looked up once per frame and used both for the zone check and for the
            // attack below.
            List<TargetObject> list = IsInRange(unit, data.GetAtkAreaList());
            if (!unit.IsPlayerSide())
            {
                Vector3 move = Vector3.zero;
                Vector3 target = Vector3.zero;
                bool isMove = false;
                bool isNeedZoCCheck = false;
                bool isEscape = false;
                TDQuestAICode code = data.currentCode;
                if (code != null)
                {
                    if (data.currentCode.name.IndexOf("-Walk") >= 0)
                    {
                        Vector3 unitPosition = unit.gameObject.transform.position;
                        // Walk codes head for the centre of column moveToX on the unit's current
                        // row; within 10 units the code counts as arrived and the move becomes
                        // zero.
                        Vector3 basePoint = Grid.GridLocaleToWorldPosition(new Vector2(data.moveToX, unit.gridPosition.y), unitPosition.y);
                        if (Mathf.Abs(unitPosition.x - basePoint.x) > 10.0f)
                        {
                            if (unitPosition.x < basePoint.x)
                            {
                                target = Vector3.right;
                            }
                            else
                            {
                                target = Vector3.left;
                            }
                        }
                        else
                        {
                            code.isCompleteCode = true;
                            target = Vector3.zero;
                        }
                        isMove = true;
                        isNeedZoCCheck = true;
                        // -WalkPath moves without any zone check, so it passes through player
                        // zones. -WalkEscape skips the attack-range zone test, and when heading
                        // right it also treats player Self cells as blocking.
                        if (code.name.CompareTo("-WalkPath") == 0)
                        {
                            isMove = false;
                            isNeedZoCCheck = false;
                        }
                        else if (code.name.CompareTo("-WalkEscape") == 0)
                        {
                            isMove = false;
                            if (target == Vector3.right)
                            {
                                isEscape = true;
                            }
                        }
                        // The move is the direction × deltaTime × speed, computed whether or not
                        // it is blocked later.
                        move = target * Time.deltaTime * data.GetSpeed();
                    }
                    else if (code.name.CompareTo("-ChangeLine") == 0)
                    {
                        Vector3 unitPosition = unit.gameObject.transform.position;
                        Vector3 basePoint = Grid.GridLocaleToWorldPosition(new Vector2(unit.gridPosition.x, data.moveToY), unitPosition.y);
                        if (Mathf.Abs(unitPosition.z - basePoint.z) > 10.0f)
                        {
                            if (unitPosition.z < basePoint.z)
                            {
                                target = Vector3.forward;
                            }
                            else
                            {
                                target = Vector3.back;
                            }
                        }
                        else
                        {
                            code.isCompleteCode = true;
                            target = Vector3.zero;
                        }
                        isMove = false;
                        isNeedZoCCheck = false;
                        // Line changes move along Z at five times walking speed and ignore zones.
                        move = target * Time.deltaTime * data.GetSpeed() * 5f;
                    }
                }
                Boolean isZoc = false;
                if (isNeedZoCCheck)
                {
                    // MoveLimit cuts the move at the first blocking cell on the way; CheckZoC
                    // reports whether the unit's own cell is blocked.
                    move = MoveLimit(unit, isEscape, move);
                    isZoc = CheckZoC(unit, isEscape);
                }
                Boolean isOff = false;
                if (isMove)
                {
                    foreach (TargetObject to in list)
                    {
                        // A plain walk also stops when any target in its attack area carries the
                        // ZoC flag.
                        if ((to.flag & AtkAreaFlags.ZoC) == AtkAreaFlags.ZoC)
                        {
                            isOff = true;
                            break;
                        }
                    }
                }
                // An enemy at column 0 or less never moves on; it attacks the player instead
                // (below).
                if (unit.gridPosition.x <= 0)
                {
                    isOff = true;
                }
                if (!isZoc && !isOff)
                {
                    unit.gameObject.transform.Translate(move);
                    if (move != Vector3.zero)
                    {
                        unit.Crossfade("Walk");
                    }
                    else
                    {
                        unit.Crossfade("Idle");
                    }
                    if (unit.IsPlayerSide())
                    {
                        unit.animationEulerAngles = Vector3.zero;
                    }
                    else
                    {
                        unit.animationEulerAngles = animationReverse;
                    }
                }
                else
                {
                    // A blocked unit still moves while it is more than 10 units right of its
                    // cell's centre, so it settles onto the cell; otherwise walking turns into
                    // idle.
                    Vector3 unitPosition = unit.gameObject.transform.position;
                    Vector3 basePoint = Grid.GridLocaleToWorldPosition(unit.gridPosition, unitPosition.y);
                    if (unitPosition.x > basePoint.x + 10)
                    {
                        unit.gameObject.transform.Translate(move);
                        if (move != Vector3.zero)
                        {
                            unit.Crossfade("Walk");
                        }
                        else
                        {
                            unit.Crossfade("Idle");
                        }
                        if (unit.IsPlayerSide())
                        {
                            unit.animationEulerAngles = Vector3.zero;
                        }
                        else
                        {
                            unit.animationEulerAngles = animationReverse;
                        }
                    }
                    else if (unit.IsPlaying("Walk"))
                    {
                        unit.Crossfade("Idle");
                    }
                    if (isZoc)
                    {
                        // A unit held by a zone switches to its "Stoped" AI block once, because
                        // SafeChangeAIBlock ignores the current block.
                        SafeChangeAIBlock(unit, "Stoped");
                    }
                }
            }
            if (unit.IsAttackReady() && !unit.IsDead())
            {
                // Enemies that reached column 0 hit the player's life instead of a unit.
                if (!unit.IsPlayerSide() && unit.gridPosition.x <= 0)
                {
                    this.DoPlayerAttack(unit);
                }
                else
                {
                    DoAttack(unit, list);
                }
            }
        }
        if (!unit.isPlaying)
        {
            unit.Crossfade("Idle");
        }
    }

    public Vector3 MoveLimit(BaseUnitBehaviour unit, Boolean isCheckSelf, Vector3 move)
    {
        Vector2 center = unit.gridPosition;
        // Scans the cells on the destination row, starting at the unit's own column and going
        // toward the destination, |mx| cells in all. The first blocking cell replaces the move
        // with the world offset from the unit's grid position to that cell.
        int x = (int)center.x;
        int y = (int)center.y;
        float z = unit.transform.position.y;
        if (move != Vector3.zero)
        {
            Vector2 moveTarget = Grid.WorldPositionToGridLocale(unit.gameObject.transform.position + move);
            int mx = (int)(moveTarget.x - center.x);

            for (int i = 0; i < Mathf.Abs(mx); i++)
            {
                x = (int)center.x + (mx > 0 ? i : -1 * i);
                y = (int)moveTarget.y;
                // Column 0 and cells outside the grid are never treated as blocking.
                if (x > 0 && y >= 0 && x < Grid.GridWidth && y < Grid.GridDepth)
                {
                    // The switch matches only cells whose combined flag equals exactly ZoC, Attack
                    // or Self.
                    switch (_zocList[x, y])
                    {
                        case AtkAreaFlags.ZoC:
                            return Grid.GridLocaleToWorldPosition(new Vector2(x, y), z) - Grid.GridLocaleToWorldPosition(center, z);
                        case AtkAreaFlags.Attack:
                            return Grid.GridLocaleToWorldPosition(new Vector2(x, y), z) - Grid.GridLocaleToWorldPosition(center, z);
                        case AtkAreaFlags.Self:
                            if (isCheckSelf)
                            {
                                return Grid.GridLocaleToWorldPosition(new Vector2(x, y), z) - Grid.GridLocaleToWorldPosition(center, z);
                            }
                            break;
                    }
                }
            }
        }
        return move;
    }

    public void DoAttack(BaseUnitBehaviour unit, List<TargetObject> targetList)
    {
        S201_UnitData attacker = unit.unitData;
        Boolean started = false;
        AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(attacker.atkType);
        // The targets arrive sorted by x ascending; only entries whose flag contains all
        // AttackOnly bits qualify.
        foreach (TargetObject to in targetList)
        {
            if ((to.flag & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly)
            {
                BaseUnitBehaviour target = to.target;
                if (!target.isKnockback)
                {
                    // The unit turns around when the target is to its left, unless the target is
                    // being knocked back.
                    if (target.gameObject.transform.position.x < unit.gameObject.transform.position.x)
                    {
                        unit.animationEulerAngles = animationReverse;
                    }
                }
                if (atd.isHeal)
                {
                    if (target.IsMaxHp())
                    {
                        continue;
                    }
                }
                // One trigger is registered per chosen target, with its TargetObject as data;
                // non-splash attackers stop after the first.
                unit.RegisterUserTrigger(unit.attackAnimeName, new AnimeCallback(this.OnUnitAttack), to);
                unit.ResetAttackCount();
                started = true;
                if (!atd.isSplash)
                {
                    break;
                }
            }
        }

        // With no valid target the attack animation is not played and the AI switches to its
        // "FailAttack" block.
        if (started)
        {
            unit.Play(unit.attackAnimeName, 1);
        }
        else
        {
            //  attackによって攻撃パターンが変わるようにしました。
            SafeChangeAIBlock(unit, "FailAttack");
        }
    }

    public void OnUnitAttack(System.Object sender, System.Object reciever)
    {
        BaseUnit unit = sender as BaseUnit;
        BaseUnitBehaviour unitBh = unit.GetComponent<BaseUnitBehaviour>();
        S201_UnitData attacker = unitBh.unitData;

        TargetObject to = reciever as TargetObject;
        // Damage and healing are GetAtk × rate. An attack of 120 at rate 0.5 deals 60.
        float rate = to.rate;
        BaseUnitBehaviour target = to.target;
        S201_UnitData taker = target.unitData;
        AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(attacker.atkType);

        if (unit == null || target == null)
        {
            return;
        }
        if (atd.isRanged)
        {
            // Ranged attacks only launch a projectile here; OnHitArrow applies its effect and the
            // AI reactions on hit.
            this.CreateArrow(unit.gameObject, target.gameObject, attacker.throwItemType, rate, null);
        }
        else if (atd.isHeal)
        {
            target.unitData.Heal(attacker.GetAtk() * rate);
            TDEffectManager.instance.setEffect(EffectId.E00013Heal, target.gameObject.transform.position);
        }
        else
        {
            target.unitData.Damage(attacker.GetAtk() * rate);
            TDEffectManager.instance.setEffect(unitBh.damagedEffectId, target.gameObject.transform.position);
            if (!target.IsDead())
            {
                target.Play("Damage", 1);
            }
        }
        // Attack types with isAfterDead kill the attacker once the hit is applied.
        if (atd.isAfterDead)
        {
            attacker.Kill();
        }

        if (!atd.isRanged)
        {
            SafeChangeAIBlock(unitBh, "Attacked");
            if (!target.IsPlayerSide() && !atd.isHeal)
            {
                SafeChangeAIBlock(target, "Damaged");
            }
        }
    }

    public GameObject CreateArrow(
            GameObject owner, GameObject target,
            int throwItemType, float rate,
            S201_SkillData skill = null)
    {
        GameObject arrowObj = null;
        // The clone starts at the owner's position and uses the prefab's rotation; a null skill
        // marks a normal shot.
        arrowObj = (GameObject)Instantiate(this._rangeAttack, owner.transform.position, this._rangeAttack.transform.rotation);

        S201_ArrowBehaviour arrow = arrowObj.GetComponent<S201_ArrowBehaviour>();
        if (arrow != null)
        {
            arrow.owner = owner;
            arrow.target = target;
            arrow.transform.position = owner.transform.position;
            arrow.duration = 1f;
            arrow.skill = skill;
            arrow.throwItemType = throwItemType;
            arrow.rate = rate;
        }
        return arrowObj;
    }

    public void OnHitArrow(S201_ArrowBehaviour arrow)
    {
        GameObject owner = arrow.owner;
        GameObject target = arrow.target;
        BaseUnitBehaviour ownerUnitBh = null;
        BaseUnitBehaviour targetUnitBh = null;
        // If either side was removed or deactivated during the flight, the hit does nothing.
        if (owner != null && target != null &&
            owner.active && target.active)
        {
            ownerUnitBh = owner.GetComponent<BaseUnitBehaviour>();
            targetUnitBh = target.GetComponent<BaseUnitBehaviour>();
            if (ownerUnitBh != null && ownerUnitBh.unitData != null &&
                targetUnitBh != null && targetUnitBh.unitData != null)
            {
                S201_UnitData attacker = ownerUnitBh.unitData;
                S201_UnitData taker = targetUnitBh.unitData;
                AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(attacker.atkType);
                float power = 0;
                if (arrow.skill == null)
                {
                    // Only positive power is applied. A skill shot multiplies in CalcSkillAtk:
                    // attack 100, base rate 2 and a matching weak rate of 1.5 at rate 1 give 300.
                    power = ownerUnitBh.unitData.GetAtk() * arrow.rate;
                    if (power > 0)
                    {
                        if (atd.isHeal)
                        {
                            targetUnitBh.unitData.Heal(power);
                            TDEffectManager.instance.setEffect(EffectId.E00013Heal, targetUnitBh.gameObject.transform.position);
                        }
                        else
                        {
                            targetUnitBh.unitData.Damage(power);
                            TDEffectManager.instance.setEffect(ownerUnitBh.damagedEffectId, targetUnitBh.gameObject.transform.position);
                        }
                    }
                }
                else
                {
                    power = ownerUnitBh.unitData.GetAtk() * CalcSkillAtk(arrow.skill, targetUnitBh.unitData.attribute) * arrow.rate;
                    if (power > 0)
                    {
                        if (atd.isHeal)
                        {
                            targetUnitBh.unitData.Heal(power);
                        }
                        else
                        {
                            targetUnitBh.unitData.Damage(power);
                        }
                        TDEffectManager.instance.setEffect(arrow.skill.effectId, targetUnitBh.gameObject.transform.position);
                    }
                }
                // Skill enchantments apply only to a target that survived the hit.
                if (!targetUnitBh.IsDead())
                {
                    targetUnitBh.Play("Damage", 1);
                    if (arrow.skill != null)
                    {
                        OnSkillEffect(arrow.skill, targetUnitBh);
                    }
                }
                SafeChangeAIBlock(ownerUnitBh, "Attacked");
                if (!targetUnitBh.IsPlayerSide() && !atd.isHeal)
                {
                    SafeChangeAIBlock(targetUnitBh, "Damaged");
                }
            }
        }
    }

    public void DoPlayerAttack(BaseUnitBehaviour unit)
    {
        // Only enemies attack the player. This plays their attack animation facing left, and the
        // trigger carries the unit itself.
        if (unit.IsPlayerSide())
        {
            return;
        }
        unit.animationEulerAngles = animationReverse;
        unit.ResetAttackCount();
        unit.RegisterUserTrigger(unit.attackAnimeName, new AnimeCallback(this.OnPlayerAttack), unit);
        Debug.Log("Do Player Attack!");
        unit.Play(unit.attackAnimeName, 1);
    }

    public void OnPlayerAttack(System.Object sender, System.Object reciever)
    {
        StartCoroutine(CoPlayerAttack(sender, reciever));
    }

    public IEnumerator CoPlayerAttack(System.Object sender, System.Object reciever)
    {
        BaseUnit unit = sender as BaseUnit;
        BaseUnitBehaviour bh = unit.GetComponent<BaseUnitBehaviour>();
        Debug.Log("OnPlayerAttack:" + bh.gridPosition + ":" + bh.unitData.ToString());
        TDQuestManager qm = TDQuestManager.instance;
        // Player damage is the enemy's attack × enemyPlayerAttackRate; an attack of 50 at 0.2
        // removes 10 life.
        TDQuestManager.instance.userData.Damage(bh.unitData.GetAtk()*qm.enemyPlayerAttackRate);
        TDSoundManager.Instance.PlaySE(this._ac_playerDamage);
        effectController.UnsyncPlayEffect(EffectCode.PlayerDamage);
        yield return 0;

        // The attacker dies one frame after the hit unless the quest keeps attacking enemies
        // alive.
        if (!qm.IsEnemyDontKillOnAttacked)
        {
            bh.unitData.Kill();
        }
    }

    public List<TargetObject> IsInRange(BaseUnitBehaviour unit, List<Vector4> rangeList, Boolean isSelfSideContain = false)
    {
        Dictionary<int, BaseUnitBehaviour> checker = new Dictionary<int, BaseUnitBehaviour>();
        List<TargetObject> targetList = new List<TargetObject>();
        S201_UnitData attckerData = unit.unitData;
        Vector2 gridBase = unit.gridPosition;
        AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(attckerData.atkType);
        Boolean isSplash = atd.isSplash;
        // isCheckOpponent is the side a target must be on (true = player side). A normal player
        // attacker needs enemies (false), a healing player attacker needs players (true), and for
        // enemies it is the reverse.
        Boolean isCheckOpponent = atd.isHeal ? unit.IsPlayerSide() : !unit.IsPlayerSide();

        foreach (Vector4 area in rangeList)
        {
            AtkAreaFlags flag = (AtkAreaFlags)area.z;
            // Each area entry is an offset from the attacker's cell; cells outside the grid are
            // skipped.
            int atkAreaX = (int)(gridBase.x + area.x);
            int atkAreaY = (int)(gridBase.y + area.y);
            float rate = area.w;
            if (0 <= atkAreaX && atkAreaX < Grid.GridWidth && 0 <= atkAreaY && atkAreaY < Grid.GridDepth)
            {
                for (int i = this._unitAllList.Count - 1; i >= 0; i--)
                {
                    BaseUnitBehaviour target = _unitAllList[i];
                    S201_UnitData targetData = target.unitData;
                    if (target.IsPlayerSide() != isCheckOpponent && !isSelfSideContain)
                    {
                        continue;
                    }
                    if (target.Equals(unit))
                    {
                        continue;
                    }
                    if (atd.isHeal)
                    {
                        if (target.IsMaxHp())
                        {
                            continue;
                        }
                    }
                    // A size-1 unit is hit only when its cell equals the area cell.
                    if (targetData.size == 1)
                    {
                        if (target.gridPosition.x == atkAreaX)
                        {
                            if (target.gridPosition.y == atkAreaY)
                            {
                                // checker records only entries carrying the AttackOnly bits, so a
                                // unit appears at most once as an attack target but can also be
                                // listed for other flags.
                                if (!checker.ContainsKey(target.index))
                                {
                                    targetList.Add(new TargetObject(target, flag, rate));
                                    if ((flag & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly)
                                    {
                                        checker.Add(target.index, target);
                                    }
                                }
                                continue;
                            }
                        }
                    }
                    if (targetData.size > 1)
                    {
                        // Larger units cover columns x to x + size − 1 and rows y ± (size − 1) /
                        // 2. Size 3 covers 3 columns and rows y−1 to y+1; size 2 covers 2 columns
                        // on row y only.
                        int size = targetData.size - 1;
                        int sizeCenter = size / 2;
                        if (target.gridPosition.x <= atkAreaX)
                        {
                            if (atkAreaX <= target.gridPosition.x + size)
                            {
                                if (target.gridPosition.y - sizeCenter <= atkAreaY)
                                {
                                    if (atkAreaY <= target.gridPosition.y + sizeCenter)
                                    {
                                        if (!checker.ContainsKey(target.index))
                                        {
                                            targetList.Add(new TargetObject(target, flag, rate));
                                            if ((flag & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly)
                                            {
                                                checker.Add(target.index, target);
                                            }
                                        }
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Sorted by x ascending; the difference is cast to int, so units less than one unit apart
        // in x compare as equal.
        targetList.Sort(delegate(TargetObject x, TargetObject y)
        {
            return (int)(x.target.transform.position.x - y.target.transform.position.x);
        });
        return targetList;
    }

    public void UpdateZoC()
    {
        // The grid is cleared and rebuilt from every player unit's attack area. The flags of
        // overlapping areas are ORed together, and the fourth component (rate) is dropped by the
        // Vector3 loop variable.
        for (int x = 0; x < Grid.GridWidth; x++)
        {
            for (int y = 0; y < Grid.GridDepth; y++)
            {
                this._zocList[x, y] = AtkAreaFlags.None;
            }
        }
        foreach (BaseUnitBehaviour bh in _unitPlayerList)
        {
            S201_UnitData ud = bh.unitData;
            List<Vector4> atkAreaList = ud.GetAtkAreaList();
            if (atkAreaList != null)
            {
                Vector2 gridBase = bh.gridPosition;
                foreach (Vector3 area in atkAreaList)
                {
                    AtkAreaFlags flag = (AtkAreaFlags)area.z;
                    int atkAreaX = (int)(gridBase.x + area.x);
                    int atkAreaY = (int)(gridBase.y + area.y);
                    if (0 <= atkAreaX && atkAreaX < Grid.GridWidth && 0 <= atkAreaY && atkAreaY < Grid.GridDepth)
                    {
                        this._zocList[atkAreaX, atkAreaY] |= flag;
                    }
                }
            }
        }

        TDQuestManager qm = TDQuestManager.instance;
        // With a non-default summon limit, the UI shows the remaining slots and card touch turns
        // off at 0. summonMax 4 with 4 player units gives 0 and disables the cards.
        if (qm.summonMax != TDQuestManager.DefaultSummonMax)
        {
            int cnt = qm.summonMax - _unitPlayerList.Count;
            UIRoot_S201_Quest.instance.SetSummonLimit(true, cnt);
            CardContainer container = UIRoot_S201_Quest.instance.cardContainer;
            if (cnt > 0)
            {
                container.SetCardTouchEnable(true);
            }
            else
            {
                container.SetCardTouchEnable(false);
            }
        }
        else
        {
            UIRoot_S201_Quest.instance.SetSummonLimit(false, 0);
        }
    }

    public Boolean CheckZoC(BaseUnitBehaviour unit, Boolean isCheckSelf)
    {
        // Reads only the unit's own cell; column 0 and cells outside the grid never block.
        Vector2 center = unit.gridPosition;
        int x = (int)center.x;
        int y = (int)center.y;
        if (x > 0 && y >= 0 && x < Grid.GridWidth && y < Grid.GridDepth)
        {
            switch (_zocList[x, y])
            {
                case AtkAreaFlags.ZoC:
                    return true;
                case AtkAreaFlags.Attack:
                    return true;
                case AtkAreaFlags.Self:
                    return isCheckSelf;
            }
        }
        return false;
    }

    public Boolean CheckNoUnit(Vector2 gridPosition)
    {
        // Only player units occupy a cell for placement. Dropping onto an enemy is allowed and
        // knocks it back through SummonKnockback.
        foreach (BaseUnitBehaviour bh in _unitPlayerList)
        {
            if (bh.gridPosition == gridPosition)
            {
                return false;
            }
        }
        // Placeable columns are 1 to GridWidth − 2 and rows 0 to GridDepth − 1; with a width of
        // 10, columns 1 to 8.
        if (0 < gridPosition.x && gridPosition.x < Grid.GridWidth - 1 && 0 <= gridPosition.y &&
            gridPosition.y < Grid.GridDepth)
        {
            return true;
        }
        return false;
    }

    public Boolean CheckAreaLimit(Vector2 gridPosition)
    {
        // A true limitArea cell forbids placement. Cells outside the range, or a missing quest
        // manager, count as allowed here, because CheckNoUnit already rejects out-of-range cells.
        TDQuestManager qm = TDQuestManager.instance;
        if (qm != null &&
            0 <= gridPosition.x && gridPosition.x < Grid.GridWidth - 1 &&
            0 <= gridPosition.y && gridPosition.y < Grid.GridDepth)
        {
            Boolean flag = qm.limitArea[(int)gridPosition.x, (int)gridPosition.y];
            return !flag;
        }
        return true;
    }
    /*
     * ここからはEventReciever
     */

    public void OnUnitTap(CommonTouchEvent e)            //  味方ユニットがタップされた時にスキルを使う。
    {
        // Tapping a player unit tries its skill; taps on enemies are ignored.
        BaseUnitBehaviour bh = e.sender.GetComponent<BaseUnitBehaviour>();
        if (bh != null && bh.IsPlayerSide())
        {
            OnUseUnitSkill(bh);
        }
    }

    public void OnUnitDrag(CommonTouchEvent e)
    {
        BaseUnitBehaviour bh = e.sender.GetComponent<BaseUnitBehaviour>();
        // Only player units can be dragged; dragging pauses the battle and starts the mana drain
        // like a card drag.
        if (!bh.IsPlayerSide())
        {
            return;
        }
        Pause();
        if (!_isEnergyFlux)
        {
            _isEnergyFlux = true;
            _energyFluxTimer = 0;

        }
        if (bh != null && bh.card != null)
        {
            // The unit's hidden card is shown under the finger, converted by the UI camera, as a
            // drag handle.
            Vector3 touchPoint = TDApplication.instance.uiCamera.ScreenToWorldPoint(e.touchPoint);
            Card card = bh.card;
            card.gameObject.transform.position = touchPoint;
            card.isMoveToOldPosition = false;
            card.gameObject.SetActiveRecursively(true);

            UIRoot_S201_Area.instance.CreateSelectAndAttackArea(e, bh.unitData);
        }
    }

    public void OnUnitDrop(CommonTouchEvent e)
    {
        if (!this.touchEnable)
        {
            return;
        }
        BaseUnitBehaviour bh = e.sender.GetComponent<BaseUnitBehaviour>();
        if (!bh.IsPlayerSide())
        {
            return;
        }
        Card card = bh.card;
        if (card != null)
        {
            card.isMoveToOldPosition = true;
        }
        Vector2 groundPosition = UIRoot_S201_Area.instance.RemoveSelectAndAttackArea(e);

        bool isOk = false;

        isOk = CheckNoUnit(groundPosition);
        isOk = isOk && CheckAreaLimit(groundPosition);
        // Moving a placed unit has the same cell rules as summoning, plus the unit must be alive
        // and not in knockback.
        isOk = isOk && !bh.IsDead();
        isOk = isOk && !bh.isKnockback;

        if (isOk)
        {
            TDQuestManager qm = TDQuestManager.instance;
            // The move costs summonCost × resummonRate, truncated: 12 at 0.5 costs 6, and 7 at 0.5
            // costs 3.
            int cost = (int)(bh.unitData.summonCost * qm.resummonRate);
            if (CheckMana(cost))
            {
                this.UseMana(cost);
                card.unit.MovePosition(Grid.GridLocaleToWorldPosition(groundPosition, card.unit.gameObject.transform.position.y));

                // The moved unit knocks back enemies on its new cell, as a fresh summon does.
                SummonKnockback(card.unit, groundPosition);
            }
            else
            {
                this.effectController.ShowManaShortageIcon(card.lastSendEvent.touchPoint);
            }
        }
        // Whether or not the move happened, the card is hidden again, the drain stops and the
        // battle resumes.
        card.gameObject.SetActiveRecursively(false);
        _isEnergyFlux = false;
        _energyFluxTimer = 0;
        Unpause();
    }

    public void SummonKnockback(BaseUnitBehaviour unit, Vector2 gridPosition)
    {
        // Only player arrivals push enemies; bosses on the cell are not moved, and the ZoC grid is
        // rebuilt afterwards.
        if (unit.IsPlayerSide())
        {
            foreach (BaseUnitBehaviour bh in this._unitAllList)
            {
                if (bh.unitData != null && !bh.IsPlayerSide()
                    && !bh.unitData.isBoss
                    && bh.gridPosition == gridPosition)
                {
                    TargetKnockback(bh, 150f);
                }
            }
            UpdateZoC();
        }
    }

    public void TargetKnockback(BaseUnitBehaviour target, float distance)
    {
        // Sets the distance budget that CheckAttackAndMove spends; 150 is a full summon push.
        target.isKnockback = true;
        target.knockback = distance;
        target.Play("Damage", 1);
        TDEffectManager.instance.setEffect(EffectId.E00031Knockback, target.gameObject.transform.position);
    }

    public void OnUseUnitSkill(BaseUnitBehaviour unit)
    {
        // The skill costs half the summon cost, rounded down (7 costs 3). The cost is charged only
        // if at least one target was found.
        if (!unit.IsSkillReady())
        {
            Debug.Log("スキル使用タイミングじゃない");
            return;
        }
        S201_SkillData sd = unit.unitData.unitSkill;
        AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(sd.atkType);

        int cost = unit.unitData.summonCost / 2;
        if (!CheckMana(cost))
        {
            this.effectController.ShowManaShortageIcon(unit.gameObject.transform.position);
            return;
        }

        // Skill targets come from the unit's normal attack area; single-range skills stop after
        // the first.
        List<TargetObject> list = IsInRange(unit, unit.unitData.GetAtkAreaList());
        Boolean started = false;
        foreach (TargetObject to in list)
        {
            if ((to.flag & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly)
            {
                BaseUnitBehaviour target = to.target;
                if (target.gameObject.transform.position.x < unit.gameObject.transform.position.x)
                {
                    unit.animationEulerAngles = animationReverse;
                }

                if (atd.isHeal)
                {
                    if (target.IsMaxHp())
                    {
                        continue;
                    }
                }
                unit.RegisterUserTrigger("Skill", new AnimeCallback(OnUnitSkill), to);
                unit.ResetAttackCount();
                started = true;
                if (sd.atkRange == AtkRange.Single)
                {
                    break;
                }
            }
        }
        if (started)
        {
            UseMana(cost);
            TDEffectManager.instance.setEffect(EffectId.E00021Skill, unit.gameObject.transform.position);
            unit.Play("Skill", 1);
            unit.ResetSkillCount();
        }
    }

    public void OnUnitSkill(System.Object sender, System.Object reciever)
    {
        BaseUnit unit = sender as BaseUnit;
        BaseUnitBehaviour unitBh = unit.GetComponent<BaseUnitBehaviour>();
        S201_UnitData attacker = unitBh.unitData;
        S201_SkillData sd = unitBh.unitData.unitSkill;
        TargetObject to = reciever as TargetObject;
        float rate = to.rate;
        BaseUnitBehaviour target = to.target;
        AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(attacker.atkType);

        if (unit == null || sd == null || target == null)
        {
            return;
        }
        // Power is attack × CalcSkillAtk × rate; ranged skills send the skill along with the
        // projectile, so OnHitArrow computes it again on hit.
        float power = unitBh.unitData.GetAtk() * CalcSkillAtk(sd, target.unitData.attribute) * rate;

        if (atd.isRanged)
        {
            this.CreateArrow(unit.gameObject, target.gameObject, attacker.throwItemType, rate, sd);
        }
        else if (atd.isHeal)
        {
            target.unitData.Heal(power);
            if (power > 0)
            {
                TDEffectManager.instance.setEffect(sd.effectId, target.gameObject.transform.position);
            }
            OnSkillEffect(sd, target);
        }
        else
        {
            target.unitData.Damage(power);
            if (power > 0)
            {
                TDEffectManager.instance.setEffect(sd.effectId, target.gameObject.transform.position);
            }
            if (!target.IsDead())
            {
                target.Play("Damage", 1);
                OnSkillEffect(sd, target);
            }
        }

        // Skills whose attack type has isAfterDead kill their user after use.
        if (atd.isAfterDead)
        {
            unitBh.unitData.Kill();
        }
    }

    public void OnUseLeaderSkill()
    {
        // Refused before the battle clock has started and after one use per quest; the flag is set
        // only when the animation has finished.
        if (_time <= 0)
        {
            return;
        }
        S201_QuestUserData qud = TDQuestManager.instance.userData;
        if (qud.isLeaderSkillUsed)
        {
            Debug.Log("リーダースキル使用済");
            return;
        }
        SetTouchEnable(false, true);
        Pause();
        leaderEffect.StartLeaderSkillAnimation(onFinishLeaderAnimation);
    }

    protected virtual void onFinishLeaderAnimation()
    {
        this.StartCoroutine(this.CoFinishLeaderAnimation());
    }


    protected virtual System.Collections.IEnumerator CoFinishLeaderAnimation()
    {
        S201_QuestUserData qud = TDQuestManager.instance.userData;
        S201_UnitData ud = new S201_UnitData(qud.leaderCard, Side.Player);
        S201_SkillData sd = ud.leaderSkill;
        // A healing leader skill affects the player side and any other attribute hits the enemy
        // side.
        Side side = ((sd).attribute == Attribute.Heal) ? Side.Player : Side.Enemy;



        UIRoot_S201_Quest.instance.setColorPanelActive(false);

        //エフェクトキャラでシジる
        if (sd.effectId > 0)
        {
            // The effect plays at three fixed positions with camera shakes, then waits the
            // effect's length in milliseconds / 1000: 1500 waits 1.5 s of scaled time.
            TDEffectManager.instance.setEffect(sd.effectId, new Vector3(-350f, 0, -200f));
            effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);
            yield return new WaitForSeconds(0.2f);
            TDEffectManager.instance.setEffect(sd.effectId, new Vector3(350f, 0, -200f));
            effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);
            yield return new WaitForSeconds(0.5f);
            TDEffectManager.instance.setEffect(sd.effectId, new Vector3(0, 0, -250f));
            effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);

            EffectMap em = EffectMap.GetEffect(sd.effectId);
            yield return new WaitForSeconds(((float)em.time) / 1000);
        }

        // Attribute.Normal is passed, so CalcSkillAtk never applies the weak rate: power is attack
        // × base rate for every unit on that side.
        float power = ud.GetAtk() * CalcSkillAtk(sd, Attribute.Normal);
        foreach (BaseUnitBehaviour bh in this._unitAllList)
        {
            if (bh.unitData != null && bh.unitData.side == side)
            {
                if (sd.attribute == Attribute.Heal)
                {
                    //味方回復
                    bh.unitData.Heal(power);
                    if (power > 0)
                    {
                        TDEffectManager.instance.setEffect(EffectId.E00033SkillHeal, bh.gameObject.transform.position);
                    }
                    OnSkillEffect(sd, bh);
                }
                else
                {
                    EffectId effId = TDEffectData.GetDamageEffectIdFromAttribute(sd.attribute);
                    //リーダースキルの属性効果補正は今は入れてない
                    bh.unitData.Damage(power);
                    if (!bh.IsDead())
                    {
                        if (power > 0)
                        {
                            TDEffectManager.instance.setEffect(effId, bh.gameObject.transform.position);
                        }
                        bh.Play("Damage", 1);
                        OnSkillEffect(sd, bh);
                    }
                }
            }
        }
        effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);
        // The use is recorded, then touch, pause and buttons are restored.
        qud.isLeaderSkillUsed = true;
        this.SetTouchEnable(true, true);
        Unpause();
        UIRoot_S201_Quest.instance.setButtonActive(true);

    }

    public float CalcSkillAtk(S201_SkillData skill, Attribute targetAttribute)
    {
        // The weak rate multiplies only when the target's attribute equals the skill's and is not
        // Normal. Base 1.2 with weak 2 against a matching target gives 2.4.
        float rate = skill.atkBaseRate;
        if (targetAttribute == skill.attribute && targetAttribute != Attribute.Normal)
        {
            rate = rate * skill.tgtWeakRate;
        }
        return rate;
    }

    public void OnSkillEffect(S201_SkillData skill, BaseUnitBehaviour target)
    {
        // The up or down icon follows addEffectRate: above 1 shows up, and 1 or less shows down.
        target.unitData.AddEnchant(skill.addEffectType, skill.addEffectTime, skill.addEffectRate);
        if ((skill.addEffectType & EnchantEffect.AtkChange) == EnchantEffect.AtkChange)
        {
            if (skill.addEffectRate > 1f)
            {
                TDEffectManager.instance.setEffect(EffectId.E00042AttackUp, target.gameObject.transform.position);
            }
            else
            {
                TDEffectManager.instance.setEffect(EffectId.E00043AttadkDown, target.gameObject.transform.position);
            }
        }
        if ((skill.addEffectType & EnchantEffect.AtkSpeedChange) == EnchantEffect.AtkSpeedChange)
        {
            if (skill.addEffectRate > 1.0f)
            {
                TDEffectManager.instance.setEffect(EffectId.E00042AttackUp, target.gameObject.transform.position);
            }
            else
            {
                TDEffectManager.instance.setEffect(EffectId.E00043AttadkDown, target.gameObject.transform.position);
            }
        }
        if ((skill.addEffectType & EnchantEffect.MoveSpeedChange) == EnchantEffect.MoveSpeedChange)
        {
            if (skill.addEffectRate > 1.0f)
            {
                TDEffectManager.instance.setEffect(EffectId.E00042AttackUp, target.gameObject.transform.position);
            }
            else
            {
                TDEffectManager.instance.setEffect(EffectId.E00043AttadkDown, target.gameObject.transform.position);
            }
        }
        if (skill.knockback > 0)
        {
            // Knockback is given in thousandths of a cell: 500 with a GridScale of 100 pushes 50
            // units.
            float rate = skill.knockback / 1000f;
            TargetKnockback(target, rate * Grid.GridScale);
        }
        if (skill.stop > 0)
        {
            target.Stop(EnchantEffect.Stop, skill.stop, 0f);
            TDEffectManager.instance.setEffect(EffectId.E00032Stop, target.gameObject.transform.position);
        }
    }




	/// <summary>
	/// Pending enemy leader cast, written by the -LeaderSkill AI code and read once the enemy
	/// animation finishes.
	/// </summary>
	private Int32 _temp_enemy_leader_skill_id = 0;
    private S201_UnitData _temp_enemy_data = null;

	protected virtual void onFinishEnemyLeaderAnimation ()
	{
		this.StartCoroutine (this.CoFinishEnemyLeaderAnimation());
	}

	protected virtual System.Collections.IEnumerator CoFinishEnemyLeaderAnimation()
	{
		UIRoot_S201_Quest.instance.setColorPanelActive (false);

		
		SkillMap leadersk = SkillMap.GetSkill (this._temp_enemy_leader_skill_id);

		S201_SkillData sd = new S201_SkillData (leadersk, Side.Enemy);
		// The sides are mirrored from the player version: a healing skill heals enemies, and any
		// other attribute hits player units.
		Side side = ((sd).attribute == Attribute.Heal) ? Side.Enemy : Side.Player;

		//エフェクトキャラでシジる
		if (sd.effectId > 0) {
			TDEffectManager.instance.setEffect (sd.effectId, new Vector3 (-350f, 0, -200f));
			effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);
			yield return new WaitForSeconds (0.2f);
			TDEffectManager.instance.setEffect (sd.effectId, new Vector3 (350f, 0, -200f));
			effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);
			yield return new WaitForSeconds (0.5f);
			TDEffectManager.instance.setEffect (sd.effectId, new Vector3 (0, 0, -250f));
			effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);

			EffectMap em = EffectMap.GetEffect (sd.effectId);
			yield return new WaitForSeconds (((float)em.time) / 1000);
		}


		// Power uses the stored caster's attack. No used flag is set, so every -LeaderSkill code
		// can cast again.
		float power = this._temp_enemy_data.GetAtk () * CalcSkillAtk (sd, Attribute.Normal);
		foreach (BaseUnitBehaviour bh in this._unitAllList) {
            if (bh.unitData != null && bh.unitData.side == side)
            {
                if (sd.attribute == Attribute.Heal)
                {
                    //味方回復
                    bh.unitData.Heal(power);
                    if (power > 0)
                    {
                        TDEffectManager.instance.setEffect(EffectId.E00033SkillHeal, bh.gameObject.transform.position);
                    }
                    OnSkillEffect(sd, bh);
                }
                else
                {
                    EffectId effId = TDEffectData.GetDamageEffectIdFromAttribute(sd.attribute);
                    //リーダースキルの属性効果補正は今は入れてない
                    bh.unitData.Damage(power);
                    if (!bh.IsDead())
                    {
                        if (power > 0)
                        {
                            TDEffectManager.instance.setEffect(effId, bh.gameObject.transform.position);
                        }
                        bh.Play("Damage", 1);
                        OnSkillEffect(sd, bh);
                    }
                }
            }
		}
		effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);
        this.SetTouchEnable(true, true);
		Unpause();
		UIRoot_S201_Quest.instance.setButtonActive(true);
		yield return 0;
	}


    private Boolean isEnd(EndType checkType)
    {
        // Checks every end condition of the requested type and returns true if any is met.
        Boolean isEnd = false;
        TDQuestManager qm = TDQuestManager.instance;
        S201_QuestUserData qud = TDQuestManager.instance.userData;
        if (qm != null)
        {
            foreach (EndInfo info in qm.endInfo)
            {
                EndType type = (EndType)info.type;
                if (type == checkType)
                {
                    EndTriggerType ttype = (EndTriggerType)info.triggerType;
                    switch (ttype)
                    {
                        case EndTriggerType.EnemyAnnihilation:
                            // totalEnemyCount includes spawned minions, so 10 spawned and 10
                            // killed ends the quest, but a new minion raises the total again.
                            if (qm.totalEnemyCount - qm.killCount <= 0)
                            {
                                isEnd = true;
                            }
                            break;
                        case EndTriggerType.AllyAnnihilation:
                            if (qm.deadCount >= info.value)
                            {
                                isEnd = true;
                            }
                            break;
                        case EndTriggerType.BossSubjugation:
                            if (qm.killBossCount >= info.value)
                            {
                                isEnd = true;
                            }
                            break;
                        case EndTriggerType.PlayerLifeOut:
                            if (qud.life <= 0)
                            {
                                isEnd = true;
                            }
                            break;
                        case EndTriggerType.TimeOut:
                            // TimeOut compares battle seconds with the condition value.
                            if (this.time >= info.value)
                            {
                                isEnd = true;

                            }
                            break;

                    }
                }
            }
        }
        return isEnd;

    }



    private void ShowGameOver(ClearCode code)
    {
        // The time scale is reset first so the game-over effect runs at normal speed. Sound errors
        // are swallowed so that game over always proceeds.
        this.ResetTimeScale();
        try
        {
            TDSoundManager.Instance.StopBGM(true, 2.0f);
            TDSoundManager.Instance.PlaySE(this._ac_gameOver);
        }
        catch (System.Exception)
        {

        }

        StartCoroutine(this.CoGameOver(code));
    }

    private System.Collections.IEnumerator CoGameOver(ClearCode code)
    {
        yield return this.effectController.SyncPlayEffect(EffectCode.GameOver);

        // Drops are discarded before finishing, so a failed quest reports none.
        this._dropItemList.Clear();
        this.StartCoroutine(this.CoFinishQuest(code));
    }

    private void ShowWin()
    {
        // Entering Result stops PlayingUpdate from the next frame; touch is blocked with blackout.
        this.ResetTimeScale();
        this.Pause();
        this.SetTouchEnable(false);
        _ppPhase = PlayingPhase.Result;

        try
        {
            //勝利だったらクエストBGMストップ。勝利ファンファーレよ君が代わりだ。
            if (TDSoundManager.Instance.BGMVolume > 0.0f &&
                TDSoundManager.Instance.ExistBGM(TDSoundManager.BGM_WinAndResult))
            {
                TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_WinAndResult, true, 3.0f);
            }
        }
        catch (Exception ex)
        {
            // BGM errors are logged; the alert dialog appears only in debug builds.
            Debug.LogError(ex.Message);
            if (Debug.isDebugBuild)
            {
                TDSceneManager.instance.ShowAlertDialog(
                    DialogStyle.AlertDialog, null, null, "[調試時訊息]\n意外的錯誤\n" + ex.Message, "錯誤", false);
            }
        }

        StartCoroutine(CoFinishQuest(ClearCode.Clear));
    }

    private void checkAndWritePlayerPref(string key)
    {
        // Writes 1 only when the key is absent, so the first time a reward kind is dropped in this
        // area stays recorded.
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, 1);
        }
    }

    private IEnumerator CoFinishQuest(ClearCode code)
    {
        // Endless and normal quests use different finish requests and response handlers.
        TDQuestManager qm = TDQuestManager.instance;
        if (qm.isEndlessQuest)
        {
            yield return this.StartCoroutine(this.CoFinishEndlessQuest(code));
        }
        else
        {
            yield return this.StartCoroutine(this.CoFinishNormalQuest(code));
        }
    }

    private IEnumerator CoFinishNormalQuest(ClearCode code)
    {
        // The clear code is stored for the response handler; on a clear, the win effect plays and
        // the code waits for a key before the request.
        this.code = code;
        this._resultWindow.nextButton.gameObject.SetActiveRecursively(true);
        if (code == ClearCode.Clear)
        {
            yield return effectController.SyncPlayEffect(EffectCode.Win);
            yield return StartCoroutine(CoWaitForKey());
            effectController.UnsyncPlayEffect(EffectCode.HideWin);
            yield return 0;
        }

        // The listener is registered by method name before the request, and the handler removes
        // it.
        TDProtocolManager.AddProtocolListener(
            ProtocolId.FinishQuest, base.gameObject,
            "OnReceiveFinishQuestProtocol", 0,
            false);
        var service = new ProtocolService.FinishQuestService();
        service.request.clearCode = (int)code;
        service.request.clearRank = (int)CheckRank();
        var cardList = new List<int>();
        var skillList = new List<int>();
        var itemList = new List<int>();
        int vm = 0;
        int ep = 0;
        int lp = 0;
        int fp = 0;
        TDQuestManager qm = TDQuestManager.instance;
        // Currency drops are summed and id drops collected, and each reward kind writes its area
        // key with the kind number as passed. Two drops with vm 10 and 5 send vm 15.
        foreach (var item in _dropItemList)
        {
            string key = string.Empty;
            if (item.vm > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 1, 0);
                checkAndWritePlayerPref(key);
                vm += item.vm;
            }
            if (item.ep > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 7, 0);
                checkAndWritePlayerPref(key);
                ep += item.ep;
            }
            if (item.lp > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 8, 0);
                checkAndWritePlayerPref(key);
                lp += item.lp;
            }
            if (item.fp > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 6, 0);
                checkAndWritePlayerPref(key);
                fp += item.fp;
            }
            if (item.cardId > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 4, item.cardId);
                checkAndWritePlayerPref(key);
                cardList.Add(item.cardId);
            }
            if (item.skillId > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 5, item.skillId);
                checkAndWritePlayerPref(key);
                skillList.Add(item.skillId);
            }
            if (item.itemId > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 2, item.itemId);
                checkAndWritePlayerPref(key);
                itemList.Add(item.itemId);
            }
        }
        var cards = new int[cardList.Count];
        for (var i = 0; i < cardList.Count; i++)
        {
            cards[i] = 0;
            cards[i] = cardList[i];
        }
        var skills = new int[skillList.Count];
        for (var i = 0; i < skillList.Count; i++)
        {
            skills[i] = 0;
            skills[i] = skillList[i];
        }
        var items = new int[itemList.Count];
        for (var i = 0; i < itemList.Count; i++)
        {
            items[i] = 0;
            items[i] = itemList[i];
        }
        service.request.cards = cards;
        service.request.skills = skills;
        service.request.items = items;
        service.request.vm = vm;
        service.request.ep = ep;
        service.request.lp = lp;
        service.request.fp = fp;
        yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
    }

    public void OnReceiveFinishQuestProtocol(CommonProtocolEvent prt_event)
    {
        // Removes this object's listeners, applies the response to the user data and keeps the
        // stage rewards for the quest scene.
        TDProtocolManager.RemoveProtocolListener(base.gameObject);
        ProtocolService.FinishQuestService service = prt_event.protocolService as ProtocolService.FinishQuestService;
        var response = service.response;
        TDUserData user = TDDataManager.instance.userData;
        user.setFinishQuestResponse(service);
        this._s201_Quest.stageRewards = response.stageRewards;
        if (code == ClearCode.Clear)
        {
            StartCoroutine(CoShowResult(response.level, response.getExp, response.getEvPt, response.getVM, response.getLivePt, response.getFP, response.cards, response.getItems));
        }
        else
        {
            this.BackToAreaList();
        }
    }

    /// <summary>
    /// Same flow as the normal finish, plus the reach counter raised by endless subjugation kills.
    /// </summary>
    private IEnumerator CoFinishEndlessQuest(ClearCode code)
    {
        TDQuestManager qm = TDQuestManager.instance;
        this.code = code;
        this._resultWindow.nextButton.gameObject.SetActiveRecursively(true);
        if (code == ClearCode.Clear)
        {
            yield return effectController.SyncPlayEffect(EffectCode.Win);
            yield return StartCoroutine(CoWaitForKey());
            effectController.UnsyncPlayEffect(EffectCode.HideWin);
            yield return 0;
        }

        TDProtocolManager.AddProtocolListener(
            ProtocolId.FinishEndlessQuest, base.gameObject,
            "OnReceiveFinishEndlessQuestProtocol", 0,
            false);
        var service = new ProtocolService.FinishEndlessQuest();
        service.request.clearCode = (int)code;
        service.request.clearRank = (int)CheckRank();
        service.request.reach = qm.reach;
        var cardList = new List<int>();
        var skillList = new List<int>();
        var itemList = new List<int>();
        int vm = 0;
        int ep = 0;
        int lp = 0;
        int fp = 0;
        foreach (var item in _dropItemList)
        {
            string key = string.Empty;
            if (item.vm > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 1, 0);
                checkAndWritePlayerPref(key);
                vm += item.vm;
            }
            if (item.ep > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 7, 0);
                checkAndWritePlayerPref(key);
                ep += item.ep;
            }
            if (item.lp > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 8, 0);
                checkAndWritePlayerPref(key);
                lp += item.lp;
            }
            if (item.fp > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 6, 0);
                checkAndWritePlayerPref(key);
                fp += item.fp;
            }
            if (item.cardId > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 4, item.cardId);
                checkAndWritePlayerPref(key);
                cardList.Add(item.cardId);
            }
            if (item.skillId > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 5, item.skillId);
                checkAndWritePlayerPref(key);
                skillList.Add(item.skillId);
            }
            if (item.itemId > 0)
            {
                key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 2, item.itemId);
                checkAndWritePlayerPref(key);
                itemList.Add(item.itemId);
            }
        }
        var cards = new int[cardList.Count];
        for (var i = 0; i < cardList.Count; i++)
        {
            cards[i] = 0;
            cards[i] = cardList[i];
        }
        var skills = new int[skillList.Count];
        for (var i = 0; i < skillList.Count; i++)
        {
            skills[i] = 0;
            skills[i] = skillList[i];
        }
        var items = new int[itemList.Count];
        for (var i = 0; i < itemList.Count; i++)
        {
            items[i] = 0;
            items[i] = itemList[i];
        }
        service.request.cards = cards;
        service.request.skills = skills;
        service.request.items = items;
        service.request.vm = vm;
        service.request.ep = ep;
        service.request.lp = lp;
        service.request.fp = fp;
        yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
    }

    public void OnReceiveFinishEndlessQuestProtocol(CommonProtocolEvent prt_event)
    {
        TDProtocolManager.RemoveProtocolListener(base.gameObject);
        ProtocolService.FinishEndlessQuest service = prt_event.protocolService as ProtocolService.FinishEndlessQuest;
        var response = service.response;
        TDUserData user = TDDataManager.instance.userData;
        user.setFinishEndlessQuestResponse(service);

        TDEndlessData endlessData = TDDataManager.instance.currentEndlessData;
        // Endless progress from the response is merged into the current endless data before the
        // results show.
        endlessData.UpdateEndlessUserInfo(response.endlessUserInfo);

        this._s201_Quest.progressRewards = response.progressRewards;
        if (code == ClearCode.Clear)
        {
            StartCoroutine(CoShowResult(response.level, response.getExp,
                response.getEvPt, response.getVM, response.getLivePt,
                response.getFP, response.cards, response.getItems));
        }
        else
        {
            this.BackToAreaList();
        }
    }

    private ClearRank CheckRank()
    {
        TDQuestManager qm = TDQuestManager.instance;
        S201_QuestUserData user = qm.userData;
        // At full life the rank depends on deaths: S for none, A for 1 to 5, B for more. Otherwise
        // the remaining life ratio decides: 0.6 or more is C, 0.3 or more is D (so 0.5 is D), and
        // anything lower is E.
        if (user.life == user.lifeMax)
        {
            if (qm.deadCount == 0)
            {
                return ClearRank.s;
            }
            else if (qm.deadCount <= 5)
            {
                return ClearRank.a;
            }
            else
            {
                return ClearRank.b;
            }
        }
        else
        {
            float rank = user.life / user.lifeMax;
            if (rank >= 0.6)
            {
                return ClearRank.c;
            }
            else if (rank >= 0.3)
            {
                return ClearRank.d;
            }
            return ClearRank.e;
        }
    }

    private IEnumerator CoShowResult(int level, int exp, int ep, int vm, int lp, int fp, ProtocolStruct.CardInfo[] cards, ProtocolStruct.ItemInfo[] getItems)
    {
        // The rank is computed again here from the current life and death counts.
        _resultWindow.rank = CheckRank();

        _resultWindow.setParams(exp, ep, vm, lp, fp, cards, getItems);
        yield return StartCoroutine(CoShowWindow(_resultWindow, 0.5f));

        //リワード表示
        yield return _resultWindow.ShowRewards();

        //レベルアップ表示
        int diff = level;
        if (diff > 0)
        {
            TDUserData user = TDDataManager.instance.userData;
            _levelupWindow.SetLevel(user.level - diff, user.level);
            yield return StartCoroutine(CoShowWindow(_levelupWindow, 0.3f));
            yield return _levelupWindow.ShowLevelUp();
            yield return StartCoroutine(_levelupWindow.CoFadeout(0.2f));
        }
        else
        {
            yield return StartCoroutine(CoWaitForKey());
        }
        yield return StartCoroutine(_resultWindow.CoFadeout(0.2f));

        // A guest who is not yet a friend is offered while friend slots remain; that path returns
        // early and leaves BackToAreaList to the friend window's close handler.
        if (TDQuestManager.instance.guestInfo != null)
        {
            OtherPlayerInfo guestInfo = TDQuestManager.instance.guestInfo;
            FriendState state = (FriendState)guestInfo.friendState;
            if (state == FriendState.Other &&
                TDDataManager.instance.userData.friends < TDDataManager.instance.userData.maxFriends)
            {
                _friendWindow.widget.SetItemContent(new TDOtherPlayerInfo(TDQuestManager.instance.guestInfo));
                StartCoroutine(CoShowWindow(_friendWindow, 0.5f));
                yield break;
            }
        }
        this.BackToAreaList();

    }

    private void OnCloseFriendWindow(Dialog result)
    {
        StartCoroutine(CoCloseFriendWindow(result));
    }

    private IEnumerator CoCloseFriendWindow(Dialog result)
    {
        // YES sends a friend request with default status handling off, so OnReceiveFriendProtocol
        // shows its own result; NO returns at once.
        if (result == Dialog.YES)
        {
            TDProtocolManager.AddProtocolListener(ProtocolId.FriendRequest, base.gameObject, "OnReceiveFriendProtocol", 0, false);
            var service = new ProtocolService.FriendRequest();
            service.isUseDefaultStatusErrorHandler = false;

            service.request.userId = TDQuestManager.instance.guestInfo.userId;

            yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
        }
        else
        {
            this.BackToAreaList();
        }
        yield return 0;
        StartCoroutine(_friendWindow.CoFadeout(0.2f));
    }

    public void OnReceiveFriendProtocol(CommonProtocolEvent prt_event)
    {
        TDProtocolManager.RemoveProtocolListener(base.gameObject);
        ProtocolService.FriendRequest service = prt_event.protocolService as ProtocolService.FriendRequest;
        // Status 0 shows a confirmation whose close callback, OnCloseFriendRequestResult, returns
        // to the area list; any other status shows the error and returns immediately.
        if (service.response.status == 0)
        {
            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "OnCloseFriendRequestResult", base.gameObject,
                "好友申請已發送", "好友申請", false);
        }
        else
        {
            TDSceneManager.instance.ShowProtocolStatusDialog((int)service.resultCode, service.response.status, null, null);
            this.BackToAreaList();
        }
    }

    public void OnCloseFriendRequestResult()
    {
        this.BackToAreaList();
    }

    private void BackToAreaList()
    {
        // Units are returned to the unit manager before the lists are released, then the quest
        // scene moves to its next phase.
        this.Unpause();
        this.RemoveAllUnit();
        this.Release();
        this._s201_Quest.UpdatePhase();
    }

    public void ShowContinue()
    {
        // The game stays paused while the window is open, so PlayingUpdate does not check the lose
        // condition again until OnReceiveContinueProtocol unpauses.
        this.Pause();
        this.SetTouchEnable(false, true);

        TDQuestManager qm = TDQuestManager.instance;
        // Continuing is offered only when contFlag is 1; any other value retires straight away.
        if (qm.contFlag == 1)
        {
            TDUserData user = TDDataManager.instance.userData;
            _continueWindow.SetOrb(user.orbCnt);
            StartCoroutine(CoShowWindow(_continueWindow, 0.5f));
        }
        else
        {
            ShowGameOver(ClearCode.Retire);
        }
    }

    private void OnCloseContinueWindow(Dialog result)
    {
        StartCoroutine(CoCloseContinueWindow(result));
    }

    private IEnumerator CoCloseContinueWindow(Dialog result)
    {
        // The window fades out before the request is sent or the quest is retired.
        yield return StartCoroutine(_continueWindow.CoFadeout(0.2f));
        if (result == Dialog.YES)
        {
            TDProtocolManager.AddProtocolListener(ProtocolId.ContinueQuest, base.gameObject, "OnReceiveContinueProtocol", 0, false);
            var service = new ProtocolService.ContinueQuestService();

            yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
        }
        else
        {
            ShowGameOver(ClearCode.Retire);
        }

    }

    public void OnReceiveContinueProtocol(CommonProtocolEvent prt_event)
    {
        TDQuestManager qm = TDQuestManager.instance;
        TDProtocolManager.RemoveProtocolListener(base.gameObject);
        ProtocolService.ContinueQuestService service = prt_event.protocolService as ProtocolService.ContinueQuestService;
        TDUserData user = TDDataManager.instance.userData;
        // The orb count from the response replaces the local one.
        user.orbCnt = service.response.orb;

        //周囲にノックバック。
        if (qm.continueKnockBackRange > 0)
        {
            Debug.Log("KnockbackRange : " + qm.continueKnockBackRange);
            foreach (BaseUnitBehaviour bh in this._unitAllList)
            {
                if (!bh.IsPlayerSide())
                {
                    TargetKnockback(bh, qm.continueKnockBackRange);
                }
            }
        }
        else
        {
            Debug.Log("KnockbackRange is Under 0 : " + qm.continueKnockBackRange);
        }
        TDQuestManager.instance.DoContinue();
        SetTouchEnable(true, true);
        Unpause();
    }

    /*
     * Utility
     */

    public void Pause()
    {
        // Pauses the game and hides the battle buttons; Unpause shows them again before resuming.
        S201_QuestUtil.PauseGame();
        UIRoot_S201_Quest.instance.setButtonActive(false);
    }

    public void Unpause()
    {
        UIRoot_S201_Quest.instance.setButtonActive(true);
        S201_QuestUtil.UnPauseGame();
    }

    public Vector3 touchEventToWorldPosition(CommonTouchEvent e)
    {
        Camera camera = e.commonTouch.viewCamera;
        return camera.ScreenToWorldPoint(e.touchPoint);
    }

    private IEnumerator CoShowWindow(FadeWindow window, float duration)
    {
        // The window's tweens take the given duration while the fade-in is fixed at 0.5 s; the
        // coroutine waits only for the given duration.
        UITweener[] tweens = window.gameObject.GetComponents<UITweener>();
        foreach (UITweener tween in tweens)
        {
            tween.duration = duration;
            tween.enabled = true;
        }
        StartCoroutine(window.CoFadein(0.5f));
        window.gameObject.SetActiveRecursively(true);
        yield return new WaitForSeconds(duration);
    }

    private void RemoveAllUnit()
    {
        // Player units are removed from their list during the loop, but _unitAllList itself is
        // cleared only after it, so the iteration stays valid.
        foreach (BaseUnitBehaviour unit in this._unitAllList)
        {
            if (unit.IsPlayerSide())
            {
                this._unitPlayerList.Remove(unit);
            }
            TDUnitManager.instance.unsetUnit(unit.gameObject);
        }
        this._unitAllList.Clear();
    }

    private void OnTapPauseButton()
    {
        // The pause button calls S201_QuestUtil directly instead of Pause or Unpause, so the
        // battle buttons stay active; leader skill and speed-up are disabled while paused.
        if (!UIRoot_S201_Quest.instance.isPause)
        {
            SetTouchEnable(false, true);
            S201_QuestUtil.PauseGame();
            UIRoot_S201_Quest.instance.SetLeaderSkillEnable(false);
            UIRoot_S201_Quest.instance.isPause = true;
            UIRoot_S201_Quest.instance.speedUpButton.isEnabled = false;
            UIRoot_S201_Quest.instance.pauseBackground.spriteName = "btl_right_botom_play";
        }
        else
        {
            SetTouchEnable(true, true);
            S201_QuestUtil.UnPauseGame();
            UIRoot_S201_Quest.instance.SetLeaderSkillEnable(true);
            UIRoot_S201_Quest.instance.isPause = false;
            UIRoot_S201_Quest.instance.speedUpButton.isEnabled = true;
            UIRoot_S201_Quest.instance.pauseBackground.spriteName = "btl_right_botom_stp";
        }
    }

    private void SetTouchEnable(Boolean value, Boolean isBlackout = true)
    {
        // Sets the drop gate, the card UI and every unit's touch flag; the null check allows calls
        // before Start has made the list.
        this.touchEnable = value;
        UIRoot_S201_Quest.instance.setCardTouchEnable(value, isBlackout);
        if (this._unitAllList != null)
        {
            foreach (BaseUnitBehaviour bh in this._unitAllList)
            {
                bh.unit.touchEnabled = value;
            }
        }
    }

    private void OnPressSpeedButton()
    {
        // Holding the button plays at triple speed and releasing it returns to normal;
        // OnClickSpeedButton toggles instead.
        this.SetTimeScale(speedUpSpeed);
        this._isSpeedUp = true;
    }

    private void OnReleaseSpeedButton()
    {
        this.SetTimeScale(1f);
        this._isSpeedUp = false;
    }

    private void OnClickSpeedButton()
    {
        if (!_isSpeedUp)
        {
            this.SetTimeScale(speedUpSpeed);
        }
        else
        {
            this.SetTimeScale(1f);
        }
        this._isSpeedUp = !this._isSpeedUp;
    }

    private void SetTimeScale(float t)
    {
        UISprite sprite = UIRoot_S201_Quest.instance.speedUpButton.tweenTarget.GetComponent<UISprite>();
        // Time.timeScale is global, so every deltaTime-based value and WaitForSeconds scale with
        // it.
        Time.timeScale = t;
    }

    private void ResetTimeScale()
    {
        // Always resets to 1, whatever the speed-up state.
        float orgTimeScale = this._isSpeedUp ? speedUpSpeed : 1f;
        this.SetTimeScale(1f);
    }


    private void OnTapMenuButton()
    {
        // The menu buttons stay disabled until the show animation finishes in onShowMenu.
        this.Pause();
        this.SetTouchEnable(false, true);
        this._option.buttonEnable = false;
        ActiveAnimation anim = this._option.ShowOption();
        anim.onFinished = new ActiveAnimation.OnFinished(this.onShowMenu);
    }

    private void OnTapMenuClose()
    {
        this._option.buttonEnable = false;
        ActiveAnimation anim = this._option.HideOption();
        anim.onFinished = new ActiveAnimation.OnFinished(this.onHideMenu);
    }

    private void onShowMenu(ActiveAnimation anim)
    {
        this._option.buttonEnable = true;
    }

    private void onClosedMenu()
    {
        SetTouchEnable(true, true);
        Unpause();
    }

    private void onHideMenu(ActiveAnimation anime)
    {
        // If the pause button had not paused the game, touch and play resume 0.5 s later through
        // onClosedMenu; otherwise only the menu and pause buttons are enabled again and the game
        // stays paused.
        if (!UIRoot_S201_Quest.instance.isPause)
        {
            //メニュー閉じたあとSetTouchEnableしないとせきでボタンが効かなくなった。これでどう？
            Invoke("onClosedMenu", 0.5f);
        }
        else
        {
            UIRoot_S201_Quest.instance.menuButton.isEnabled = true;
            UIRoot_S201_Quest.instance.pauseButton.isEnabled = true;
        }
    }
    private void OnTapMenuRetire()
    {
        // The confirmation routes to onCloseRetireConfirm by method name.
        TDSceneManager.instance.ShowAlertDialog(DialogStyle.ConfirmDialog, "onCloseRetireConfirm", gameObject, "退出將無法取得至今的戰利品。\n確認嗎？", "任務退出", true);
    }

    private void onCloseRetireConfirm(Dialog dialog)
    {
        // On YES the menu is hidden first and the retire runs when its animation finishes; NO
        // leaves the menu open.
        if (dialog == Dialog.YES)
        {
            this._option.buttonEnable = false;
            ActiveAnimation anim = this._option.HideOption();
            anim.onFinished = new ActiveAnimation.OnFinished(this.onRetire);
        }
    }

    private void onRetire(ActiveAnimation anime)
    {
        // Retiring ends the quest as a game over with the Retire clear code, so the drops are
        // discarded.
        ShowGameOver(ClearCode.Retire);
    }

    /// <summary>
    /// The shown transitions are Start → WaitFirstSummon, InitializeSummonButtle → Playing and
    /// ShowWin → Result.
    /// </summary>
    private enum PlayingPhase
    {
        None,
        WaitFirstSummon,
        Playing,
        Result,
        End,
    }
}
