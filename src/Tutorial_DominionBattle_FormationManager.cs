/*
 * Runs the placement phase of a tutorial territory battle and keeps the player's placement.
 * PlayFormation starts a coroutine that blocks input and plays the intro: the status display, the
 * footer animation, enemy units sliding from the summoner into their grid cells, the dealing of
 * the hand and the navigator explanation. The coroutine then hooks the drag events, sizes and
 * initialises the ally grid, releases input and waits until editing ends. The placement lives in
 * _gridFormation, one card slot per ally-grid cell; SetCardToGrid, RemoveCardFromGrid and the
 * auto-placement handler edit it, and ShowStatus sums it row by row into per-line attack and HP.
 * Finishing sets _isEditFinished, which ends the coroutine, stores a battle protocol object and
 * raises onFormationFinishedEvent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * 新・領地争奪戦フォーメーション画面.
 * 
 * シーンのルート(Scenes/Dominion/Menu_Battle.prefab)にアタッチ.
 * 
 * 
 * @version 2011.10.19
 */ 
public class Tutorial_DominionBattle_FormationManager : MonoBehaviour
{
    /// <summary>
    /// Key type for playingLocker.
    /// </summary>
    public enum PlayingCommand
    {
        None                = 0,    //! 無
		EditFormation       = 1,    //! フォーメーション編集 / isExclusiveな演出系をブロック
    }
    
    //==============================================================================
	// プライベートメンバ変数.
	//------------------------------------------------------------------------------
    [SerializeField] private Tutorial_DominionBattle_Player _player = null;     //!< プレイヤークラス
    [SerializeField] private Camera _uiCamera = null;                           //!< ユーザーインターフェイスカメラ
    [SerializeField] private Tutorial_DominionBattle_Footer _footer = null;       //!< フッタ参照
    [SerializeField] private Collider _dragCollider = null;                     //!< 未配置領域での手放しコライダ

    /// <summary>
    /// One status display per grid row; ShowStatus fills entry i from row i of the placement.
    /// </summary>
    [SerializeField] private DominionLineStatus[] _lineStatus = null;
    [SerializeField] private UIPanel _cardDragPanel = null;                     //!< ドラッグカードのパネル

    [SerializeField] private GameObject _viewStatus;        //!< 戦力表示ビュー

    [SerializeField] private GameObject _affliationStatusRoot;

    /// <summary>
    /// Polled by CoPlayFormation; once true the coroutine ends, and OnFinishMakingFormation ignores
    /// further calls.
    /// </summary>
    bool _isEditFinished = false;                           //!< 編集を終了したか

	//==============================================================================
	// プロパティ.
	//------------------------------------------------------------------------------
    public LockCounter<Tutorial_DominionBattle_FormationManager.PlayingCommand> playingLocker { get; private set; }    // 演出カウンタ

    public Tutorial_DominionBattle_Player player { get { return _player; } }           //!< 戦闘要素の親

    public Tutorial_DominionBattle_Footer footer { get { return _footer; } }

    public ProtocolService.DominionBattle protocolService { get; private set; }

    public UIPanel cardDragPanel { get { return _cardDragPanel; } }
    [SerializeField] private GameObject _promptArrow;
    //==============================================================================
	// イベントの定義.
	//------------------------------------------------------------------------------

    public Action<TDCardData> onRegistedFormationEvent = null;      //!< カードを登録した
    public Action<TDCardData> onUnregistedFormationEvent = null;    //!< カードの登録を解除した

    public Action<Tutorial_DominionBattle_FormationManager> onFormationFinishedEvent = null;    //!< 編集が終了した

    public Action<Tutorial_DominionBattle_FormationManager> onStartFormationEvent = null;      //!< 編集が開始した

    //==============================================================================
	// public メソッド.
	//------------------------------------------------------------------------------
    /**
     * フォーメーション演出処理.
     */
    public Coroutine PlayFormation()
	{
        // The handler is added before the coroutine starts, so a placement made at any point
        // during the phase can hide the prompt arrow. The coroutine is started by name, so it can
        // also be stopped by name.
        onRegistedFormationEvent += OnRegistedFormation;
		return StartCoroutine("CoPlayFormation");
	}

    /// <summary>
    /// Runs on each registration, but acts only while the prompt arrow is shown: it hides the arrow
    /// and unsubscribes itself, so later placements no longer reach it.
    /// </summary>
    private void OnRegistedFormation(TDCardData cardData)
    {
        if(_promptArrow.gameObject.active)
        {
            this.onRegistedFormationEvent -= OnRegistedFormation;
            _promptArrow.gameObject.SetActiveRecursively(false);
        }
    }

