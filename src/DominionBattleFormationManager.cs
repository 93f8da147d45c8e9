/*
 * Runs the formation phase of a dominion battle. PlayFormation starts CoPlayFormation, which
 * slides the enemy units onto their grid cells, deals the ally cards, hooks the drag events and
 * allocates _gridFormation, one slot per ally grid cell. It then waits until _isEditFinished
 * becomes true. SetCardToGrid, RemoveCardFromGrid and OnMakeAutoFormation rewrite _gridFormation
 * after a change and recompute the per-row attack and HP totals through ShowStatus. The finish
 * button sends every occupied cell to the server, or fakes a response in debug mode, stores the
 * protocol in protocolService and raises onFormationFinishedEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// フォーメーションシーン
public class DominionBattleFormationManager : MonoBehaviour
{
	/// <summary>
	/// Raised with a card each time SetCardToGrid or the auto formation places it on the grid;
	/// PlayFormation also attaches OnRegistedFormation here.
	/// </summary>
	public DominionEventDelegates.CardDataHandler onRegistedFormationEvent;
	/// <summary>
	/// Raised with a card that leaves the grid, either by RemoveCardFromGrid or by being pushed out
	/// in SetCardToGrid.
	/// </summary>
	public DominionEventDelegates.CardDataHandler onUnregistedFormationEvent;
	/// <summary>
	/// Raised once the battle result is stored in protocolService, from the debug branch or from
	/// OnReceivePrtDominionBattle.
	/// </summary>
	public DominionEventDelegates.FormationHandler onFormationFinishedEvent;
	/// <summary>
	/// Raised by CoPlayFormation after the footer animation starts and before any cards are dealt.
	/// </summary>
	public DominionEventDelegates.FormationHandler onStartFormationEvent;

	[SerializeField]
	DominionBattlePlayer _player;

	public DominionBattlePlayer player
	{
		get
		{
			return _player;
		}
	}
	
	[SerializeField]
	UnityEngine.Camera _uiCamera;

	[SerializeField]
	DominionBattleFooter _footer;

	/// <summary>
	/// 選手のコントローラ
	/// </summary>
	public DominionBattleFooter footer
	{
		get
		{
			return _footer;
		}
	}

	/// <summary>
	/// ドラッグするコライダ
	/// </summary>
	[SerializeField]
	Collider _dragCollider;
	
	[SerializeField]
	DominionLineStatus[] _lineStatus;
	
	[SerializeField]
	UIPanel _cardDragPanel;

	/// <summary>
	/// 操作説明
	/// </summary>
	[SerializeField]
	GameObject _viewStatus;

	/// <summary>
	/// プロンプト
	/// </summary>
	[SerializeField]
	GameObject _promptArrow;
	
	/// <summary>
	/// ドラッグ時上に表示するパネル
	/// </summary>
	public UIPanel cardDragPanel
	{
		get
		{
			return _cardDragPanel;
		}
	}

	[SerializeField]
	GameObject _affliationStatusRoot;

	/// <summary>
	/// Set once a battle response is stored; it ends the wait loop in CoPlayFormation and makes any
	/// later finish press return at once.
	/// </summary>
	bool _isEditFinished;

	/// <summary>
	/// 編成可能マスの編成内容
	/// </summary>
	TDCardData[] _gridFormation;

	/// <summary>
	/// 自動編成用のセルコードの辞書
	/// </summary>
	Dictionary<int, int> _autoFormations;

    /// <summary>
    /// Holds the battle protocol whose response carries the result; it stays null until formation
    /// finishes, and DominionBattlePlayer.CoPlay passes it to BuildDominionWarResouce.
    /// </summary>
    public ProtocolService.DominionBattle protocolService { get; private set; }

	/// <summary>
	/// 編成シーン開始処理
	/// </summary>
	void OnStartScene()
	{
		// All three buttons start disabled; CoPlayFormation later enables auto and back, while
		// start waits until every ally unit is placed or the auto formation runs.
		_footer.buttonStart.isEnabled = false;
		_footer.buttonAuto.isEnabled = false;
		_footer.buttonBack.isEnabled = false;
	}

	/// <summary>
	/// 編成処理の呼び出し
	/// </summary>
	/// <returns></returns>
	public Coroutine PlayFormation()
	{
		// Subscribed before the coroutine starts so the first placement can hide the prompt arrow;
		// each call to PlayFormation adds the handler again.
		onRegistedFormationEvent += OnRegistedFormation;
		// The coroutine runs until _isEditFinished is set, so whoever yields on the returned
		// Coroutine waits for the whole formation phase.
		return StartCoroutine("CoPlayFormation");
	}

	void OnRegistedFormation(TDCardData cardData)
	{
		// The arrow only becomes active at the end of CoPlayFormation; the first registration
		// after that hides it and detaches this handler, while registrations before it leave the
		// handler attached.
		if (_promptArrow.gameObject.active == true)
		{
			onRegistedFormationEvent -= OnRegistedFormation;
			_promptArrow.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// 編成処理
	/// </summary>
	/// <returns></returns>
	IEnumerator CoPlayFormation()
	{
		// Input stays blocked from here until the prompt arrow is shown near the end of the
		// coroutine.
		TDSceneManager.instance.BlockControl(true);

		_player.effect.HideFilter();		

		yield return new WaitForSeconds(0.5f);

		//陣営ステータス
		_affliationStatusRoot.SetActiveRecursively(true);

		_affliationStatusRoot.animation.Play();

		TDGameObjectUtility.PlayAnimation(_footer.animation, "Anim_Dominion_Footer_InOut", true, AnimationOrTween.Direction.Forward);

		yield return null;

		//人間がコマンドを出来るようになったイベントを投げる
		if (onStartFormationEvent != null)
		{
			onStartFormationEvent(this);
		}

		yield return new WaitForSeconds(1f);

		_footer.DealCards(_player.resource.allyUICards);

		// カードデーリング
		foreach (var unit in _player.resource.enemyUnits) 
		{
			unit.InitializeBattleEnemyFormation(this);
			// GetPlacement looks the unit up by seqId in the enemy map, and entries 1 and 2 of the
			// result are passed to GetUnitPos as the target cell.
			int[] formation = DominionBattleResource.GetPlacement(unit.cardData.seqId, _player.resource.enemyFormationSepMap);
			Vector3 begin = _player.enemySummoner.transform.localPosition;
			Vector3 to = _player.enemyGrid.GetUnitPos(formation[1], formation[2]);
			float distance = Vector3.Distance(to, begin);
			unit.transform.localPosition = begin;
			unit.transform.localScale = new Vector3(0.1f, 0.1f, 1); // これがないとスケールアニメーションが0→1になり、遠目にやると画像が消えて見える
			// Travel time is 0.0005 s per unit of distance, so a unit 1000 local units away takes
			// 0.5 s and fades in over 0.25 s; the next unit starts 0.1 s later, so the animations
			// overlap.
			float duration = distance * 0.0005f;
			TweenScale.Begin(unit.gameObject, duration, Vector3.one);
			TweenPosition.Begin(unit.gameObject, duration, to);
			unit.stageCard.FadeIn(duration * 0.5f);
			TDSoundManager.Instance.PlaySE(TDSoundManager.SE_Slide);
			yield return new WaitForSeconds(0.1f);
		}

		foreach (var card in _player.resource.allyUICards)
		{
			card.dragCardStartEvent += OnDominionDragCardStart;
			card.dragCardEndEvent += OnDominionDragCardEnd;
		}

		foreach (var unit in _player.resource.allyUnits)
		{
			unit.dragUnitStartEvent += OnDominionDragCardStart;
			unit.dragUnitEndEvent += OnDominionDragCardEnd;
		}

		// _gridFormation must exist before the grid and cards are initialised with this manager;
		// an all-null array means nothing has been placed.
		_gridFormation = new TDCardData[_player.allyGrid.countCell];

		_player.allyGrid.InitializeGrid(this);
		
		foreach (var unit in _player.resource.allyUnits)
		{
			unit.InitializeBattleAllyFormation();
		}

		foreach (var card in _player.resource.allyUICards)
		{
			card.InitializeBattleFormation(this);
		}

		yield return 0.5f;

		_player.effect.ShowVSIcon();

		yield return 0.5f;

		_promptArrow.gameObject.SetActiveRecursively(true);

		// Start stays disabled here; SetCardToGrid enables it only when the grid is full, or
		// OnMakeAutoFormation enables it.
		TDSceneManager.instance.BlockControl(false);

		_footer.buttonAuto.isEnabled = true;
		_footer.buttonBack.isEnabled = true;

		// Set by the debug branch of OnFinishMakingFormation or by OnReceivePrtDominionBattle.
		while (!_isEditFinished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// ドラッグ対象になるコライダ上の、ドラッグ位置の算出処理
	/// </summary>
	/// <param name="screenPoint">ドラッグ中のスクリーン座標</param>
	/// <param name="dragPos">ドラッグ位置</param>
	/// <returns>ドラッグ対象の上処理中だったらtrue</returns>
	public bool TryScreenToDrag(Vector2 screenPoint, ref Vector3 dragPos)
	{
		// Ray飛ばす対象のカメラが未設定ならこれ指定しとく
		if (_uiCamera == null)
		{
			// The fallback is stored, so later calls skip the lookup.
			_uiCamera = Camera.mainCamera;
		}

		// ドラッグサーフェイスにRayを飛ばす
		Ray ray = _uiCamera.ScreenPointToRay(screenPoint);

		// ドラッグ可能位置取得には判定コライダが有効である必要がある
		_dragCollider.enabled = true;

		RaycastHit hitInfo;
		// Collider.Raycast ignores a disabled collider, so the drag surface is enabled only for
		// this test; it stays disabled the rest of the time and takes no part in other physics
		// raycasts.
		bool isHit = _dragCollider.Raycast(ray, out hitInfo, 1e+08f);

		if (isHit)
		{
			//ドラッグ位置の算出
			dragPos = _dragCollider.transform.InverseTransformPoint(hitInfo.point);
		}

		// 算出が終わったらコライダは無効に
		_dragCollider.enabled = false;

		return isHit;
	}

	/// <summary>
	/// 指定した編成可能マスに配置している味方カードデータを取得する
	/// </summary>
	/// <param name="cellIndex">編成可能マスのインデックス</param>
	/// <returns>編成情報がなければnull</returns>
	public TDCardData GetFormatedCard(int cellIndex)
	{
		// There is no bounds check, so an index outside the grid throws, and the call also throws
		// before CoPlayFormation has allocated _gridFormation.
		return _gridFormation[cellIndex];
	}

	/// <summary>
	/// 各行のステータスを表示する
	/// </summary>
	public void ShowStatus()
	{
		// 勢力別ステータスと操作説明を表示する
		_viewStatus.SetActiveRecursively(true);

		// The fade starts from the current alpha, so its duration matches the distance left: at
		// alpha 0.4 the fade takes 0.5 * 0.6 = 0.3 s, and at alpha 1 it takes 0. When it ends,
		// OnShowStatusFinished queues the fade-out.
		TweenAlphaChildren alpha = _viewStatus.GetComponent<TweenAlphaChildren>();

		alpha.from = alpha.alpha;
		alpha.to = 1f;
		alpha.delay = 0;
		alpha.duration = 0.5f * (alpha.to - alpha.from);
		alpha.onFinished = OnShowStatusFinished;
		alpha.Reset();
		alpha.Play();

		// 各行のステータスを表示する

		List<TDCardData> lineList = new List<TDCardData>();

		// Line status i sums row i, the cells i*countCellX up to i*countCellX+countCellX-1; with 3
		// columns, row 2 reads indexes 6, 7 and 8. This relies on a row-major grid with at least
		// _lineStatus.Length rows.
		for (int i = 0; i < _lineStatus.Length; i++)
		{
			DominionLineStatus status = _lineStatus[i];

			lineList.Clear();

			int loop = 0;
			int index = i * _player.allyGrid.countCellX;
			while (loop < _player.allyGrid.countCellX)
			{
				lineList.Add(_gridFormation[index]);

				loop++;
				index++;
			}

			// Each card's cell is looked up again through GetRegistedIndex, so the modifiers
			// depend on its column.
			status.currentAtk = GetAtkPoint(lineList);
			status.currentHP = GetHpPoint(lineList);
		}
	}

	/// <summary>
	/// 攻撃力を取得する
	/// </summary>
	/// <param name="cards"></param>
	/// <returns></returns>
	public int GetAtkPoint(IEnumerable<TDCardData> cards)
	{
		int point = 0;

		foreach (var card in cards)
		{
			// Empty cells are skipped, so an empty row gives 0.
			if (card != null)
			{
				point += this.GetAtkPoint(card);
			}
		}

		return point;
	}

	/// <summary>
	/// hpポイントを取得する
	/// </summary>
	/// <param name="cards"></param>
	/// <returns></returns>
	public int GetHpPoint(IEnumerable<TDCardData> cards)
	{
		int point = 0;

		foreach (var card in cards)
		{
			if (card != null)
			{
				point += this.GetHpPoint(card);
			}
		}

		return point;
	}

	/// <summary>
	/// 攻撃力を取得する
	/// </summary>
	/// <param name="card"></param>
	/// <returns></returns>
	public int GetAtkPoint(TDCardData card)
	{
		// A card that is not on the grid contributes 0.
		int index = this.GetRegistedIndex(card.seqId);

		if (index == -1)
		{ 
			return 0;
		}

		// The modifier depends on the card's column and its attack type; the int cast truncates,
		// so atk 105 with a modifier of 1.5 gives 157.
		float atkMod = TDCardUtility.GetDominionAtkMod(_player.allyGrid.GetCellIndexX(index), (AtkType)card.atkType);

		return (int)(card.atk * atkMod);
	}

	/// <summary>
	/// hpポイントを取得する
	/// </summary>
	/// <param name="card"></param>
	/// <returns></returns>
	public int GetHpPoint(TDCardData card)
	{
		int index = this.GetRegistedIndex(card.seqId);

		if (index == -1)
		{
			return 0;
		}

		// This works like the attack version, but the HP modifier scales hp.
		float atkMod = TDCardUtility.GetDominionHpMod(_player.allyGrid.GetCellIndexX(index), (AtkType)card.atkType);

		return (int)(card.hp * atkMod);
	}
	
	/// <summary>
	/// 各行のステータス表示終了
	/// </summary>
	void OnShowStatusFinished(UITweener tween)
	{
		// 時間差で消す
		TweenAlphaChildren alpha = tween as TweenAlphaChildren;
		// The second phase holds full alpha for 5 s, then fades out over 1 s; clearing onFinished
		// stops it from chaining again.
		alpha.from = 1f;
		alpha.to = 0f;
		alpha.delay = 5f;
		alpha.duration = 1f;
		alpha.onFinished = null;
		alpha.Reset();
		alpha.Play();
	}

	/// <summary>
	/// 自動編成選択
	/// </summary>
	void OnMakeAutoFormation()
	{
		TDSceneManager.instance.BlockControl(true);

		// 自動配置の一覧を作成
		if (_autoFormations == null)
		{
			_autoFormations = new Dictionary<int, int>();

			DominionBattleUnit[] units = _player.resource.allyUnits;
			foreach (var unit in units)
			{
				int[] placement = DominionBattleResource.GetPlacement(unit.cardData.seqId, _player.resource.allyAutoFormation);

				if (placement != null && placement.Length >= 3)
				{
					int cellCode = _player.allyGrid.GetCellIndex(placement[1], placement[2]);
					_autoFormations.Add(unit.cardData.seqId, cellCode);
				}
			}
		}

		bool isDifferentFromAutoFormation = false;

		// 自動配置かどうかのチェック
		foreach (var seqId in _autoFormations.Keys)
		{
			// seqIdは敵ユニットの場合がある
			int cellCode = _autoFormations[seqId];

			// This throws if a mapped cell index falls outside the grid.
			TDCardData card = _gridFormation[cellCode];

			// nullの場合も不一致
			if (card == null || card.seqId != seqId)
			{
				isDifferentFromAutoFormation = true;
				break;
			}
		}

		if (isDifferentFromAutoFormation == false)
		{
			Debug.Log("再配置の必要なし");
		}
		else
		{
			List<TDCardData> registedCards = new List<TDCardData>();

			// 各マスを自動配置と同じ状態にして
			for (int i = 0; i < _gridFormation.Length; ++i)
			{
				TDCardData card = _gridFormation[i];

				if (card != null)
				{
					// Cards without an auto placement entry are cleared from the grid as well.
					int autoCell;
					if (!_autoFormations.TryGetValue(card.seqId, out autoCell) || i != autoCell)
					{
						_gridFormation[i] = null;
					}
					else
					{
						registedCards.Add(card);
					}
				}
			}

			// 配置した味方ユニットの位置を、編成マスの位置に置き換える
			DominionBattleUnit[] units = _player.resource.allyUnits;
			// Each unit whose card was not kept is reparented to the stage unit layer, written to
			// its auto cell if it has one, and announced. A unit without an entry stays off the
			// grid.
			foreach (var unit in units)
			{
				if (!registedCards.Contains(unit.cardData))
				{
					unit.transform.parent = _player.stageUnitLayer.transform;
				
					// ぽん置き
					if (_autoFormations.ContainsKey(unit.cardData.seqId))
					{
						_gridFormation[_autoFormations[unit.cardData.seqId]] = unit.cardData;
						
						if (onRegistedFormationEvent != null)
							onRegistedFormationEvent(unit.cardData);
					}
				}
			}
		}

		TDSceneManager.instance.BlockControl(false);

		// Start is enabled here even if some ally units had no auto placement.
		_footer.buttonStart.isEnabled = true;

		ShowStatus();
	}

	/// <summary>
	/// 戻るボタンタップ
	/// </summary>
	void OnTapButtonBack()
	{
		// The Yes/No result is delivered by method name to OnCloseBackAlertDialog on this
		// GameObject.
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.YesNoDialog, "OnCloseBackAlertDialog", gameObject, "確定要中斷？", "中斷", false);
	}

	//戻るボタンの警告Alertの処理
	void OnCloseBackAlertDialog(Dialog dialog)
	{
		if (dialog == Dialog.YES)
		{
			// Yes leaves for the dominion menu; No closes the dialog and changes nothing.
			TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_001_Menu);
		}
	}

	/// <summary>
	/// 編成終了ボタン
	/// </summary>
	void OnFinishMakingFormation()
	{
		// 1回しかプロトコル送信しない
		if (_isEditFinished)
		{
			return;
		}

		ProtocolService.DominionBattle protocol = new ProtocolService.DominionBattle();
		protocol.messageReceiver = gameObject;
		protocol.onClosedStatusErrorDialog = "OnProtocolStatusError";

		protocol.request.enemyUserId = _player.resource.enemyUserId;
		protocol.request.deckId = 1;
		protocol.request.enemyDeckId = _player.resource.enemyDeckId;
		protocol.request.battleId = _player.resource.battleId;

		// 味方ポジション指定
		List<ProtocolService.DominionBattle.SelefPosition> positions = new List<ProtocolService.DominionBattle.SelefPosition>();
		// Only occupied cells are sent, each with its card's seqId and its x and y cell indexes.
		for (int i = 0; i < _gridFormation.Length; i++)
		{
			if (_gridFormation[i] == null)
			{
				continue;
			}

			positions.Add(new ProtocolService.DominionBattle.SelefPosition()
			{
				seqId = _gridFormation[i].seqId,
				x = _player.allyGrid.GetCellIndexX(i),
				y = _player.allyGrid.GetCellIndexY(i)
			});
		}

		protocol.request.selfPositions = positions.ToArray();

		// The real path locks the units and buttons until a response arrives or
		// OnProtocolStatusError, named through onClosedStatusErrorDialog, unlocks them.
		if (!_player.isDebug)
		{
			// プロトコルを送信

			// ユニットをタップできなくする
			foreach (var unit in _player.resource.allyUnits)
			{
				unit.commonTouch.enabled = false;
			}

			// すべてのボタンをタップできないようにする
			_footer.buttonAuto.isEnabled = false;
			_footer.buttonStart.isEnabled = false;
			_footer.buttonBack.isEnabled = false;

			// プロトコル送信
			TDProtocolManager.AddProtocolListener(ProtocolId.DominionBattle, gameObject, "OnReceivePrtDominionBattle");
			TDProtocolManager.Request(protocol);
		}
		else
		{
			// デバッグの場合は応答結果を模ったList作成処理を走らせる。テストする場合は所望する修飾値。
			protocol.response.getBpToday = UnityEngine.Random.Range(0, 1000);
			protocol.response.getVm = UnityEngine.Random.Range(10, 1000);
			protocol.response.lines = new ProtocolService.DominionBattle.Line[10];

			for (int i = 0; i < 10; i++)
			{
				var row = new ProtocolService.DominionBattle.Line();
				row.lineNo = i;
				row.selfAtk = UnityEngine.Random.Range(1000, 10000);
				row.selfHp = UnityEngine.Random.Range(1000, 10000);
				row.enemyAtk = UnityEngine.Random.Range(1000, 10000);
				row.enemyHp = UnityEngine.Random.Range(1000, 10000);

				protocol.response.lines[i] = row;
			}

			// This reaches the same end state as OnReceivePrtDominionBattle, minus the user data
			// update.
			this.protocolService = protocol;
			_isEditFinished = true;

			if (onFormationFinishedEvent != null)
			{
				onFormationFinishedEvent(this);
			}
		}
	}

	/// <summary>
	/// プロトコルエラーの場合、入力を再度許可する
	/// </summary>
	void OnProtocolStatusError()
	{
		// ユニットをタップできるようにする
		foreach (var unit in _player.resource.allyUnits)
		{
			// Input is restored after a failed request; start is re-enabled whether or not the
			// grid is full.
			unit.commonTouch.enabled = true;
		}

		// すべてのボタンをタップできるようにする
		_footer.buttonAuto.isEnabled = true;
		_footer.buttonStart.isEnabled = true;
		_footer.buttonBack.isEnabled = true;
	}

	/// <summary>
	/// プロトコル受信時の呼び出し
	/// </summary>
	/// <param name="prt_ev"></param>
	void OnReceivePrtDominionBattle(CommonProtocolEvent prt_ev)
	{
        // The listener is removed first, so only one response is handled.
        TDProtocolManager.RemoveProtocolListener(gameObject);

        ProtocolService.DominionBattle protocol = prt_ev.protocolService as ProtocolService.DominionBattle;
        this.protocolService = protocol;

		// 新しいbp保有値に更新
		TDDataManager.instance.userData.battlePt = protocol.response.totalBp;
		TDDataManager.instance.userData.nextBtTime = TDTimeUtil.ParseExact(protocol.response.nextBtTime);

        _isEditFinished = true;

		// 編成終了が確定したらイベントを飛ばす
		if (onFormationFinishedEvent != null)
		{
			onFormationFinishedEvent(this);
		}
	}

	/// <summary>
	/// カードの登録状態のインデックスを取得する
	/// </summary>
	/// <param name="seqId"></param>
	/// <returns>-1だったら未使用</returns>
	public int GetRegistedIndex(int seqId)
	{
		// This returns the first slot holding the seqId: if seqId 12 sits in slot 4, the result is
		// 4; if no slot holds it, the result is -1.
		bool registed = false;
		int i = 0;
		for (; i < _gridFormation.Length; i++)
		{
			if (_gridFormation[i] != null && _gridFormation[i].seqId == seqId)
			{
				registed = true;
				break;
			}
		}

		if (registed)
		{
			return i;
		}

		return -1;
	}

	/// <summary>
	/// カードを編成情報から除外する
	/// </summary>
	/// <param name="seqId"></param>
	public void RemoveCardFromGrid(int seqId)
	{
		// indexを探す
		for (int i = 0; i < _gridFormation.Length; i++)
		{
			if (_gridFormation[i] != null && _gridFormation[i].seqId == seqId)
			{
				var card = _gridFormation[i];
				_gridFormation[i] = null;

				if (onUnregistedFormationEvent != null)
				{
					onUnregistedFormationEvent(card); ;
				}

				_footer.buttonStart.isEnabled = false;
				ShowStatus();

				break;
			}
		}
	}

	/// <summary>
	/// 指定したマスに指定したカードを配置する
	/// </summary>
	/// <param name="card"></param>
	/// <param name="index"></param>
	public void SetCardToGrid(TDCardData card_set, int index_set)
	{
		// すでに配置されているカードがあれば位置を交換する
		TDCardData oldCard = null;
		if (_gridFormation[index_set] != null)
		{
			// Dropping a card on the cell it already occupies is a no-op.
			if (_gridFormation[index_set].seqId == card_set.seqId)
			{
				return;
			}
			else
			{
				oldCard = _gridFormation[index_set];
			}
		}

		// 配置されていた位置を探す
		int oldIndex = -1;
		// This finds the card's previous cell; oldIndex stays -1 when the card comes from outside
		// the grid.
		for (int i = 0; i < _player.allyGrid.countCell; i++)
		{
			if (_gridFormation[i] != null && _gridFormation[i].seqId == card_set.seqId)
			{
				int x = _player.allyGrid.GetCellIndexY(i);

				oldIndex = i;
				break;
			}
		}

		// 位置を交換して配置工程は完了
		int y = _player.allyGrid.GetCellIndexY(index_set);
		
		// This is a swap. With A in slot 2 and B in slot 5, SetCardToGrid(A, 5) leaves A in 5 and
		// B in 2, and B is announced again. If A was not on the grid, B is dropped and raised
		// through onUnregistedFormationEvent. If slot 5 was empty, slot 2 becomes null.
		_gridFormation[index_set] = card_set;

		if (oldIndex >= 0)
		{
			_gridFormation[oldIndex] = oldCard;
		}

		// The registration event below passes this unit's cardData, not card_set itself.
		DominionBattleUnit unit = _player.resource.GetAllyUnit(card_set.seqId);

		if (oldCard != null)
		{
			DominionBattleUnit oldUnit = _player.resource.GetAllyUnit(oldCard.seqId);

			if (oldIndex >= 0)
			{
				if (onRegistedFormationEvent != null)
					onRegistedFormationEvent(oldCard);
			}
			else
			{
				onUnregistedFormationEvent(oldCard);
			}
		}

		if (onRegistedFormationEvent != null)
		{
			onRegistedFormationEvent(unit.cardData);
		}

		// Start is enabled only when the number of occupied cells equals the number of ally units.
		int countCard = 0;
		for (int i = 0; i < _gridFormation.Length; i++)
		{
			if (_gridFormation[i] != null)
			{
				countCard++;
			}
		}

		_footer.buttonStart.isEnabled = _player.resource.allyUnits.Length == countCard;

		ShowStatus();
	}

	void OnDominionDragCardStart(TDCardData card)
	{
		// Cells are highlighted by the dragged card's attack type; the same pair of handlers
		// serves both UI cards and placed units.
		_player.allyGrid.SetHighlight((AtkType)card.atkType);
	}

	void OnDominionDragCardEnd(TDCardData card)
	{
		_player.allyGrid.ClearHighlight();
	}
}
