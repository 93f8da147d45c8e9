/*
 * Builds and holds the data and objects the tutorial battle uses in each phase. OnAwakeScene keeps
 * the boot parameters, registers the three battle BGM clips and gets the asset loader. The
 * formation build checks the boot parameters (or makes random ones in debug), copies the
 * formations, loads textures, units, a field and effects, and creates the UI cards and units. It
 * moves the loading indicator from 0.1 to 1.0 along the way. The war build caches the server
 * response and turns the [seqId, x, y] lists into 3x5 grids. Result building and isWinner count
 * won lines in that cached response, so the calls must come in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_DominionBattle_Resource : MonoBehaviour
{
	// ------------------------------------------------------------------
	// インスペクタ設定フィールド
	// ------------------------------------------------------------------
	// 戦場管理者
	[SerializeField]
	private Tutorial_DominionBattle_Player _player;

	// ユニットプレハブ
	[SerializeField]
	private Tutorial_DominionBattle_Unit _prefab_Unit;

	// カードUIプレハブ
	[SerializeField]
	private Tutorial_DominionBattle_UICard _prefab_UICard;

	// カードハイライトTween
	[SerializeField]
	private TweenSynchronism _tween_CardHighlight;


	// ------------------------------------------------------------------
	// プロパティ
	// ------------------------------------------------------------------
	/// カードハイライトTween
	public TweenSynchronism tweenCardHighlight
	{
		get { return this._tween_CardHighlight; }
	}

	/// 自軍UIカード
	public Tutorial_DominionBattle_UICard[] allyUICards
	{
		// Filled by CoCreateUICards in the same order as the ally deck. Only the ally side gets UI
		// cards.
		get;
		private set;
	}
	/// 自軍ユニット
	public Tutorial_DominionBattle_Unit[] allyUnits
	{
		get;
		private set;
	}

	/// 敵軍ユニット
	public Tutorial_DominionBattle_Unit[] enemyUnits
	{
		get;
		private set;
	}

	/// 自軍編成 [seqId, x, y]
	public int[][] allyFormationSepMap
	{
		// Null until the war resource build fills it from the request's self positions.
		get;
		private set;
	}

	/// 自軍編成AI用 [seqId, x, y]
	public int[][] allyAutoFormation
	{
		// Array.Copy copies only the references to the inner arrays, so these rows are the same
		// arrays as the boot parameter's ally formation.
		get;
		private set;
	}

	/// 敵軍編成 [seqId, x, y]
	public int[][] enemyFormationSepMap
	{
		get;
		private set;
	}

	/// 自軍編成 [x, y, seqId]
	public int[][] allyFormationPlacement
	{
		// Indexed [x][y], 3 by 5, and holds a seqId in each placed cell and 0 in each empty one.
		get;
		private set;
	}

	/// 敵軍編成 [x, y, seqId]
	public int[][] enemyFormationPlacement
	{
		get;
		private set;
	}

	/// 敵カードデータ
	public TDCardData[] enemyDeck
	{
		get;
		private set;
	}

	/// 敵ユーザId（戦場決定時に確定）
	public long enemyUserId
	{
		get;
		private set;
	}

	/// 敵デッキId
	public int enemyDeckId
	{
		get;
		private set;
	}

	/// バトルId（戦場決定時に確定）
	public int battleId
	{
		// Reads the boot parameter directly, so it throws until OnAwakeScene or the debug build
		// has set _bootParam.
		get { return this._bootParam.battleId; }
	}

	/// 毎回生成されるリソースをロードする為
	public MultipleAssetLoader loader
	{
		get;
		private set;
	}

	/// サウンド：戦場移動
	[SerializeField]
	public AudioClip _audioClip_War_Begin = null;

	/// サウンド：戦場移動
	public AudioClip audioClip_War_Begin
	{
		get { return this._audioClip_War_Begin; }
	}

	/// サウンド：勝利
	[SerializeField]
	public AudioClip _audioClip_War_Win = null;

	/// サウンド：勝利
	public AudioClip audioClip_War_Win
	{
		get { return this._audioClip_War_Win; }
	}

	/// サウンド：敗北
	[SerializeField]
	public AudioClip _audioClip_War_Lose = null;

	/// サウンド：敗北
	public AudioClip audioClip_War_Lose
	{
		get { return this._audioClip_War_Lose; }
	}


	// ------------------------------------------------------------------
	// private
	// ------------------------------------------------------------------
	/// サーバから受領したデータ
	private ProtocolService.DominionBattle.Response _protocolResponse;

	/// 起動引数
	private DominionBattleBootParam _bootParam;


	// ------------------------------------------------------------------
	// ライフサイクルイベント
	// ------------------------------------------------------------------
	/// シーンルート生成通知
	private void OnAwakeScene(TDSceneEvent ev)
	{
		// With "as", data of any other type gives null; the formation build then logs an error and
		// stops outside debug mode.
		DominionBattleBootParam bootParam = ev.data as DominionBattleBootParam;
		this._bootParam = bootParam;

		// Registers the inspector clips under the BGM keys, so the player's
		// PlayBGM(BGM_DominionBattle) call plays the war-begin clip.
		TDSoundManager.Instance.SetBGM(TDSoundManager.BGM_DominionBattle, this._audioClip_War_Begin);
		TDSoundManager.Instance.SetBGM(TDSoundManager.BGM_WinAndResult, this._audioClip_War_Win);
		TDSoundManager.Instance.SetBGM(TDSoundManager.BGM_Lose, this._audioClip_War_Lose);

		// Every texture and field load in this class goes through this loader, so it must be
		// present on the same GameObject.
		this.loader = base.GetComponent<MultipleAssetLoader>();
	}

	// ------------------------------------------------------------------
	// パブリック関数
	// ------------------------------------------------------------------
	/// ユニットをカードData.seqIdから検索して返却
	public Tutorial_DominionBattle_Unit GetAllyUnit(int seqId)
	{
		// Linear search that returns the first unit whose card seqId matches, or null. It throws
		// if the units have not been created yet.
		Tutorial_DominionBattle_Unit retUnit = null;

		foreach (var unit in this.allyUnits)
		{
			if (unit.cardData.seqId == seqId)
			{
				retUnit = unit;
				break;
			}
		}

		return retUnit;
	}

	/// ユニットをカードData.seqIdから検索して返却
	public Tutorial_DominionBattle_Unit GetEnemyUnit(int seqId)
	{
		Tutorial_DominionBattle_Unit retUnit = null;

		foreach (var unit in this.enemyUnits)
		{
			if (unit.cardData.seqId == seqId)
			{
				retUnit = unit;
				break;
			}
		}

		return retUnit;
	}

	/// 編成中リソース初期化
	public Coroutine BuildDominionFormationResource()
	{
		return this.StartCoroutine(this.CoBuildDominionFormationResource());
	}

	/// 戦場用リソース初期化
	public Coroutine BuildDominionWarResouce(ProtocolService.DominionBattle service)
	{
		// 戦績リザルト用データ
		this._protocolResponse = service.response;

		return this.StartCoroutine(this.CoBuildDominionWarResource(service));
	}

	///	結果画面用のリソース構築
	public DominionBattleResultBootParam BuildDominionResultResouce()
	{
		DominionBattleResultBootParam bootParam = new DominionBattleResultBootParam();
		bootParam.totalBP = this._protocolResponse.totalBp;
		bootParam.winCnt = this._protocolResponse.winCnt;
		bootParam.loseCnt = this._protocolResponse.loseCnt;
		bootParam.getBpNow = this._protocolResponse.getBp;
		bootParam.getBpToday = this._protocolResponse.getBpToday;
		bootParam.getVM = this._protocolResponse.getVm;

		// Example with 5 lines: 5 wins gives WinPerfect; 3 wins is more than 5/2 = 2, so Win; 1 or
		// 2 wins gives Lose; 0 gives LosePerfect. With no lines at all, 0 equals the length 0, so
		// the result is WinPerfect.
		int winCount = 0;

		foreach (var line in this._protocolResponse.lines)
		{
			if (IsWinner(line))
			{
				++winCount;
			}
		}

		if (winCount == this._protocolResponse.lines.Length)
		{
			bootParam.resultCode = DominionBattleResultBootParam.ResultCode.WinPerfect;
		}
		else if (winCount > this._protocolResponse.lines.Length / 2)
		{
			bootParam.resultCode = DominionBattleResultBootParam.ResultCode.Win;
		}
		else if (winCount > 0)
		{
			bootParam.resultCode = DominionBattleResultBootParam.ResultCode.Lose;
		}
		else
		{
			bootParam.resultCode = DominionBattleResultBootParam.ResultCode.LosePerfect;
		}


		return bootParam;
	}

	/// 戦場用リソース解放
	public void ReleaseDominionResouce()
	{
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_DominionBattle);
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_WinAndResult);
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_Lose);
	}

	/// シーン削除通知
	public void OnRemoveScene()
	{
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_DominionBattle);
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_WinAndResult);
		TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_Lose);
	}

	/// 戦場ラインを勝ったかどうか
	public bool IsWinnerLine(int index)
	{
		// The index must be inside the cached response's lines array.
		return this.IsWinner(this._protocolResponse.lines[index]);
	}

	/// 勝ったかどうか
	public bool isWinner
	{
		get
		{
			int cnt = 0;
			foreach (var line in this._protocolResponse.lines)
			{
				if (IsWinner(line))
				{
					++cnt;
				}
			}

			// Same majority rule as the result code. With integer division, 4 lines need 3 wins,
			// and 2 of 4 is not a win.
			return cnt > this._protocolResponse.lines.Length/2;
		}
	}

	// ------------------------------------------------------------------
	// プライベート
	// ------------------------------------------------------------------
	/// 勝ったかどうか
	private bool IsWinner(ProtocolService.DominionBattle.Line line)
	{
		// 同値なら自軍が勝ち
		return line.selfAtk + line.selfHp >= line.enemyAtk + line.enemyHp;
	}

	/// <summary>
	/// Does the formation build step by step, moving the shared loading indicator forward after
	/// each group of loads.
	/// </summary>
	private IEnumerator CoBuildDominionFormationResource()
	{
		DominionBattleBootParam bootParam;

		// 起動情報解析
		if (!this._player.isDebug)
		{
			bootParam = this._bootParam;
			if (bootParam == null)
			{
				Debug.LogError("起動引数が見つかりません");
				yield break;
			}

			// 起動情報チェック
			if (bootParam.enemyUserId == 0 || bootParam.enemyDeckId == 0)
			{
				Debug.LogError(string.Format("不正な起動情報です ユーザId:{0}/デッキId:{1}", bootParam.enemyUserId, bootParam.enemyDeckId));
				yield break;
			}

		}
		// デバッグ起動情報生成
		else
		{
			// Debug data: 10 random cards per side, both sides using seqIds 10001 to 10010, placed
			// at x = i % 3 and y = i / 3. For example, i = 7 gives x 1, y 2, and i = 9 gives x 0,
			// y 3. The enemy deck id stays 0.
			bootParam = new DominionBattleBootParam();
			bootParam.allyUserId = 1;
			bootParam.enemyUserId = 2;
			bootParam.allyDeck = new TDCardData[10];
			bootParam.enemyDeck = new TDCardData[10];
			bootParam.allyFormation = new int[10][];
			bootParam.enemyFormation = new int[10][];

			for (int i = 0; i < 10; ++i)
			{
				var card = new ProtocolStruct.CardInfo();
				card.cardId = Random.Range(1, 80);
				card.seqId = 10001 + i;
				card.deckId = 1;
				card.level = Random.Range(1, 99);
				card.atk = Random.Range(1, 9999);
				card.exp = Random.Range(1, 9999);
				card.normalSkId = Random.Range(1, 195);

				bootParam.allyDeck[i] = new TDCardData(card);
				bootParam.allyFormation[i] = new int[3];
				bootParam.allyFormation[i][0] = card.seqId;
				bootParam.allyFormation[i][1] = i % 3;
				bootParam.allyFormation[i][2] = i / 3;

				card = new ProtocolStruct.CardInfo();
				card.cardId = Random.Range(1, 80);
				card.seqId = 10001 + i;
				card.deckId = 1;
				card.level = Random.Range(1, 99);
				card.atk = Random.Range(1, 9999);
				card.exp = Random.Range(1, 9999);
				card.normalSkId = Random.Range(1, 195);

				bootParam.enemyDeck[i] = new TDCardData(card);
				bootParam.enemyFormation[i] = new int[3];
				bootParam.enemyFormation[i][0] = card.seqId;
				bootParam.enemyFormation[i][1] = i % 3;
				bootParam.enemyFormation[i][2] = i / 3;
			}

			this._bootParam = bootParam;
		}

		// インジケーター表示
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true, false);
		TDSceneManager.instance.BlockControl(false);

		this.enemyUserId = bootParam.enemyUserId;
		this.enemyDeckId = bootParam.enemyDeckId;

		// フォーメーション情報取得
		this.allyAutoFormation = new int[bootParam.allyFormation.Length][];
		System.Array.Copy(bootParam.allyFormation, this.allyAutoFormation, this.allyAutoFormation.Length);
		this.enemyFormationSepMap = new int[bootParam.enemyFormation.Length][];
		System.Array.Copy(bootParam.enemyFormation, this.enemyFormationSepMap, this.enemyFormationSepMap.Length);

		// 編成専用リソースをロード
		yield return this.StartCoroutine("CoLoadCardTextures", bootParam.allyDeck);
		yield return this.StartCoroutine("CoLoadCardTextures", bootParam.enemyDeck);
		TDSceneManager.instance.indicator.progress = 0.1f;

		yield return this.StartCoroutine("CoLoadUnitAssets", bootParam.allyDeck);
		TDSceneManager.instance.indicator.progress = 0.25f;

		yield return this.StartCoroutine("CoLoadUnitAssets", bootParam.enemyDeck);
		TDSceneManager.instance.indicator.progress = 0.4f;

		// フィールド
		this.loader.LoadReserve(TDAssetName.GetQuestStage(Random.Range(1, 11)), typeof(GameObject), this.OnLoadFinishedField);
		this.loader.RunReservations();
		while (!this.loader.isDone)
		{
			yield return 0;
		}

		// 召喚獣初期化
		this._player.allySummoner.IntializeResouce(this._bootParam.allyUserId);
		this._player.enemySummoner.IntializeResouce(this._bootParam.enemyUserId);

		// UIカード初期化
		yield return this.StartCoroutine(this.CoCreateUICards(bootParam.allyDeck, "AllyUICard_{0:D2}_u{1:D5}", this.allyUICards = new Tutorial_DominionBattle_UICard[bootParam.allyDeck.Length]));
		TDSceneManager.instance.indicator.progress = 0.5f;

		// ユニットオブジェクト生成
		this.allyUnits = new Tutorial_DominionBattle_Unit[bootParam.allyDeck.Length];
		yield return this.StartCoroutine(this.CoCreateUnitObjects(this._player.allySummoner, this._bootParam.allyDeck, "AllyUnit_{0:D2}_u{1:D5}", this.allyUnits));
		TDSceneManager.instance.indicator.progress = 0.6f;

		this.enemyUnits = new Tutorial_DominionBattle_Unit[bootParam.enemyDeck.Length];
		yield return this.StartCoroutine(this.CoCreateUnitObjects(this._player.enemySummoner, this._bootParam.enemyDeck, "EnemyUnit_{0:D2}_u{1:D5}", this.enemyUnits));
		TDSceneManager.instance.indicator.progress = 0.7f;

		yield return this.StartCoroutine(this.CoLoadEffect());

		TDSceneManager.instance.indicator.progress = 1.0f;
		// Waits for the indicator to show full progress before hiding it.
		yield return TDSceneManager.instance.indicator.WaitForProgressComplete();

		TDSceneManager.instance.indicator.HideIndicator();
	}

	/// エフェクトをロードする
	public IEnumerator CoLoadEffect()
	{
		yield return TDEffectManager.instance.LoadEffect(1, 5);
		yield return TDEffectManager.instance.LoadEffect(2, 3);

		yield return TDEffectManager.instance.LoadEffect(21, 5);
		
		// Progress goes to 0.75 after the fixed effects, 0.85 after the ally skills and 0.95 after
		// the enemy skills; the caller then sets 1.0.
		TDSceneManager.instance.indicator.progress = 0.75f;

		yield return StartCoroutine( CoLoadSkillEffect( this._bootParam.allyDeck ) );

		TDSceneManager.instance.indicator.progress = 0.85f;
		yield return StartCoroutine( CoLoadSkillEffect( this._bootParam.enemyDeck ) );

		TDSceneManager.instance.indicator.progress = 0.95f;
	}

	/// スキルエフェクトをロードする
	private IEnumerator CoLoadSkillEffect(TDCardData[] cards)
	{
		foreach (TDCardData cardData in cards)
		{
			// 攻撃タイプのエフェクトをロード
			DominionAtktypeDetail detail = TDCardUtility.GetDominionDetail((AtkType)cardData.atkType);
			if (detail.effect != null)
			{
				// An effect id of 0 means there is nothing to load, so it is skipped. The same
				// rule holds for the other effect ids below.
				if ((int)detail.effect.attackEffect != 0)
				{
					yield return TDEffectManager.instance.LoadEffect((int)detail.effect.attackEffect, 1);
				}

				if ((int)detail.effect.damageEffect != 0)
				{
					yield return TDEffectManager.instance.LoadEffect((int)detail.effect.damageEffect, 1);
				}
			}
			
			// スキルのエフェクト
			SkillMap skillMap = SkillMap.GetSkill(cardData.normalSkId);
			// If the skill map is null, both the skill effect and its attribute effects are
			// skipped for that card.
			if (skillMap != null)
			{
				yield return TDEffectManager.instance.LoadEffect(skillMap.skillId, 1);

				// 属性のエフェクトをロード
				ActionEffect effect = TDCardUtility.GetDominionSkillEffect((Attribute)skillMap.attribute);
				if (effect != null)
				{
					if ((int)effect.attackEffect != 0)
					{
						yield return TDEffectManager.instance.LoadEffect((int)effect.attackEffect, 1);
					}

					if ((int)effect.damageEffect != 0)
					{
						yield return TDEffectManager.instance.LoadEffect((int)effect.damageEffect, 1);
					}
				}
			}
		}
	}

	/// 戦場用リソース初期化
	private IEnumerator CoBuildDominionWarResource(ProtocolService.DominionBattle service)
	{
		// 結果画面に持って行くためにキャッシュ
		if (this._player.isDebug)
		{
			// The debug branch replaces the lines with 5 random ones. It needs _protocolResponse
			// already set by BuildDominionWarResouce.
			this._protocolResponse.lines = new ProtocolService.DominionBattle.Line[5];
			for(int i=0; i<this._protocolResponse.lines.Length; ++i)
			{
				this._protocolResponse.lines[i] = new ProtocolService.DominionBattle.Line();
				this._protocolResponse.lines[i].selfAtk = Random.Range(100, 100000);
				this._protocolResponse.lines[i].selfHp = Random.Range(100, 100000);
				this._protocolResponse.lines[i].enemyHp = Random.Range(100, 100000);
				this._protocolResponse.lines[i].enemyAtk = Random.Range(100, 100000);
			}
		}

		TDDataManager.instance.userData.SetDominionBattleResponse(service.response);

		// 編成に使用したフォーメーションデータは戦場決定時に返却される
		this.allyFormationSepMap = new int[service.request.selfPositions.Length][];
		for (int i = 0; i < service.request.selfPositions.Length; ++i)
		{
			var p = service.request.selfPositions[i];
			this.allyFormationSepMap[i] = new int[] { p.seqId, p.x, p.y };
		}

		yield return 0;
		// The grid is 3 by 5: placement[1] (x) must be 0 to 2 and placement[2] (y) 0 to 4, or the
		// write throws. The debug layout's y of at most 3 fits.
		this.allyFormationPlacement = new int[3][];
		for (int i = 0; i < 3; ++i)
		{
			this.allyFormationPlacement[i] = new int[5];
		}

		foreach (var placement in this.allyFormationSepMap)
		{
			// For example, [10004, 1, 1] sets allyFormationPlacement[1][1] to 10004. If two
			// entries share a cell, the later one wins.
			this.allyFormationPlacement[placement[1]][placement[2]] = placement[0];
		}

		// 敵編成も変換
		this.enemyFormationPlacement = new int[3][];
		for (int i = 0; i < 3; ++i)
		{
			this.enemyFormationPlacement[i] = new int[5];
		}

		// The enemy grid uses the layout copied from the boot parameter during the formation
		// build.
		foreach (var placement in this.enemyFormationSepMap)
		{
			this.enemyFormationPlacement[placement[1]][placement[2]] = placement[0];
		}
	}

	/// フィールドをロードする
	private void OnLoadFinishedField(Object asset)
	{
		// A null asset leaves the scene with no field and logs nothing.
		if (asset != null)
		{
			GameObject field = Instantiate(asset) as GameObject;
			TDGameObjectUtility.SetLayerRecursively(field, TDLayer.QuestArea);
			var meshes = field.GetComponentsInChildren<MeshRenderer>();

			foreach (MeshRenderer mesh in meshes)
			{
				// Reading .material gives each renderer its own material instance, so the shader
				// swap touches only this field.
				mesh.material.shader = Shader.Find("Unlit/Texture");
			}

			// Parented under the background and reset, so the field follows the background's
			// transform.
			field.transform.parent = this._player.backGround.transform;
			field.transform.localPosition = Vector3.zero;
			field.transform.localScale = Vector3.one;
		}
	}

	/// ユニットをロード
	private IEnumerator CoLoadUnitAssets(IEnumerable<TDCardData> cards)
	{
		foreach (var card in cards)
		{
			// Loads one unit per card and waits a frame between cards.
			yield return StartCoroutine(TDUnitManager.instance.LoadUnit(card.unitId, true));
			yield return 0;
		}
	}

	/// カード画像をロード
	private IEnumerator CoLoadCardTextures(IEnumerable<TDCardData> cards)
	{
		foreach (var card in cards)
		{
			// All textures are reserved first and then run in one batch; the loop waits until the
			// loader reports done.
			this.loader.LoadReserve(TDAssetName.GetCardTexture(card.cardId, Card.CardSize.M), typeof(Texture2D));
		}

		this.loader.RunReservations();
		while (!this.loader.isDone)
		{
			yield return 0;
		}
	}


	/// UICard生成
	private IEnumerator CoCreateUICards(TDCardData[] cards, string nameFormat, Tutorial_DominionBattle_UICard[] container)
	{
		int numCards = cards.Length;
		for (int i = 0; i < numCards; ++i)
		{
			var cardData = cards[i];
			var uiCard = Instantiate(this._prefab_UICard) as Tutorial_DominionBattle_UICard;

			// フィールド（フォーメーション時に移動）
			uiCard.transform.parent = this.transform;
			// For example, index 0 with seqId 10001 gives the name "AllyUICard_01_u10001".
			uiCard.name = string.Format(nameFormat, i + 1, cardData.seqId);
			uiCard.gameObject.SetActiveRecursively(false);

			uiCard.InitializeResouce(cardData, this._player);
			container[i] = uiCard;
			yield return 0;
		}
	}

	/// ユニット生成
	private IEnumerator CoCreateUnitObjects(Tutorial_DominionBattle_Summoner summoner, TDCardData[] cards, string nameFormat, Tutorial_DominionBattle_Unit[] container)
	{
		Tutorial_DominionBattle_Unit unit = null;

		int numCards = cards.Length;

		for (int i = 0; i < numCards; ++i)
		{
			var cardData = cards[i];

			// ユニットを生成し消えるまで待機ダミー処理
			BaseUnit tmpUnit = TDUnitManager.instance.setUnit(cardData.unitId, Vector3.zero).GetComponent<BaseUnit>();
			tmpUnit.isUpdateColor = true;
			tmpUnit.sliderVisible = false;
			tmpUnit.animationLocalEulerAngles = Vector3.zero;

			// ここから本処理
			unit = Instantiate(this._prefab_Unit) as Tutorial_DominionBattle_Unit;

			// フィジカル（フォーメーションページで移動）
			unit.transform.parent = this.transform;
			unit.name = string.Format(nameFormat, i + 1, cardData.seqId);

			// ユニットモデル設定
			unit.unit = tmpUnit;
			// Units stay inactive and on the quest layer until a later phase moves and shows them.
			unit.gameObject.SetActiveRecursively(false);
			TDGameObjectUtility.SetLayerRecursively(unit.gameObject, TDLayer.QuestArea);

			unit.InitializeResource(this._player, summoner, cardData);
			container[i] = unit;
			yield return 0;
		}
	}

	/// カード情報に含まれるユニットを検索して返却
	public static Tutorial_DominionBattle_Unit GetUnit(int seqId, IEnumerable<Tutorial_DominionBattle_Unit> units)
	{
		Tutorial_DominionBattle_Unit retUnit = null;

		foreach (var unit in units)
		{
			if (unit.cardData.seqId == seqId)
			{
				retUnit = unit;
				break;
			}
		}

		return retUnit;
	}

	/// カード情報に含まれるユニットを検索して返却
	public static Tutorial_DominionBattle_UICard GetUICard(int seqId, IEnumerable<Tutorial_DominionBattle_UICard> cards)
	{
		Tutorial_DominionBattle_UICard retCard = null;

		foreach (var card in cards)
		{
			if (card.cardData.seqId == seqId)
			{
				retCard = card;
				break;
			}
		}

		return retCard;
	}

	/// seqIdを持った配置情報の検索
	public static int[] GetPlacement(int seqId, int[][] placements)
	{
		int[] retPlacement = null;
		foreach (var placement in placements)
		{
			if (placement[0] == seqId)
			{
				retPlacement = placement;
				break;
			}
		}

		return retPlacement;
	}
}