    /**
     * フォーメーション演出コルーチン処理.
     */
    private IEnumerator CoPlayFormation()
	{
		// Input stays blocked for the whole intro and is released only just before the wait for
		// the end of editing.
		TDSceneManager.instance.BlockControl(true);

        _player.effect.HideFilter();
        
        yield return new WaitForSeconds(0.5f);

        _affliationStatusRoot.SetActiveRecursively(true);
        _affliationStatusRoot.animation.Play();
        TDGameObjectUtility.PlayAnimation(_footer.animation, "Anim_Dominion_Footer_InOut", true);
        

        // 自由編成カードが現れる
        yield return null;   //(←ボタンを無効化する際に、NGUIが初期化されていないと処理が失敗する)
        // Listeners such as the ally grid react here, for example by fading their view in.
        if(onStartFormationEvent!=null)
            onStartFormationEvent(this);
        
        // 適当にインターバル
        yield return new WaitForSeconds(1f);
        
        // 手札カードの配布
        _footer.DealCards(_player.resource.allyUICards);
        
        
        // 敵ユニットのセット
        foreach(Tutorial_DominionBattle_Unit unit in _player.resource.enemyUnits )
        {
            // Each enemy unit starts at the summoner at a tenth of its size and tweens to its cell
            // at full size. The tween time grows with distance: 800 units of distance give 0.4 s,
            // with the card fading in over 0.2 s. The 0.1 s wait per unit makes the slides
            // overlap.
            unit.InitializeBattleEnemyFormation(this);
            
            // The placement entry is read with index 1 as the column and index 2 as the row of the
            // enemy grid.
            int[] formation = Tutorial_DominionBattle_Resource.GetPlacement(unit.cardData.seqId, _player.resource.enemyFormationSepMap);
            Vector3 begin = _player.enemySummoner.transform.localPosition;
            Vector3 to = _player.enemyGrid.GetUnitPos(formation[1], formation[2]);
            float distance = Vector3.Distance(to, begin);
            unit.transform.localPosition = begin;
            unit.transform.localScale = new Vector3(0.1f, 0.1f, 1);
            float duration = distance * 0.0005f;
            TweenScale.Begin(unit.gameObject, duration, Vector3.one);
            TweenPosition.Begin(unit.gameObject, duration, to);
            unit.stageCard.FadeIn(duration * 0.5f);
            TDSoundManager.Instance.PlaySE(TDSoundManager.SE_Slide, false);
            yield return new WaitForSeconds(0.1f);
        }


        // At this point drag start and end only highlight the grid cells that suit the card's
        // attack type and then clear them.
        foreach(Tutorial_DominionBattle_UICard allyCard in _player.resource.allyUICards)
        {
            allyCard.dragCardStartEvent += OnDominionDragCardStart;
            allyCard.dragCardEndEvent += OnDominionDragCardEnd;
        }

        foreach(Tutorial_DominionBattle_Unit unit in _player.resource.allyUnits)
        {
            unit.dragUnitStartEvent += OnDominionDragCardStart;
            unit.dragUnitEndEvent += OnDominionDragCardEnd;
        }
        

		// One slot per ally-grid cell, all null at first. It must exist before any grid edit,
		// status calculation or cell lookup in this class.
		_gridFormation = new TDCardData[_player.allyGrid.countCell];
        
        _player.allyGrid.InitializeGrid(this);





        yield return 1f;

        yield return StartCoroutine(CoDescription());
        
        yield return 1f;

        _player.effect.ShowVSIcon();

        yield return 2f;
        
        // The arrow stays up until the first card registration hides it, through
        // OnRegistedFormation.
        _promptArrow.gameObject.SetActiveRecursively(true);





        // Raised before the ally units and hand cards are switched into formation mode.
        if (onDealCardFinished != null)
            onDealCardFinished();

        // 味方
        foreach(Tutorial_DominionBattle_Unit unit in _player.resource.allyUnits)
        {
            if(unit != null)
                unit.InitializeBattleAllyFormation();
        }
        
        // 手札
        foreach(Tutorial_DominionBattle_UICard card in _player.resource.allyUICards)
        {
            card.InitializeBattleFormation(this);
        }


        // Control is handed to the player; from here the grid edits and the finish button drive
        // the state.
        TDSceneManager.instance.BlockControl(false);
        
        // Keeps PlayFormation's coroutine running until OnFinishMakingFormation or
        // OnReceivePrtDominionBattle sets the flag, so callers that yield on it resume after
        // editing.
        while(_isEditFinished == false)
        {
            yield return null;
        }


    }

