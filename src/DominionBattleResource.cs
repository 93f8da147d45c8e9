/*
 * Loads and builds what a dominion battle scene needs, then turns the server's battle response
 * into a result summary. OnAwakeScene stores the boot parameters, registers three BGM clips and
 * finds the asset loader. BuildDominionFormationResource runs next and fills the enemy ids,
 * formation maps, UI cards and units; in debug mode it first replaces the boot data with random
 * dummy cards. BuildDominionWarResouce then stores the response and builds 3-by-5 placement grids
 * for both sides. BuildDominionResultResouce and the winner checks read that stored response, so
 * they need the war step first. ReleaseDominionResouce and OnRemoveScene unload the same three BGM
 * entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ProtocolService;
using ProtocolStruct;

public class DominionBattleResource : MonoBehaviour
{
	// ------------------------
	//	serialized fields
	// ------------------------
	[SerializeField] private DominionBattlePlayer _player;
	/// <summary>
	/// Cloned once per deck card in CoCreateUnitObjects; each clone wraps a unit spawned by the
	/// unit manager.
	/// </summary>
	[SerializeField] private DominionBattleUnit _prefab_Unit;
	/// <summary>
	/// Cloned once per ally card by CoCreateUICards.
	/// </summary>
	[SerializeField] private DominionBattleUICard _prefab_UICard;
	[SerializeField] private TweenSynchronism _tween_CardHighlight;
	
	/// <summary>
	/// Serialized clips, registered as BGM in OnAwakeScene and also exposed through the read-only
	/// properties below.
	/// </summary>
	[SerializeField] public AudioClip _audioClip_War_Begin;
	[SerializeField] public AudioClip _audioClip_War_Win;
	[SerializeField] public AudioClip _audioClip_War_Lose;
	
	// ------------------------
	//	accessor
	// ------------------------
	public TweenSynchronism tweenCardHighlight
	{
		get	{ return _tween_CardHighlight; }
	}

	/// <summary>
	/// Same index order as the ally deck; it stays null until the formation build reaches the UI
	/// card step.
	/// </summary>
	public DominionBattleUICard[] allyUICards { get; private set; }			// 置くカード
	/// <summary>
	/// Same index order as the ally deck; GetAllyUnit iterates this array, so it must be built
	/// before any lookup.
	/// </summary>
	public DominionBattleUnit[] allyUnits { get; private set; }				// フィールド上に生成されたユニット
	public DominionBattleUnit[] enemyUnits { get; private set; }			// フィールド上に生成されたユニット（敵）
	/// <summary>
	/// Filled only in the war build from the request's selfPositions; x is used as the row index
	/// and y as the column index into allyFormationPlacement.
	/// </summary>
	public int[][] allyFormationSepMap { get; private set; }					// 自動編成でのユニットの配置マップ (0:seqId, 1:位置(0:前衛〜2:後衛), 2:カラム(0:左〜4:右))
	/// <summary>
	/// A shallow copy of the boot parameter's ally formation, so its inner arrays are the same
	/// objects the boot parameter holds.
	/// </summary>
	public int[][] allyAutoFormation { get; private set; }					// 自動編成でのユニットの配置マップ (0:seqId, 1:位置(0:前衛〜2:後衛), 2:カラム(0:左〜4:右))
	public int[][] enemyFormationSepMap { get; private set; }				// 自動編成でのユニットの配置マップ (0:seqId, 1:位置(0:前衛〜2:後衛), 2:カラム(0:左〜4:右))
	/// <summary>
	/// Three rows of five columns holding seqIds; cells with no unit keep the default 0.
	/// </summary>
	public int[][] allyFormationPlacement { get; private set; }					// 自動編成でのユニットの配置マップ ([位置(0:前衛〜2:後衛)][カラム(0:左〜4:右)])
	public int[][] enemyFormationPlacement { get; private set; }					// 自動編成でのユニットの配置マップ ([位置(0:前衛〜2:後衛)][カラム(0:左〜4:右)])
	
	public TDCardData[] enemyDeck { get; private set; }			// 敵デッキ
	public long enemyUserId { get; private set; }				// 敵ユーザID
	public int enemyDeckId { get; private set; }				// 敵デッキID

	public int battleId	{ get { return _bootParam.battleId;	} }
	
	public MultipleAssetLoader loader { get; private set; }
	public AudioClip audioClip_War_Begin { get { return _audioClip_War_Begin; } }
	public AudioClip audioClip_War_Win { get { return _audioClip_War_Win; } }
	public AudioClip audioClip_War_Lose { get { return _audioClip_War_Lose; } }
	
	/// <summary>
	/// Set by OnAwakeScene, and replaced with dummy data when the player is in debug mode.
	/// </summary>
	private DominionBattleBootParam _bootParam;					// 起動引数
	/// <summary>
	/// Set by BuildDominionWarResouce; the result and winner members all read it.
	/// </summary>
	private ProtocolService.DominionBattle.Response _protocolResponse;	// 合戦結果
	
	// ------------------------
	//	event handler
	// ------------------------
	
	// インスタンスの初期化で動くメソッド
	void OnAwakeScene(TDSceneEvent ev)
	{
		// The as cast yields null when the event data is another type; the formation build then
		// logs an error and stops unless in debug mode.
		var param = ev.data as DominionBattleBootParam;
		_bootParam = param;
		
		TDSoundManager.Instance.SetBGM(TDSoundManager.BGM_DominionBattle, _audioClip_War_Begin);
		TDSoundManager.Instance.SetBGM(TDSoundManager.BGM_WinAndResult, _audioClip_War_Win);
		TDSoundManager.Instance.SetBGM(TDSoundManager.BGM_Lose, _audioClip_War_Lose);

		// Taken from the same GameObject; the formation build uses it for card textures and the
		// background stage.
		loader = GetComponent<MultipleAssetLoader>();
	}
	
	// ========================
	//	public
	// ========================
	public DominionBattleUnit GetAllyUnit(int seqId)
	{
		// Linear search returning the first unit whose card seqId matches, or null when none does.
		DominionBattleUnit result = null;
		foreach (DominionBattleUnit unit in allyUnits)
		{
			if (unit.cardData.seqId == seqId)
			{
				result = unit;
				break;
			}
		}
		return result;
	}
	
	public DominionBattleUnit GetEnemyUnit(int seqId)
	{
		DominionBattleUnit result = null;
		foreach (DominionBattleUnit unit in enemyUnits)
		{
			if (unit.cardData.seqId == seqId)
			{
				result = unit;
				break;
			}
		}
		return result;
	}

	public Coroutine BuildDominionFormationResource()
	{
		// Callers can yield on the returned Coroutine to wait until all loading is done and the
		// indicator is hidden.
		return StartCoroutine(CoBuildDominionFormationResource());
	}
	
	public Coroutine BuildDominionWarResouce(ProtocolService.DominionBattle service)
	{
		// The response is stored before the coroutine starts, so in debug mode the coroutine
		// overwrites lines on this same object.
		_protocolResponse = service.response;
		return StartCoroutine(CoBuildDominionWarResource(service));
	}
	
	public DominionBattleResultBootParam BuildDominionResultResouce()
	{
		var retParam = new DominionBattleResultBootParam();
		retParam.totalBP = _protocolResponse.totalBp;
		retParam.winCnt = _protocolResponse.winCnt;
		retParam.loseCnt = _protocolResponse.loseCnt;
		retParam.getBpNow = _protocolResponse.getBp;
		retParam.getBpToday = _protocolResponse.getBpToday;
		retParam.getVM = _protocolResponse.getVm;
		
		// Ranks by winning lines: with 5 lines, 5 wins give WinPerfect, 3 or 4 give Win (3 > 5/2 =
		// 2), 1 or 2 give Lose, and 0 gives LosePerfect.
		var winCnt = 0;
		foreach (ProtocolService.DominionBattle.Line line in _protocolResponse.lines)
		{
			if (IsWinner(line))
				++winCnt;
		}
		// With an empty lines array, 0 equals 0 and the result is WinPerfect; with 4 lines, 2 wins
		// is not over 2 and falls to Lose.
		if (winCnt == _protocolResponse.lines.Length)
		{
			retParam.resultCode = DominionBattleResultBootParam.ResultCode.WinPerfect;
		}
		else if (winCnt > _protocolResponse.lines.Length / 2)
		{
			retParam.resultCode = DominionBattleResultBootParam.ResultCode.Win;
		}
		else if (winCnt > 0)
		{
			retParam.resultCode = DominionBattleResultBootParam.ResultCode.Lose;
		}
		else
		{
			retParam.resultCode = DominionBattleResultBootParam.ResultCode.LosePerfect;
		}
		return retParam;
	}
	
	public void ReleaseDominionResouce()
	{
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_DominionBattle);
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_WinAndResult);
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_Lose);
	}
	
	public void OnRemoveScene()
	{
		// Unloads the same three entries as ReleaseDominionResouce.
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_DominionBattle);
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_WinAndResult);
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_Lose);
	}
	
	public bool IsWinnerLine(int index)
	{
		// index must lie within the response lines.
		return IsWinner(_protocolResponse.lines[index]);
	}

    public bool isWinner
    {
        get
        {
            var winCnt = 0;
            foreach (ProtocolService.DominionBattle.Line line in _protocolResponse.lines)
            {
                if (IsWinner(line))
                {
                    ++winCnt;
                }
            }
            // Same majority test as the Win rank, so a tie such as 2 of 4 lines returns false.
            return winCnt > _protocolResponse.lines.Length / 2 ? true : false;
        }
    }
	
	private bool IsWinner(ProtocolService.DominionBattle.Line line)
	{
		// A line compares attack plus HP of each side, and a tie goes to self: 300 + 200 against
		// 250 + 250 gives 500 >= 500, a win.
		return line.selfAtk + line.selfHp >= line.enemyAtk + line.enemyHp;
	}
	
	// ------------------------
	//	private
	// ------------------------
	// 合戦準備用
	IEnumerator CoBuildDominionFormationResource()
	{
		DominionBattleBootParam bootParam;
		
		// 起動引数がなければ
		if (!_player.isDebug)
		{
			// Outside debug mode a null boot parameter or a zero enemy id ends the coroutine
			// before the indicator is shown, leaving all unit and card arrays null.
			bootParam = _bootParam;
			if (bootParam == null)
			{
				Debug.LogError("起動引数が見つかりません");
				yield break;
			}
			
			if (bootParam.enemyUserId == 0 || bootParam.enemyDeckId == 0)
			{
				Debug.LogError(string.Format("不正な起動情報です ユーザId:{0}/デッキId:{1}", bootParam.enemyUserId, bootParam.enemyDeckId));
				yield break;
			}
		}
		
		// エディタデバッグ時はダミーデータを作る
		else
		{
			// Dummy data: ten random cards per side with seqIds 10001 to 10010, placed at {seqId,
			// i % 3, i / 3}; for example i = 7 goes to row 1, column 2. Unity's integer
			// Random.Range excludes its upper bound, so cardId runs 1 to 79.
			bootParam = new DominionBattleBootParam();
			bootParam.allyUserId = 1;
			bootParam.enemyUserId = 2;
			bootParam.allyDeck = new TDCardData[10];
			bootParam.enemyDeck = new TDCardData[10];
			bootParam.allyFormation = new int[10][];
			bootParam.enemyFormation = new int[10][];
			for (int i = 0; i < 10; ++i)
			{
				CardInfo cardInfo = new CardInfo();
				cardInfo.cardId = UnityEngine.Random.Range(1, 80);
				cardInfo.seqId = 10001 + i;
				cardInfo.deckId = 1;
				cardInfo.level = UnityEngine.Random.Range(1, 99);
				cardInfo.atk = UnityEngine.Random.Range(1, 9999);
				cardInfo.exp = UnityEngine.Random.Range(1, 9999);
				cardInfo.normalSkId = UnityEngine.Random.Range(1, 195);
				
				bootParam.allyDeck[i] = new TDCardData(cardInfo);
				bootParam.allyFormation[i] = new int[]{cardInfo.seqId, i % 3, i / 3};
				
				cardInfo = new CardInfo();
				cardInfo.cardId = UnityEngine.Random.Range(1, 80);
				cardInfo.seqId = 10001 + i;
				cardInfo.deckId = 1;
				cardInfo.level = UnityEngine.Random.Range(1, 99);
				cardInfo.atk = UnityEngine.Random.Range(1, 9999);
				cardInfo.exp = UnityEngine.Random.Range(1, 9999);
				cardInfo.normalSkId = UnityEngine.Random.Range(1, 195);
				
				bootParam.enemyDeck[i] = new TDCardData(cardInfo);
				bootParam.enemyFormation[i] = new int[]{cardInfo.seqId, i % 3, i / 3};
			}
			// Stored so later steps, the war build and battleId read the dummy data; enemyDeckId
			// stays 0 here.
			_bootParam = bootParam;
		}
		
		// The progress values set below climb from 0.1 to 1.0 across the loading steps.
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true, false);
		TDSceneManager.instance.BlockControl(false);
		
		enemyUserId = bootParam.enemyUserId;
		enemyDeckId = bootParam.enemyDeckId;

		// Shallow copies: the copies hold the boot parameter's own inner arrays.
		allyAutoFormation = new int[bootParam.allyFormation.Length][];
		Array.Copy(bootParam.allyFormation, allyAutoFormation, allyAutoFormation.Length);
		enemyFormationSepMap = new int[bootParam.enemyFormation.Length][];
		Array.Copy(bootParam.enemyFormation, enemyFormationSepMap, enemyFormationSepMap.Length);
		
		// カードテクスチャのロード
		yield return StartCoroutine("CoLoadCardTextures", bootParam.allyDeck);
		yield return StartCoroutine("CoLoadCardTextures", bootParam.enemyDeck);
		TDSceneManager.instance.indicator.progress = 0.1f;
		
		// ユニットアセットのロード
		yield return StartCoroutine("CoLoadUnitAssets", bootParam.allyDeck);
		TDSceneManager.instance.indicator.progress = 0.25f;
		yield return StartCoroutine("CoLoadUnitAssets", bootParam.enemyDeck);
		TDSceneManager.instance.indicator.progress = 0.4f;

		// 背景ロード
		loader.LoadReserve(TDAssetName.GetQuestStage(UnityEngine.Random.Range(1, 11)),
			typeof(GameObject), OnLoadFinishedField);
		loader.RunReservations();
		// Polls once per frame until every reserved load has finished.
		while (!loader.isDone)
			yield return 0;
		
		// 召還者情報を設定
		_player.allySummoner.IntializeResouce(_bootParam.allyUserId);
		_player.enemySummoner.IntializeResouce(_bootParam.enemyUserId);
		
		// UIカードの作成
		yield return StartCoroutine(CoCreateUICards(bootParam.allyDeck, "AllyUICard_{0:D2}_u{1:D5}", allyUICards = new DominionBattleUICard[bootParam.allyDeck.Length]));
		TDSceneManager.instance.indicator.progress = 0.5f;
		
		// 自軍ユニットの作成
		allyUnits = new DominionBattleUnit[bootParam.allyDeck.Length];
		yield return StartCoroutine(CoCreateUnitObjects(_player.allySummoner, _bootParam.allyDeck, "AllyUnit_{0:D2}_u{1:D5}", allyUnits));
		TDSceneManager.instance.indicator.progress = 0.6f;
		
		// 敵ユニットの作成
		enemyUnits = new DominionBattleUnit[bootParam.enemyDeck.Length];
		yield return StartCoroutine(CoCreateUnitObjects(_player.enemySummoner, _bootParam.enemyDeck, "EnemyUnit_{0:D2}_u{1:D5}", enemyUnits));
		TDSceneManager.instance.indicator.progress = 0.7f;
		
		// エフェクト系のロード
		yield return StartCoroutine(CoLoadEffect());
		TDSceneManager.instance.indicator.progress = 1.0f;
		
		// Waits for the indicator to reach full progress before hiding it.
		yield return TDSceneManager.instance.indicator.WaitForProgressComplete();
		TDSceneManager.instance.indicator.HideIndicator();
	}
	
	public IEnumerator CoLoadEffect()
	{
		// Three fixed effect ids are preloaded first, then each deck's attack and skill effects;
		// progress moves from 0.75 to 0.95 here, and the caller sets 1.0.
		yield return TDEffectManager.instance.LoadEffect(1, 5, Vector3.zero, true);
		yield return TDEffectManager.instance.LoadEffect(2, 3, Vector3.zero, true);
		yield return TDEffectManager.instance.LoadEffect(21, 5, Vector3.zero, true);
		TDSceneManager.instance.indicator.progress = 0.75f;
		
		yield return StartCoroutine(CoLoadSkillEffect(_bootParam.allyDeck));
		TDSceneManager.instance.indicator.progress = 0.85f;
		
		yield return StartCoroutine(CoLoadSkillEffect(_bootParam.enemyDeck));
		TDSceneManager.instance.indicator.progress = 0.95f;
	}
	
	private IEnumerator CoLoadSkillEffect(TDCardData[] cards)
	{
		// 属性攻撃エフェクトのロード
		foreach (TDCardData cardData in cards)
		{
			// A card's attack type may supply attack and damage effect ids; any id of 0 is
			// skipped.
			DominionAtktypeDetail detail = TDCardUtility.GetDominionDetail((AtkType)cardData.atkType);
			if (detail.effect != null)
			{
				if (detail.effect.attackEffect != 0)
				{
					yield return TDEffectManager.instance.LoadEffect((int)detail.effect.attackEffect, 1, Vector3.zero, true);
				}
				if (detail.effect.damageEffect != 0)
				{
					yield return TDEffectManager.instance.LoadEffect((int)detail.effect.damageEffect, 1, Vector3.zero, true);
				}
			}
			// The skill's own effect loads by skill id, then the attack and damage effects of its
			// attribute, again skipping ids of 0.
			SkillMap skillMap = SkillMap.GetSkill(cardData.normalSkId);
			if (skillMap != null)
			{
				yield return TDEffectManager.instance.LoadEffect(skillMap.skillId, 1, Vector3.zero, true);
				
				ActionEffect effect = TDCardUtility.GetDominionSkillEffect((Attribute)skillMap.attribute);
				if (effect != null)
				{
					if (effect.attackEffect != 0)
					{
						yield return TDEffectManager.instance.LoadEffect((int)effect.attackEffect, 1, Vector3.zero, true);
					}
					if (effect.damageEffect != 0)
					{
						yield return TDEffectManager.instance.LoadEffect((int)effect.damageEffect, 1, Vector3.zero, true);
					}
				}
			}
		}
	}
	
	// 合戦開始用
	IEnumerator CoBuildDominionWarResource(ProtocolService.DominionBattle service)
	{
		// Debug mode replaces the response lines with five random lines whose values run from 100
		// to 99999.
		if (_player.isDebug)
		{
			_protocolResponse.lines = new DominionBattle.Line[5];
			for (int i = 0; i < _protocolResponse.lines.Length; ++i)
			{
				_protocolResponse.lines[i] = new DominionBattle.Line();
				_protocolResponse.lines[i].selfAtk = UnityEngine.Random.Range(100, 100000);
				_protocolResponse.lines[i].selfHp = UnityEngine.Random.Range(100, 100000);
				_protocolResponse.lines[i].enemyHp = UnityEngine.Random.Range(100, 100000);
				_protocolResponse.lines[i].enemyAtk = UnityEngine.Random.Range(100, 100000);
			}
		}
		
		// 参加情報を更新
		TDDataManager.instance.userData.SetDominionBattleResponse(service.response);
		
		// Each request position becomes {seqId, x, y}, the same layout as the boot formations.
		allyFormationSepMap = new int[service.request.selfPositions.Length][];
		for (int i = 0; i < service.request.selfPositions.Length; ++i)
		{
			DominionBattle.SelefPosition p = service.request.selfPositions[i];
			allyFormationSepMap[i] = new int[]{p.seqId, p.x, p.y};
		}
		yield return 0;
		
		// x must be 0 to 2 and y 0 to 4, or indexing throws; for example {10003, 2, 0} puts 10003
		// at [2][0]. When two entries share a cell, the later one is kept.
		allyFormationPlacement = new int[3][];
		for (int i = 0; i < 3; ++i)
		{
			allyFormationPlacement[i] = new int[5];
		}
		foreach (int[] placement in allyFormationSepMap)
		{
			allyFormationPlacement[placement[1]][placement[2]] = placement[0];
		}
		
		enemyFormationPlacement = new int[3][];
		for (int i = 0; i < 3; ++i)
		{
			enemyFormationPlacement[i] = new int[5];
		}
		// enemyFormationSepMap comes from the formation build, so that build must have finished
		// before this step.
		foreach (int[] placement in enemyFormationSepMap)
		{
			enemyFormationPlacement[placement[1]][placement[2]] = placement[0];
		}
	}
	
	private void OnLoadFinishedField(UnityEngine.Object asset)
	{
		// A null asset is ignored and nothing is placed.
		if (asset != null)
		{
			var go = Instantiate(asset) as GameObject;
			go.SetLayerRecursively(TDLayer.QuestArea);
			
			var mesh = go.GetComponentsInChildren<MeshRenderer>();
			foreach (var mr in mesh)
			{
				// Every mesh in the stage is switched to the Unlit/Texture shader; reading
				// material gives each renderer its own material instance.
				mr.material.shader = Shader.Find("Unlit/Texture");
			}

			// Parented under the player's background at zero local position and unit scale.
			go.transform.parent = _player.backGround.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
		}
	}
	
	private IEnumerator CoLoadUnitAssets(IEnumerable<TDCardData> cards)
	{
		foreach (var card in cards)
		{
			// Each card's unit loads in turn, with one extra frame between cards.
			yield return StartCoroutine(TDUnitManager.instance.LoadUnit(card.unitId, true));
			yield return 0;
		}
	}
	
	private IEnumerator CoLoadCardTextures(IEnumerable<TDCardData> cards)
	{
		// All textures are queued first, then run as one batch.
		foreach (var card in cards)
			loader.LoadReserve(TDAssetName.GetCardTexture(card.cardId, Card.CardSize.M), typeof(Texture2D));

		loader.RunReservations();
		while (!loader.isDone)
			yield return 0;
	}

	private IEnumerator CoCreateUICards(TDCardData[] cards, string nameFormat, DominionBattleUICard[] container)
	{
		int numCards = cards.Length;
		for (int i = 0; i < numCards; ++i)
		{
			var cardData = cards[i];
			DominionBattleUICard uiCard = Instantiate(_prefab_UICard) as DominionBattleUICard;
			uiCard.transform.parent = transform;
			// Named with a 1-based index and seqId, for example index 2 with seqId 10003 gives
			// AllyUICard_03_u10003; the card is deactivated before initialization.
			uiCard.name = string.Format(nameFormat, i + 1, cardData.seqId);
			uiCard.gameObject.SetActiveRecursively(false);
			
			uiCard.InitializeResouce(cardData, _player);
			
			container[i] = uiCard;
			yield return 0;			// wait Awake
		}
	}
	
	private IEnumerator CoCreateUnitObjects(DominionBattleSummoner summoner, TDCardData[] cards, string nameFormat, DominionBattleUnit[] container)
	{
		DominionBattleUnit unit = null;
		int numCards = cards.Length;
		for (int i = 0; i < numCards; ++i)
		{
			var cardData = cards[i];
			// The unit manager spawns the base unit at the origin; its health slider is hidden.
			BaseUnit baseUnit = TDUnitManager.instance.setUnit(cardData.unitId, Vector3.zero).GetComponent<BaseUnit>();
			baseUnit.isUpdateColor = true;
			baseUnit.sliderVisible = false;
			baseUnit.animationLocalEulerAngles = Vector3.zero;
			
			unit = Instantiate(_prefab_Unit) as DominionBattleUnit;
			unit.transform.parent = transform;
			// For example index 0 with seqId 10001 gives AllyUnit_01_u10001.
			unit.name = string.Format(nameFormat, i + 1, cardData.seqId);
			unit.unit = baseUnit;
			unit.gameObject.SetActiveRecursively(false);
			unit.gameObject.SetLayerRecursively(TDLayer.QuestArea);
			
			unit.InitializeResource(_player, summoner, cardData);

			container[i] = unit;
			yield return 0;			// wait Awake
		}
	}
	
	/// <summary>
	/// Returns the first unit whose card seqId matches, or null when none does.
	/// </summary>
	public static DominionBattleUnit GetUnit(int seqId, IEnumerable<DominionBattleUnit> units)
	{
		DominionBattleUnit result = null;
		foreach (DominionBattleUnit unit in units)
		{
			if (unit.cardData.seqId == seqId)
			{
				result = unit;
				break;
			}
		}
		return result;
	}
	
	public static DominionBattleUICard GetUICard(int seqId, IEnumerable<DominionBattleUICard> cards)
	{
		DominionBattleUICard result = null;
		foreach (DominionBattleUICard card in cards)
		{
			if (card.cardData.seqId == seqId)
			{
				result = card;
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Matches element 0 of each entry, so it works on seqId maps such as allyFormationSepMap and
	/// returns the entry itself.
	/// </summary>
	public static int[] GetPlacement(int seqId, int[][] placements)
	{
		int[] result = null;
		foreach (int[] placement in placements)
		{
			if (placement[0] == seqId)
			{
				result = placement;
				break;
			}
		}
		return result;
	}
}