    public Action onDealCardFinished = null;

    [SerializeField] private UIButton _btnAuto;

    /// <summary>
    /// Moves the navigator into view and plays a fixed series of messages by id. During one message
    /// it points the arrow at the auto-placement button, then hides the arrow, and at the end moves
    /// the navigator out of view.
    /// </summary>
    private IEnumerator CoDescription()
    {
        NaviMessage naviMessage = _player.naviMessage;
        NaviArrow naviArrow = _player.naviArrow;
        
        yield return _player.naviMessage.Move( NaviCharacter.Position.Center, NaviCharacter.Position.Bottom );
        yield return naviMessage.TalkMessage(11402);
        yield return naviMessage.TalkMessage(11403);
        yield return naviMessage.TalkMessage(11404);


        naviArrow.chaseTarget = _btnAuto.transform;
        naviArrow.far = 50.0f;
        naviArrow.rotZ = 180.0f;
        naviArrow.ShowArrow();

        yield return naviMessage.TalkMessage(11908);

        naviArrow.HideArrow(false);
        
        yield return naviMessage.TalkMessage(11405);

        yield return naviMessage.TalkMessage(11909);

        yield return naviMessage.Move( NaviCharacter.Position.BottomOut, NaviCharacter.Position.None );
    }

	/**
	 * 画面位置からドラッグ位置へ.
	 */
	public bool TryScreenToDrag( Vector2 screenPoint, ref Vector3 dragPos)
	{
		// Casts a ray from the main camera against the drag collider only. The collider is enabled
		// just for this test and disabled again afterwards. On a hit, dragPos gets the point in
		// the collider's local space; on a miss it is left unchanged and false is returned.
		_uiCamera = Camera.mainCamera;

		Ray uiRay = _uiCamera.ScreenPointToRay(screenPoint);

        _dragCollider.enabled = true;
        RaycastHit hitInfo;
        bool isHit = _dragCollider.Raycast(uiRay, out hitInfo, 100000000f);
        if (isHit)
        {
        	dragPos = _dragCollider.transform.InverseTransformPoint(hitInfo.point);
        }
        _dragCollider.enabled = false;

        return isHit;
	}

    //==============================================================================
	// 計算イメージ用フォーメーションマップ.
	//------------------------------------------------------------------------------
	TDCardData[] _gridFormation = null;

	/// <summary>
    /// 格納位置のカードを取得.
    /// </summary>
    /// <param name="cellIndex"></param>
    /// <returns>格納位置のカード</returns>
    public TDCardData GetFormatedCard(int cellIndex)
    {
    	// Returns null for an empty cell. It throws if called before the grid is allocated or with
    	// an index outside 0..countCell-1.
    	return _gridFormation[cellIndex];
    }

    //==============================================================================
	// ステータスの計算.
	//------------------------------------------------------------------------------
	/**
	 * 戦力値表示ビュー.
	 */
	public void ShowStatus()
    {
        // Fades the view in from its current alpha, with a time proportional to the remaining
        // distance: alpha 0.4 takes 0.3 s. OnShowStatusFinished then chains the hold and fade-out,
        // so each call restarts that sequence.
        _viewStatus.SetActiveRecursively(true);
        TweenAlphaChildren tween = _viewStatus.GetComponent<TweenAlphaChildren>();
        tween.from = tween.alpha;
        tween.to = 1.0f;
        tween.delay = 0.0f;
        tween.duration = 0.5f * (tween.to - tween.from);
        tween.onFinished = OnShowStatusFinished;
        tween.Reset();
        tween.Play(true);

        List<TDCardData> tempCardList = new List<TDCardData>();
        for (int i = 0; i < _lineStatus.Length; i++)
        {
            DominionLineStatus line = _lineStatus[i];
            tempCardList.Clear();

            // Row i covers cells i*countCellX up to i*countCellX+countCellX-1. With 3 columns, row
            // 1 holds cells 3, 4 and 5.
            for (int j = 0, index = i * _player.allyGrid.countCellX; j < _player.allyGrid.countCellX; j++, index++)
            {
                tempCardList.Add(_gridFormation[index]);
            }

            line.currentAtk = GetAtkPoint(tempCardList);
            line.currentHP = GetHpPoint(tempCardList);
        }
    }

    /// <summary>
    /// 指定カードのリストから対象のATKを取得
    /// </summary>
    /// <param name="cards">指定カードの配列</param>
    /// <returns>対象列のスコア</returns>
    public int GetAtkPoint(IEnumerable<TDCardData> cards)
    {
        // Sums the adjusted attack of the placed cards and skips null entries. Cards not on the
        // grid add 0 through the single-card overload.
        int point = 0;

        foreach(TDCardData card in cards)
        {
            if (card != null)
                point += GetAtkPoint(card);
        }

        return point;
    }

    /// <summary>
    /// 指定カードのリストから対象のHPを取得
    /// </summary>
    /// <param name="cards">指定カードの配列</param>
    /// <returns>対象列のスコア</returns>
    public int GetHpPoint(IEnumerable<TDCardData> cards)
    {
        int point = 0;

        foreach (TDCardData card in cards)
        {
            if (card != null)
                point += GetHpPoint(card);
        }

        return point;
    }

    /// <summary>
    /// 指定カードの現在の攻撃力を取得
    /// </summary>
    /// <param name="card">指定カード</param>
    /// <returns>攻撃力</returns>
    public int GetAtkPoint(TDCardData card)
    {
        // A card counts only if it is on the grid. Its attack is scaled by a factor that depends
        // on its column and attack type, then truncated: atk 99 with a factor of 1.1 gives 108.
        int registedIndex = GetRegistedIndex(card.seqId);

        if (registedIndex == -1)
            return 0;

        // 攻撃力が増加
        float bonus = TDCardUtility.GetDominionAtkMod(_player.allyGrid.GetCellIndexX(registedIndex), (AtkType)card.atkType);

        return (int)(card.atk * bonus);
    }

    /// <summary>
    /// 指定カードの現在のHPを取得
    /// </summary>
    /// <param name="card">指定カード</param>
    /// <returns>HP</returns>
    public int GetHpPoint(TDCardData card)
    {
        // Same as the attack version: 0 off the grid, otherwise HP times the column and type
        // factor, truncated.
        int registedIndex = GetRegistedIndex(card.seqId);

        if (registedIndex == -1)
            return 0;

        float bonus = TDCardUtility.GetDominionHpMod(_player.allyGrid.GetCellIndexX(registedIndex), (AtkType)card.atkType);

        return (int)(card.hp * bonus);
    }


    private void OnShowStatusFinished(UITweener tween)
    {
        // Holds the view fully visible for 5 s, fades it out over 2 s, then deactivates it.
        TweenAlphaChildren myTween = tween as TweenAlphaChildren;

        myTween.from = 1.0f;
        myTween.to = 0.0f;
        myTween.delay = 5.0f;
        myTween.duration = 2.0f;
        myTween.onFinished = OnHideStatusFinished;
        myTween.Reset();
        myTween.Play(true);
    }

    private void OnHideStatusFinished(UITweener tween)
    {
        _viewStatus.SetActiveRecursively(false);
    }

    //==============================================================================
	// 割り当てボタンイベント.
	//------------------------------------------------------------------------------
    
    private Dictionary<int, int> _autoFormations = null;

    /// <summary>
    /// Moves the ally units to the cells of the preset auto formation. The map from seqId to cell
    /// is built on the first call only; Dictionary.Add throws if two units share a seqId. If every
    /// mapped card already sits in its cell, nothing moves. Otherwise cards that sit in their own
    /// cell are kept, all other cells are cleared, and each unit not kept is placed and announced.
    /// Every card found on the grid must have an entry in the map, or the lookup throws.
    /// </summary>
    private void OnMakeAutoFormation()
    {
        TDSceneManager.instance.BlockControl(true);

        if (_autoFormations == null)
        {
            _autoFormations = new Dictionary<int, int>();
            foreach (Tutorial_DominionBattle_Unit unit in _player.resource.allyUnits)
            {
                int[] formation = DominionBattleResource.GetPlacement(unit.cardData.seqId, _player.resource.allyAutoFormation);
                int index = _player.allyGrid.GetCellIndex(formation[1], formation[2]);
                _autoFormations.Add(unit.cardData.seqId, index);
            }
        }

        bool isModifyRequire = false;

        foreach(int seqId in _autoFormations.Keys)
        {
            TDCardData card = _gridFormation[_autoFormations[seqId]];
            if (card == null || card.seqId != seqId)
            {
                isModifyRequire = true;
                break;
            }
        }

        if (!isModifyRequire)
        {
            Debug.Log("再配置の必要なし");
        }
        else
        {
            List<TDCardData> whitelist = new List<TDCardData>();

            // 存在チェック&消去
            for (int i = 0; i < _gridFormation.Length; i++)
            {
                TDCardData card = _gridFormation[i];
                if (card != null)
                {
                    if (i != _autoFormations[card.seqId])
                    {
                        _gridFormation[i] = null;
                    }
                    else
                    {
                        whitelist.Add(card);
                    }
                }
            }

            // 登録
            for (int i = 0; i < _player.resource.allyUnits.Length; i++)
            {
                Tutorial_DominionBattle_Unit unit = _player.resource.allyUnits[i];

                if (!whitelist.Contains(unit.cardData))
                {
                    unit.transform.parent = _player.stageUnitLayer.transform;
                    _gridFormation[_autoFormations[unit.cardData.seqId]] = unit.cardData;
                    // Invoked only when a handler is attached; PlayFormation attaches one here,
                    // but it removes itself after the first placement, so it may be null later.
                    if (onRegistedFormationEvent != null)
                        onRegistedFormationEvent(unit.cardData);
                }
            }
        }

        TDSceneManager.instance.BlockControl(false);

        // Every ally unit now has a cell, so finishing is allowed.
        _footer.enabledStartButton = true;
        
        ShowStatus();
    }

    //==============================================================================
	// 中断ボタンイベント.
	//------------------------------------------------------------------------------
	private void OnTapButtonBack() {
        // The dialog reports back by method name to this object, which is why
        // OnCloseBackAlertDialog is found without a direct reference.
        TDSceneManager.instance.ShowAlertDialog(DialogStyle.YesNoDialog, "OnCloseBackAlertDialog", this.gameObject, "確定中斷嗎","中斷", false);
    }
    
    private void OnCloseBackAlertDialog(Dialog dialog)
    {
        // Only YES leaves, and it returns to the territory menu scene; any other answer keeps the
        // player in formation.
        if (dialog == Dialog.YES)
        {
            TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_001_Menu, null);
        }
    }

    //==============================================================================
	// 編成完了ボタンイベント.
	//------------------------------------------------------------------------------
	private void OnFinishMakingFormation() {

        // Builds one position per occupied cell, with its column and row taken from the cell
        // index. It fills a protocol object with the request fields and with fixed response values
        // for ten lines, and stores the object for listeners of onFormationFinishedEvent to read.
        // Setting _isEditFinished ends CoPlayFormation's wait.
        if (_isEditFinished)
            return;

        // 味方キャラクタ配列の生成
        List<ProtocolService.DominionBattle.SelefPosition> positionList = new List<ProtocolService.DominionBattle.SelefPosition>();
        for (int i = 0; i < _gridFormation.Length; i++)
        {
            if (_gridFormation[i] == null)
                continue;
            positionList.Add(new ProtocolService.DominionBattle.SelefPosition()
                {
                	 seqId = _gridFormation[i].seqId
                	,x = _player.allyGrid.GetCellIndexX(i)
                	,y = _player.allyGrid.GetCellIndexY(i)
                });
        }
        

        ProtocolService.DominionBattle api = new ProtocolService.DominionBattle();


        api.messageReceiver = this.gameObject;
        api.onClosedStatusErrorDialog = "OnProtocolStatusError";
        
        // 送信
        api.request.enemyUserId = _player.resource.enemyUserId;
        // The player's deck id is fixed at 1 here; the enemy deck and battle ids come from the
        // resource.
        api.request.deckId = 1;
        api.request.enemyDeckId = _player.resource.enemyDeckId;
        api.request.battleId = _player.resource.battleId;
        api.request.selfPositions = positionList.ToArray();

        // 適当ダミーレスポンス
        api.response.getBp = 200;
        api.response.getBpToday = 200;
        api.response.getVm = 200;
        api.response.lines = new ProtocolService.DominionBattle.Line[10];
        for(int i=0; i < 10; i++)
        {
            ProtocolService.DominionBattle.Line line = new ProtocolService.DominionBattle.Line();
            
            line.lineNo = i;

            line.selfAtk = 10;
            line.selfHp = 10;
            line.enemyAtk = 1;
            line.enemyHp = 1;

            api.response.lines[i] = line;
        }

        this.protocolService = api;

        _isEditFinished = true;

        if (onFormationFinishedEvent != null)
            onFormationFinishedEvent(this);
	}

    //==============================================================================
	// プロトコルの返答.
	//------------------------------------------------------------------------------
    private void OnReceivePrtDominionBattle(CommonProtocolEvent prt_ev) {
        // Takes the received protocol object, stores it, copies its total battle points into the
        // user data, then finishes in the same way as OnFinishMakingFormation.
        TDProtocolManager.RemoveProtocolListener(this.gameObject);
        ProtocolService.DominionBattle api = prt_ev.protocolService as ProtocolService.DominionBattle;
        
        this.protocolService = api;

        TDDataManager.instance.userData.battlePt = api.response.totalBp;

        _isEditFinished = true;

        if (onFormationFinishedEvent != null)
            onFormationFinishedEvent(this);
    }


	//==============================================================================
	// フォーメーションユーティリティ.
	//------------------------------------------------------------------------------
    /** 
     * フォーメーションに登録されたカードが格納されているindexを返す.
     */
    public int GetRegistedIndex(int seqId) {

        // Linear scan that returns the first cell holding the seqId, or -1 when the card is not
        // placed.
        bool isFind = false;        
        int index=0;
        for(; index < _gridFormation.Length; index++)
        {
            if (_gridFormation[index] == null)
                continue;

            if(_gridFormation[index].seqId == seqId)
            {
                isFind = true;
                break;
            }
        }

        if (isFind)
            return index;

        return -1;
    }
    
    /// <summary>
    /// Clears only the first cell holding the seqId and does nothing if the card is not placed. A
    /// removal makes the formation incomplete, so the start button is disabled and the status is
    /// redrawn.
    /// </summary>
    public void RemoveCardFromGrid(int seqId)
    {
        for(int index=0; index < _gridFormation.Length; index++)
        {
            if (_gridFormation[index] == null)
                continue;

            if (_gridFormation[index].seqId == seqId)
            {
                TDCardData card = _gridFormation[index];
                _gridFormation[index] = null;
                if(onUnregistedFormationEvent != null)
                    onUnregistedFormationEvent(card);

                _footer.enabledStartButton = false;

                ShowStatus();

                break;
            }
        }
    }
    
    /// <summary>
    /// Places card_set in cell index_set and swaps if the card was already placed. For example,
    /// with A in cell 2 and B in cell 5, SetCardToGrid(A, 5) leaves A in 5 and B in 2, and B is
    /// announced as registered again. If A was not placed, B goes back to the hand and is announced
    /// as unregistered. Placing a card onto its own cell returns at once.
    /// </summary>
    public void SetCardToGrid(TDCardData card_set, int index_set) {
        TDCardData oldCard = null;
        
        if (_gridFormation[index_set] != null)
        {
            if(_gridFormation[index_set].seqId == card_set.seqId)
                return;
                
            oldCard = _gridFormation[index_set];
        }

        int registedIndex = -1;

        for (int index = 0; index < _player.allyGrid.countCell; index++)
        {
            if (_gridFormation[index] == null)
                continue;

            if (_gridFormation[index].seqId == card_set.seqId)
            {
                registedIndex = index;
                break;
            }
        }

        _gridFormation[index_set] = card_set;

        if (registedIndex >= 0)
        {
            _gridFormation[registedIndex] = oldCard;
        }


		// The registered event gets the ally unit's card data, looked up by seqId, not card_set
		// itself.
		Tutorial_DominionBattle_Unit unit = _player.resource.GetAllyUnit(card_set.seqId);
        
        if(oldCard != null)
        {
            if(registedIndex >= 0)
            {
                if(onRegistedFormationEvent != null)
                    onRegistedFormationEvent(oldCard);
            }
            else
                onUnregistedFormationEvent(oldCard);

        }

        if(onRegistedFormationEvent!=null)
            onRegistedFormationEvent(unit.cardData);

        int nCard = 0;
        for (int index = 0; index < _gridFormation.Length; index++)
        {
            if (_gridFormation[index] != null)
                nCard++;
        }

        // Starting is allowed only when the number of filled cells equals the number of ally
        // units.
        _footer.enabledStartButton = (_player.resource.allyUnits.Length == nCard);


		ShowStatus();
	}


    /**
     * 
     * カードドラッグリスナ(ドバドバ).
     */

    // カードドラッグ開始
    private void OnDominionDragCardStart(TDCardData card)
    {
        // Highlights the cells that match the dragged card's attack type.
        _player.allyGrid.SetHighlight((AtkType)card.atkType);
    }
    
    // カードドラッグ終了
    private void OnDominionDragCardEnd(TDCardData card)
    {
        // Removes all highlights when the drag ends, whether the drop succeeded or not.
        _player.allyGrid.ClearHighlight();
    }

}
