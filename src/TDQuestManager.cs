/*
 * Holds the state of one quest run in a single shared instance. Parsing an area script fills a
 * time-sorted event list, an enemy AI table and many rate and limit fields. Gameplay code then
 * pulls due events one at a time through GenerateEvent. LoadAreaScript has to run before
 * CoLoadUnit and CoLoadEffect, because both walk eventList to count the enemy units and effects to
 * preload, on top of the counts built from the player's deck, leader card and any guest leader
 * card. ReleaseQuestData resets most per-quest fields between quests, and the Get*Info methods
 * turn end, limit and reward lists into display strings.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// TDクエストの状態保持クラス
/// </summary>
public partial class TDQuestManager : MonoBehaviour {
	/// <summary>
	/// インスタンス
	/// </summary>
	public static TDQuestManager instance {
		get {
			return _instance;
		}
	}
	/// <summary>
	/// Set by the first Awake to run; every later copy destroys its own GameObject, so this keeps
	/// pointing at the first manager that woke.
	/// </summary>
	private static TDQuestManager _instance;
	/// <summary>
	/// Default simultaneous summon limit, used both as the initializer of summonMax and when
	/// ReleaseQuestData resets it.
	/// </summary>
	public static readonly int DefaultSummonMax = 11;
	
	/// <summary>
	/// クエスト用カメラ
	/// </summary>
	public Camera QuestCamera {
		get {
			return _questCamera;
		}
	}
	[SerializeField]
	private Camera _questCamera;
	
	/// <summary>
	/// エリアスクリプト
	/// </summary>
	public TextAsset QuestDefinition {
		get {
			return _questDefinition;
		}
	}
	[SerializeField]
	private TextAsset _questDefinition;
	
	/// <summary>
	/// エンドレスクエストか
	/// </summary>
	public bool isEndlessQuest;
	
	/// <summary>
	/// 途中参戦者情報
	/// </summary>
	public ProtocolStruct.OtherPlayerInfo guestInfo {
		get;
		set;
	}
	
	/// <summary>
	/// クエストユーザーデータ
	/// </summary>
	public S201_QuestUserData userData {
		get;
		set;
	}
	
	/// <summary>
	/// クエストのユーザーデータを解放する
	/// </summary>
	public void ReleaseQuestData()
	{
		// Resets per-quest state to the same defaults the field initializers use, for example
		// summonMax back to 11 and drawCardLimit to 5. questId, IsAreaLimit,
		// killEnemyHealManaLevel and the atkRate, hpRate and enemy rate fields are not touched
		// here, so they keep whatever the last script set.
		guestInfo = null;
		items = null;
		
		// The event list and AI table are emptied in place rather than set to null.
		if( eventList != null ) eventList.Clear();
		if( enemyAIs != null ) enemyAIs.Clear();
		
		stageId = 0;
		areaId = 0;
		 
		totalEnemyCount = 0;
		totalBossCount = 0;
		killBossCount = 0; 
		killCount = 0;
		deadCount = 0;
		minionCount = 0;
		reach = 0;
		enemysSameTimeCountMax = 0;
		
		startupManaRate = 0.0f;
		manaRecovoryRate = 0.0f;
		summonMax = DefaultSummonMax;
		drawCardLimit = 5;
		killEnemyHealMana = 0.0f;
		killEnemyHealManaRelative = 0.0f;
		resummonRate = 1.0f;
		fieldName = string.Empty;
		bgmName = string.Empty;
		maxTime = 0.0f;
		
		// Fresh arrays and lists drop every setlimit cell and enemy leader skill gathered by
		// earlier scripts, which LoadAreaScript only ever adds to.
		limitArea = new bool[Grid.GridWidth, Grid.GridDepth];
		limitGrids = new List<Vector2>();
		IsEnemyDontKillOnAttacked = false;
		enemyPlayerAttackRate = 1.0f;
		continueKnockBackRange = 1100;
		
		enemyLeaderSkillIDs = new List<int>();
		enemyLeaderSkillUnitInfos = new List<EnemyLeaderSkillUnitInfo>();
	}
	
	/// <summary>
	/// クエストID
	/// </summary>
	public int questId { get; set; }
	
	/// <summary>
	/// ステージID
	/// </summary>
	public int stageId { get; set; }
	
	/// <summary>
	/// エリアID
	/// </summary>
	public int areaId { get; set; }
	
	/// <summary>
	/// クエスト名
	/// </summary>
	public string questName
	{
		get
		{
			// Debug builds append the script name and the enemy progress multiplier, so a quest A
			// with script s1 and enemyProgressMod 1.5 displays as A/s1/ followed by a label and
			// 1.5.
			if( Debug.isDebugBuild )
			{
				return _questName  +"/"+ scriptName +"/敵人強化:" + enemyProgressMod.ToString() + "倍";	
			}
			
			return _questName;
		}
		set	{ _questName = value; }
	} 
	private string _questName;
	
	/// <summary>
	/// ステージタイプ
	/// </summary>
	public int stagetype;
	
	/// <summary>
	/// 消費AP
	/// </summary>
	public int actPt;

	/// <summary>
	/// コンティニューフラグ
	/// </summary>
	public int contFlag;
	
	/// <summary>
	/// クリア経験値
	/// </summary>
	public int clearExp;
	
	/// <summary>
	/// クリア進化回数
	/// </summary>
	public int clearEvPt;
	
	/// <summary>
	/// クリアVM
	/// </summary>
	public int clearVm;
	
	/// <summary>
	/// スクリプト名
	/// </summary>
	public string scriptName;
	
	/// <summary>
	/// 敵の進行速度倍率
	/// </summary>
	public float enemyProgressMod = 1f;
	
	/// <summary>
	/// 現在総撃破数
	/// </summary>
	public int totalEnemyCount;
	
	/// <summary>
	/// 現在ボス撃破数
	/// </summary>
	public int totalBossCount;
	
	/// <summary>
	/// 総ボス数
	/// </summary>
	public int killBossCount;
	
	/// <summary>
	/// 撃破数
	/// </summary>
	public int killCount;
	
	/// <summary>
	/// 突破数
	/// </summary>
	public int deadCount;
	
	/// <summary>
	/// 出現取り巻き数
	/// </summary>
	public int minionCount;
	
	/// <summary>
	/// 同時出現数カウント用最大
	/// </summary>
	public int enemysSameTimeCountMax;
	
	/// <summary>
	/// 到達数
	/// </summary>
	public int reach;
	
	/// <summary>
	/// 獲得
	/// </summary>
	public ProtocolStruct.QuestGetItemInfo[] items;
	
	/// <summary>
	///  時間終了、勝利終了条件のリスト
	/// </summary>
	public virtual IEnumerable<EndInfo> endInfo
	{
		set { _endInfo = value; }
		get { return _endInfo; }
	}
	private IEnumerable<EndInfo> _endInfo;
	
	/// <summary>
	/// 制限条件リスト
	/// </summary>
	public virtual IEnumerable<LimitInfo> limitInfo
	{
		set { _limitInfo = value; }
		get { return _limitInfo; }
	}
	private IEnumerable<LimitInfo> _limitInfo;
	
	/// <summary>
	/// 報酬リスト
	/// </summary>
	public virtual IEnumerable<Reward> rewards
	{
		set { _rewards = value; }
		get { return _rewards; }
	}
	private IEnumerable<Reward> _rewards;
	
	/// <summary>
	/// エリアイベントリスト
	/// </summary>
	public List<S201_AreaEventData> eventList;
	
	/// <summary>
	/// 敵行動AIクラス
	/// </summary>
	public Dictionary<string, TDQuestEnemyAI> enemyAIs;
	
	/// <summary>
	/// 魔力初期値（最大値に対する倍率 0<mid<=1）
	/// </summary>
	public float	startupManaRate;
	
	/// <summary>
	/// 魔力回復速度（最大値に対する倍率／秒 0<mod<=1）
	/// </summary>
	public float	manaRecovoryRate;
	
	/// <summary>
	/// 同時召喚数制限
	/// </summary>
	public int summonMax = DefaultSummonMax;
	
	/// <summary>
	/// 山札枚数制限（スキル取得可能枚数ではない）
	/// </summary>
	public int		drawCardLimit = 5;
	
	/// <summary>
	/// 取り巻き撃破回復マナ
	/// </summary>
	public float	killEnemyHealMana;
	
	/// <summary>
	/// 取り巻き撃破回復マナ％
	/// </summary>
	public float	killEnemyHealManaRelative;
	
	/// <summary>
	/// 取り巻き撃破回復マナ％(レベル式)
	/// </summary>
	public float killEnemyHealManaLevel;
	
	/// <summary>
	/// 復活ルート上のプレイヤーカードステータス補正率
	/// </summary>
	public float	resummonRate = 1f;
	
	/// <summary>
	/// アタック補正率（敵含む）
	/// </summary>
	public float	atkRate = 1f;
	
	/// <summary>
	/// ヒットポイント補正率（敵含む）
	/// </summary>
	public float	hpRate = 1f;
	
	/// <summary>
	/// スピード補正率（プレイヤー）
	/// </summary>
	public float speedRate = 1f;
	
	/// <summary>
	/// 敵アタック補正率
	/// </summary>
	public float	enemyAtkRate = 1f;
	
	/// <summary>
	/// 敵ヒットポイント補正率
	/// </summary>
	public float	enemyHpRate = 1f;
	
	/// <summary>
	/// 敵スピード補正率
	/// </summary>
	public float enemySpeedRate = 1f;
	
	/// <summary>
	/// 敵援護間隔補正率
	/// </summary>
	public float enemyMoveSpeedRate = 1f;
	
	/// <summary>
	/// フィールド名
	/// </summary>
	public string		fieldName;
	
	/// <summary>
	/// BGM名
	/// </summary>
	public string		bgmName;
	
	/// <summary>
	/// 最大時間
	/// </summary>
	public float		maxTime;
	
	/// <summary>
	/// 制限エリアがあるか
	/// </summary>
	public bool			IsAreaLimit;
	
	/// <summary>
	/// 制限エリアの配置情報
	/// </summary>
	public bool[,] limitArea = new bool[Grid.GridWidth, Grid.GridDepth];
	
	/// <summary>
	/// 制限エリアのリスト
	/// </summary>
	public List<Vector2> limitGrids = new List<Vector2>();
	
	/// <summary>
	/// 敵に出現時アタック技を使われるか？
	/// </summary>
	public bool IsEnemyDontKillOnAttacked;
	
	/// <summary>
	/// 敵ノックバック時に与えるダメージの補正率
	/// </summary>
	public float enemyPlayerAttackRate = 1f;
	
	/// <summary>
	/// 二回目以降の移動時の移動制限量
	/// </summary>
	public float continueKnockBackRange= 1100;
	
	/// <summary>
	/// 敵のリーダースキルID
	/// </summary>
	public List<int> enemyLeaderSkillIDs = new List<int>();
	
	
	/// <summary>
	/// One enemy leader skill unit read from a useEnemyLeaderSkillUnit line: the unit id, then the
	/// x and y of pos, then scale, in that token order.
	/// </summary>
	public struct EnemyLeaderSkillUnitInfo
	{
		public int unitID;
		public Vector2 pos;
		public float scale;
	}
	/// <summary>
	/// Each useEnemyLeaderSkillUnit line appends here across loads; only ReleaseQuestData empties
	/// it.
	/// </summary>
	public List<EnemyLeaderSkillUnitInfo> enemyLeaderSkillUnitInfos = new List<EnemyLeaderSkillUnitInfo>();
	
	/// <summary>
	/// Fallback atlas assigned in the inspector, used by OnLoadTexture when the bundle load hands
	/// back no object.
	/// </summary>
	[SerializeField]
	private UIAtlas localRangedAtlas;
	
	/// <summary>
	/// Null until OnLoadTexture fills it; LoadRangedAtlas skips loading once it is set.
	/// </summary>
	public UIAtlas rangedAtlas;

	/// <summary>
	/// Awakeイベント
	/// </summary>
	private void Awake()
	{
		// インスタンスの設定
		if (_instance == null) 
			_instance = this;
		else 
		{
			// インスタンスが設定済みなら、GameObjectを削除
			Destroy(gameObject);
			// Stops the rest of Awake for the duplicate that is being destroyed.
			return;
		}
	}

	/// <summary>
	/// Startイベント
	/// </summary>
	private void Start()
	{
		// userData only exists from Start on, so DoContinue and other code that reads it must run
		// after this object's Start.
		userData = new S201_QuestUserData();
	}

	/// <summary>
	/// コンティニュー復帰時の設定
	/// </summary>
	public void DoContinue()
	{
		// A continue restores life to full and mana to half its maximum (manaMax 200 gives 100),
		// and lets the leader skill be used again.
		userData.life = userData.lifeMax;		// ライフ全快
		userData.mana = userData.manaMax * 0.5f;// 魔力50%回復
		userData.isLeaderSkillUsed = false;		// スキル使用可
	}
	
	/// <summary>
	/// クエスト用カメラを有効にする
	/// </summary>
	public void CameraActive()
	{
		// Unity's object truth test also treats a destroyed camera as absent. The far clip plane
		// goes back to 3000 here, undoing the 1 that CameraDeactive sets.
		if( QuestCamera )
		{
			QuestCamera.farClipPlane = 3000;
			QuestCamera.enabled = true;
		}
	}
	
	/// <summary>
	/// クエスト用カメラを無効にする
	/// </summary>
	public void CameraDeactive()
	{
		if (QuestCamera != null) {
			QuestCamera.farClipPlane = 1;
			QuestCamera.enabled = false;
		}
	}
	
	/// <summary>
	/// バトルで使用するユニットをメモリにロードする
	/// </summary>
	public IEnumerator CoLoadUnit()
	{
		// Builds a map from unit id to how many times that unit appears and hands it to
		// TDUnitManager. For example, two deck cards of unit 7 plus a leader of unit 7 give 7→3.
		var user = TDDataManager.instance.userData;
		var deck = user.deckData;
		var dict = new Dictionary<int, int>();
		
		foreach( var data in deck )
		{
			if( !dict.ContainsKey(data.unitId) ){
				dict.Add(data.unitId, 1);
			} else {
				dict[data.unitId]++;
			}
		}
		
		var leaderCard = user.leaderCard;
		if( !dict.ContainsKey(leaderCard.unitId) ){
			dict.Add(leaderCard.unitId, 1);
		} else {
			dict[leaderCard.unitId]++;
		}
		
		// 途中参戦者の分をセット
		guestInfo = instance.guestInfo;
		// The guest leader counts only when a card exists whose cardId is above 0.
		if( guestInfo != null && guestInfo.leaderCard != null && guestInfo.leaderCard.cardId > 0 )
		{
			var guestCard = new TDCardData(guestInfo.leaderCard);
			if( !dict.ContainsKey(guestCard.unitId) ){
				dict.Add(guestCard.unitId, 1);
			} else {
				dict[guestCard.unitId]++;
			}
		}
		
		// 敵ユニットをここでセット
		foreach( var data in eventList )
		{
			// Only spawn events are counted, so eventList must already be filled by
			// LoadAreaScript. PopMonster and PopBoss both carry S201_AreaEvenDetail_PopMonster
			// details.
			if( data.type != AreaEventType.PopMonster && 
				data.type != AreaEventType.PopBoss && 
				data.type != AreaEventType.Minion ){
				continue;
			}
			
			// Stays 0 when EnemyMap has no entry for the id, so unknown enemies are counted under
			// unit id 0.
			int loadUnitId = 0;
			
			if( data.type == AreaEventType.PopMonster )
			{
				var detail = data.detail as S201_AreaEvenDetail_PopMonster;
				var map = EnemyMap.GetEnemy(detail.id);
				if( map != null ){
					loadUnitId = map.unitId;
				}
			}	
			else if( data.type == AreaEventType.PopBoss )
			{
				var detail = data.detail as S201_AreaEvenDetail_PopMonster;
				var map = EnemyMap.GetEnemy(detail.id);
				if( map != null ){
					loadUnitId = map.unitId;
				}
			}
			else if( data.type == AreaEventType.Minion )
			{
				var detail = data.detail as S201_AreaEvenDetail_Minion;
				
				var map = EnemyMap.GetEnemy(detail.id);
				if( map != null ){
					loadUnitId = map.unitId;
				}
			}
			
			if( !dict.ContainsKey(loadUnitId) ){
				dict.Add(loadUnitId, 1);
			} else {
				dict[loadUnitId]++;
			}
		}
		
		Debug.Log("Units DictCount:"+dict.Count);
		yield return StartCoroutine(TDUnitManager.instance.UpdateAllUnit(dict, false));
	}
	
	/// <summary>
	/// バトルで使用するエフェクトファイルをメモリにロードする
	/// </summary>
	public IEnumerator CoLoadEffect()
	{
		// This local userData is TDDataManager's player data, and it shadows this class's quest
		// userData property.
		var userData = TDDataManager.instance.userData;
		var deck = userData.deckData;
		var dict = new Dictionary<int, int>();

		// Fixed effects are always preloaded, keyed by effect id with the number of copies
		// requested. Later steps add to these counts when a skill uses the same id.
		dict.Add(1, 5);  // 被ライフ。実際は普通の被ダメと同じアセットを使う
		dict.Add(2, 5);  // 被ダメ
		dict.Add(13, 11);	// 通知
		dict.Add(21, 11);	// 召還時
		dict.Add(31, 11);	// 属性アタック
		dict.Add(32, 11);	// 火属性アタック
		dict.Add(33, 11);	// 水属性アタック
		dict.Add(42, 11);	// 火属性ダメージ
		dict.Add(43, 11);	// 水属性ダメージ
		dict.Add(44, 1);	// モザイク
		dict.Add(45, 1);	// 白ばく
		dict.Add(46, 1);	// 画面エフェクト消去
		dict.Add(64, 10);	// 管理上のEffect&Ringを呼び出すのに使っている処理らしい
		
		foreach( var data in deck )
		{
			// map is reset for each card, so cardMap stays null for a card without a normal skill,
			// and that card's attribute effect falls back to attribute 0.
			SkillMap map = null;
			if( data.normalSkId > 0 )
			{
				map = SkillMap.GetSkill(data.normalSkId);
				if( map != null )
				{
					if( !dict.ContainsKey(map.effectId) ){
						dict.Add(map.effectId, 1);
					} else {
						dict[map.effectId]++;
					}
				} else {
					Debug.LogWarning("スキルID:"+data.normalSkId+"が定義されていません");
				}
			}
			
			SkillMap cardMap = map;
			// The leader's and guest's normal skill effects are added inside the deck loop, so
			// they are counted once per deck card; a deck of 8 adds 8 to the leader skill's
			// effect.
			if( userData.leaderCard.normalSkId > 0 )
			{
				map = SkillMap.GetSkill(userData.leaderCard.normalSkId);
				if( map != null )
				{
					if( !dict.ContainsKey(map.effectId) ){
						dict.Add(map.effectId, 1);
					} else {
						dict[map.effectId]++;
					}
				}
			}
			
			// 途中参戦者の分をセット
			guestInfo = instance.guestInfo;
			if( guestInfo != null && guestInfo.leaderCard != null && guestInfo.leaderCard.cardId > 0 )
			{
				var guestCard = new TDCardData(guestInfo.leaderCard);
				if( guestCard.normalSkId > 0 )
				{
					map = SkillMap.GetSkill(guestCard.normalSkId);
					if( map != null )
					{
						if( !dict.ContainsKey(map.effectId) ){
							dict.Add(map.effectId, 1);
						} else {
							dict[map.effectId]++;
						}
					}
				}
			}
			
			// カードスキルに関連した属性エフェクト
			Attribute attribute = (Attribute)(cardMap != null ? cardMap.attribute : 0);
			// Each deck card adds one attack effect for its skill's attribute.
			int attackId = (int)TDEffectData.GetAttackEffectIdFromAttribute(attribute);
			if( !dict.ContainsKey(attackId) ){
				dict.Add(attackId, 1);
			}else {
				dict[attackId]++;
			}
		}

		// The leader skill adds 3 of its own effect and 10 of the damage effect for its attribute.
		// A new effect id starts at 3, and an existing count of 2 becomes 5.
		if( userData.leaderCard != null && userData.leaderCard.leaderSkillId > 0 )
		{
			SkillMap map = SkillMap.GetSkill( userData.leaderCard.leaderSkillId );
			if( map != null )
			{
				if( !dict.ContainsKey(map.effectId) ){
					dict.Add(map.effectId, 3);
				}else {
					dict[map.effectId]+=3;
				}
				
				// リーダースキルに関連した属性エフェクト
				Attribute attribute = (Attribute)(map != null ? map.attribute : 0);
				int damageId = (int)TDEffectData.GetDamageEffectIdFromAttribute(attribute);
				if( !dict.ContainsKey(damageId) ){
					dict.Add(damageId, 10);
				} else {
					dict[damageId] += 10;
				}
			}
		}
				
		// エリアAIイベントで使うエフェクト
		foreach( var data in eventList )
		{
			// Only AIEffect events contribute, each adding its own count to the effect id it
			// names; two events for id 50 with counts 2 and 3 request 5.
			if( data.type != AreaEventType.AIEffect ){
				continue;
			}
			
			if( data.type == AreaEventType.AIEffect )
			{
				S201_AreaEvenDetail_Effect detail = data.detail as S201_AreaEvenDetail_Effect;
				if( !dict.ContainsKey(detail.id) ){
					dict.Add(detail.id, detail.count);
				}else {
					dict[detail.id]+=detail.count;
				}
			}
		}

		yield return TDEffectManager.instance.UpdateEffect(dict, false);
	}
	
	/// <summary>
	///	エリアスクリプトをロードする
	/// </summary>
	/// <param name='loadAsset'>
	/// Load asset.
	/// </param>
	public void LoadAreaScript( TextAsset loadAsset )
	{
		LoadAreaScript(loadAsset.text);
	}
	
	/// <summary>
	/// エリアスクリプトをロードする 
	/// </summary>
	/// <param name='loadScript'>
	/// Load script.
	/// </param>
	public void LoadAreaScript( string loadScript )
	{
		// IsAreaLimit goes false until a setlimit line calls AddLimitArea, but earlier cells stay
		// in limitArea and limitGrids until ReleaseQuestData.
		IsAreaLimit = false;
		
		// The old list is emptied before being replaced, so code still holding the previous
		// eventList sees it empty rather than keeping stale events.
		if( eventList != null ) eventList.RemoveRange(0, eventList.Count);
		eventList = new List<S201_AreaEventData>();
		
		if( enemyAIs != null ) enemyAIs.Clear();
		enemyAIs = new Dictionary<string, TDQuestEnemyAI>();
		
		// The serialized quest definition text is parsed first and the passed script after it, so
		// for single-valued settings the later line wins.
		string areaScript = QuestDefinition != null ? QuestDefinition.text : string.Empty;
		areaScript += loadScript;
		
		int lineNo = 0;
		int lineNoTemp = 0;
		
		bool parseCommand = true;
		float parseCommandTime = 0.0f;
		
		TDQuestEnemyAI enemyAI = null;
		string blockTrigger = string.Empty;
		
		#region WarningConst
		float WarningPositionOffsetY = -2.0f;
		float WarningScale = 2.0f;
		float WarningLife = 0.25f;
		#endregion
		
		// Walks the text one newline-delimited line at a time. When no newline remains, the rest
		// of the text is the last line, and lineNo then passes Length, which ends the loop.
		while(lineNo <= areaScript.Length)
		{
			lineNoTemp = areaScript.IndexOf("\n", lineNo);
			if( lineNoTemp < 0 ) lineNoTemp = areaScript.Length;
			
			// Appending " 0" guarantees a second token, so parameterList[1] exists for any
			// one-word line, and every length check below counts this extra token. A trailing \r
			// stays inside the last real token ("bgm x\r" splits to bgm, x\r, 0), which is why
			// names are stripped of \r.
			string line = areaScript.Substring(lineNo, lineNoTemp - lineNo) + " 0";
			// Splitting on single spaces means two spaces in a row yield an empty token, which
			// int.Parse and float.Parse reject with an exception that ends the whole load. A blank
			// line gives an empty first token and matches no command.
			string[] parameterList = line.TrimEnd().Split(new char[]{' '});

			if( parameterList.Length < 1 ) {
				lineNo = lineNoTemp + 1;
				continue;
			}
			
			#region Command Parse
			if( parameterList[0].CompareTo("field") == 0 )
			{
				if( parameterList.Length > 0) fieldName = parameterList[1].Replace("\r", string.Empty).Replace("\n", string.Empty);
			}
			else if( parameterList[0].CompareTo("bgm") == 0 )
			{
				bgmName = parameterList[1].Replace("\r", string.Empty).Replace("\n", string.Empty);
			}
			else if( parameterList[0].CompareTo("setlimit") == 0 )
			{
				// Cells are kept only when the first coordinate is below GridWidth - 1 and the
				// second is below GridDepth; other cells are dropped without notice.
				int _h = int.Parse(parameterList[1]);
				int _w = int.Parse(parameterList[2]);
				if (0 <= _h && _h < Grid.GridWidth - 1 && 0 <= _w && _w < Grid.GridDepth) {
					AddLimitArea(new Vector2(_h,_w));
				}
			}
			
			// コマンドの挙動調整用による保障値設定
			else if( parameterList[0].CompareTo("WarningCellSetting") == 0 )
			{
				// Changes the warning offset, scale and life only for inc, boss and popRand lines
				// that come after it. WarningScale goes through int.Parse, so a value such as 1.5
				// throws.
				WarningPositionOffsetY = float.Parse(parameterList[1]);
				WarningScale = int.Parse(parameterList[2]);
				WarningLife = float.Parse(parameterList[3]);
			}
			else if( parameterList[0].CompareTo("ViewEnemysMax") == 0 )
			{
				enemysSameTimeCountMax = int.Parse( parameterList[1] );
			}
			else if( parameterList[0].CompareTo("killEnemyHealMana") == 0 )
			{
				killEnemyHealMana = float.Parse( parameterList[1] );
			}
			else if(parameterList[0].CompareTo("killEnemyHealManaRelative") == 0)
			{
				killEnemyHealManaRelative = float.Parse( parameterList[1] );
			}
			else if(parameterList[0].CompareTo("killEnemyHealManaLevel") == 0)
			{
				killEnemyHealManaLevel = float.Parse( parameterList[1] );
			}
			else if( parameterList[0].CompareTo("resummonRate") == 0 )
			{
				resummonRate = float.Parse( parameterList[1] );
			}
			
			// 敵の能力調整
			else if( parameterList[0].CompareTo("addEnemyData") == 0 )
			{
				bool success = false;
				int enemyId = 0;
				string enemyName = string.Empty;
				int attr = 0;
				float attack = 0;
				int range = 0;
				int speed = 0;
				float hp = 0;
				int asp = 0;
				int df = 0;
				int mdf = 0;
				int hit = 0;
				int eva = 0;
				
				// Needs more than 12 entries including the appended 0, so a line with only 11
				// values still passes and eva takes that 0. A line with fewer values shows an
				// error dialog, and parsing goes on with the next line.
				if( parameterList.Length > 12)
				{
					enemyId = int.Parse( parameterList[1] );
					enemyName = parameterList[2];
					attr = int.Parse( parameterList[3] );
					attack = float.Parse( parameterList[4] );
					range = int.Parse( parameterList[5] );
					speed = int.Parse( parameterList[6] );
					hp = float.Parse( parameterList[7] );
					asp = int.Parse( parameterList[8] );
					df = int.Parse( parameterList[9] );
					mdf = int.Parse( parameterList[10] );
					hit = int.Parse( parameterList[11] );
					eva = int.Parse( parameterList[12] );
					// Passes the twelve values to EnemyMap in script order.
					EnemyMap.AddData(	enemyId,enemyName,attr,attack,range,speed,hp,asp,df,mdf,hit,eva );
					success = true;	
				}
				if( !success )
				{
					TDSceneManager.instance.ShowErrorDialog(
						"敵人情報讀取失敗。\n請稍後再進行遊戲。\n若此情況無法改善，請至「選單⇒幫助⇒Q&A」尋求服務。"
						, "錯誤" );	
				}				
			}
			else if( parameterList[0].CompareTo("atkRate") == 0 )
			{
				atkRate = float.Parse( parameterList[1] );
			}
			else if( parameterList[0].CompareTo("hpRate") == 0 )
			{
				hpRate = float.Parse( parameterList[1] );
			}
			else if( parameterList[0].CompareTo("speedRate") == 0 )
			{
				speedRate = float.Parse( parameterList[1] );
			}
			else if( parameterList[0].CompareTo("enemyAtkRate") == 0 )
			{
				enemyAtkRate = float.Parse( parameterList[1] );
			}
			else if( parameterList[0].CompareTo("enemyHpRate") == 0 )
			{
				enemyHpRate = float.Parse( parameterList[1] );
			}
			else if( parameterList[0].CompareTo("enemySpeedRate") == 0 )
			{
				enemySpeedRate = float.Parse( parameterList[1] );
			}
			else if( parameterList[0].CompareTo("enemyMoveSpeedRate") == 0 )
			{
				enemyMoveSpeedRate = float.Parse( parameterList[1] );
			}
			
			// 敵リーダースキルを使用させる
			else if( parameterList[0].CompareTo("useEnemyLeaderSkill") == 0 )
			{
				// Leader skill ids pile up across loads; only ReleaseQuestData clears them.
				enemyLeaderSkillIDs.Add( int.Parse(parameterList[1]) );
			}
			else if( parameterList[0].CompareTo("useEnemyLeaderSkillUnit") == 0 )
			{
				EnemyLeaderSkillUnitInfo info;
				info = new EnemyLeaderSkillUnitInfo(); 
				info.unitID = int.Parse (parameterList[1]);
				info.pos = new Vector2( float.Parse(parameterList[2]), float.Parse (parameterList[3]) );
				info.scale = float.Parse (parameterList[4]);
				
				enemyLeaderSkillUnitInfos.Add( info );
			}
			// イベント実行
			else if( parameterList[0].CompareTo("start") == 0 )
		    {
		        Debug.Log("AreaEvent start");
				// start resets the running clock to 0 and turns event recording on, and end turns
				// it off. Outside a start/end pair, inc, boss, popRand, rush, warning and
				// warningCell lines are ignored and wait lines add no time.
				parseCommand = true;
				parseCommandTime = 0.0f; 
		    }
		    else if( parameterList[0].CompareTo("wait") == 0 )
		    {
		        Debug.Log("AreaEvent wait");
				if( parseCommand )
				{
					int _wait = int.Parse( parameterList[1] );
					// wait counts in seconds and waitms in milliseconds, so wait 3 followed by
					// waitms 500 puts the next events at 3.5.
					parseCommandTime += _wait;
				}
		    }			
			else if( parameterList[0].CompareTo("waitms") == 0 )
			{
				Debug.Log("AreaEvent waitms");
				if( parseCommand )
				{
					int _wait = int.Parse( parameterList[1] );
					parseCommandTime += _wait / 1000.0f;
				}
			    }
			else if( parameterList[0].CompareTo("minion") == 0 )
			{
				// minion and aieffect lines are recorded at the current time even when recording
				// is off, since they skip the parseCommand check.
				eventList.Add( new S201_AreaEventData(parseCommandTime, int.Parse( parameterList[1] )) );
			}
			else if( parameterList[0].CompareTo("aieffect") == 0 )
			{
				eventList.Add( new S201_AreaEventData(parseCommandTime, int.Parse( parameterList[1] ), int.Parse( parameterList[2] )) );
			}
			else if( parameterList[0].CompareTo("inc") == 0 )
		    {
		        Debug.Log("AreaEvent inc");
				if( parseCommand )
				{
				    int _enemyId = int.Parse( parameterList[2] );
					// Lanes are written 1-based in the script and stored 0-based, so lane 3
					// becomes 2.
					int _gridX = int.Parse( parameterList[3] ) - 1;
					int _actBehaviour = 0;
					
				  	// Counting the appended token, 6 entries mean no behaviour field, 7 mean a
				  	// behaviour at index 5, and 8 or more also take an AI name from index 6.
				  	// Without an AI name, DefaultAI is used.
				  	if (parameterList.Length < 7)
				  	{
						eventList.Add( new S201_AreaEventData(parseCommandTime, 
				                                          false, 
				                                          int.Parse( parameterList[1] ), 
				                                          _enemyId, 
				                                          _gridX, 
				                                          int.Parse( parameterList[4] ),
				                                          0,
				                                          "DefaultAI"
				                                          )
			   			              );
					}
					else if (parameterList.Length < 8)
					{	
						_actBehaviour = int.Parse( parameterList[5] );
						eventList.Add( new S201_AreaEventData(parseCommandTime, 
				                                          false, 
				                                          int.Parse( parameterList[1] ), 
				                                          _enemyId, 
				                                          _gridX, 
				                                          int.Parse( parameterList[4] ),
				                                          _actBehaviour,
				                                          "DefaultAI"
				                                          )
			   			              );
					}
				    else
				    {
				    _actBehaviour = int.Parse( parameterList[5] );
					eventList.Add( new S201_AreaEventData(parseCommandTime, 
				                                          false, 
				                                          int.Parse( parameterList[1] ), 
				                                          _enemyId, 
				                                          _gridX, 
				                                          int.Parse( parameterList[4] ),
				                                          _actBehaviour,
				                                          parameterList[6].Replace("\r", string.Empty).Replace("\n", string.Empty)
				                                          )
			   			              );
					}
					// Behaviours 2 and 3 add a warning for this enemy and lane at the spawn time
					// plus WarningPositionOffsetY, by default 2 seconds earlier, so a spawn at 10
					// warns at 8. Behaviour 4 warns on lane 4 - _gridX, so stored lane 0 warns on
					// lane 4.
					if( _actBehaviour == 3 || _actBehaviour == 2 )
			        {
			             // 敵の位置を指定する場合ここで調整する事
			             eventList.Add( new S201_AreaEventData(parseCommandTime + WarningPositionOffsetY, _enemyId, _gridX, WarningScale, WarningLife));
			        }
			        else if( _actBehaviour == 4 )
			        {
			             eventList.Add( new S201_AreaEventData(parseCommandTime + WarningPositionOffsetY, 4 - _gridX, WarningScale, WarningLife));
			        }
				}
		    }
		    else if( parameterList[0].CompareTo("boss") == 0 )
		    {
		        Debug.Log("AreaEvent boss");
				if( parseCommand )
				{
				    int _enemyId = int.Parse( parameterList[2] );
					int _gridX = int.Parse( parameterList[3] ) - 1;
					int _actBehaviour = 0;
				
					// boss always reads index 5, so a line with only four values gets behaviour 0
					// from the appended token. With 8 or more entries, the AI name is read from
					// index 6.
					if (parameterList.Length < 8)
					{
						_actBehaviour = int.Parse( parameterList[5] );
						eventList.Add( new S201_AreaEventData(parseCommandTime, 
				                                          true, 
				                                          int.Parse( parameterList[1] ), 
				                                          _enemyId, 
				                                          _gridX, 
				                                          int.Parse( parameterList[4] ),
				                                          _actBehaviour,
				                                          "DefaultAI"
				                                          )
			   			              );
					}
					else
					{
					_actBehaviour = int.Parse( parameterList[5] );
					eventList.Add( new S201_AreaEventData(parseCommandTime, 
				                                          true, 
				                                          int.Parse( parameterList[1] ), 
				                                          _enemyId, 
				                                          _gridX, 
				                                          int.Parse( parameterList[4] ),
				                                          _actBehaviour,
				                                          parameterList[6].Replace("\r", string.Empty).Replace("\n", string.Empty)
				                                          )
			   			              );
					}
			
					if( _actBehaviour == 3 || _actBehaviour == 2 )
			        {
			             // 敵の出現位置を指定
			             eventList.Add( new S201_AreaEventData(parseCommandTime + WarningPositionOffsetY, _enemyId, _gridX, WarningScale, WarningLife));
			        }
			        else if( _actBehaviour == 4 ) 
			        {
			             eventList.Add( new S201_AreaEventData(parseCommandTime + WarningPositionOffsetY, 4 - _gridX, WarningScale, WarningLife));
			        }
				}
		    }
		    else if( parameterList[0].CompareTo("popRand") == 0 )
		    {
		        Debug.Log("AreaEvent popRand");
				if( parseCommand )
				{
				    // Random.Range with int bounds excludes the maximum, hence the +1. popRand t 5
				    // 7 1 3 picks enemy 5, 6 or 7 and lane 1 to 3, stored as 0 to 2. The choice is
				    // made once, at load time.
				    int _enemyId = UnityEngine.Random.Range( int.Parse( parameterList[2] ), int.Parse( parameterList[3] )+1 );
					int _gridX = UnityEngine.Random.Range( int.Parse( parameterList[4] ), int.Parse( parameterList[5] )+1 ) - 1;
					int _actBehaviour = 0;
	
				    // Uses the same length rules as inc, shifted by two: 8 entries mean no
				    // behaviour, 9 read it from index 7, and 10 or more also read an AI name from
				    // index 8.
				    if (parameterList.Length < 9)
					{
						eventList.Add( new S201_AreaEventData(parseCommandTime, 
				                                          false, 
				                                          int.Parse( parameterList[1] ), 
				                                          _enemyId, 
				                                          _gridX, 
				                                          int.Parse( parameterList[6] ),
				                                          0,
				                                          "DefaultAI"
				                                         )
			   			         );
					}
					else if (parameterList.Length < 10)
					{
						_actBehaviour = int.Parse( parameterList[7] );
						eventList.Add( new S201_AreaEventData(parseCommandTime, 
				                                          false, 
				                                          int.Parse( parameterList[1] ), 
				                                          _enemyId, 
				                                          _gridX, 
				                                          int.Parse( parameterList[6] ),
				                                          _actBehaviour,
				                                          "DefaultAI"
				                         		        )
			   			        );
					}
					else 
				    {
				   	_actBehaviour = int.Parse( parameterList[7] );
					eventList.Add( new S201_AreaEventData(parseCommandTime, 
				                                          false, 
				                                          int.Parse( parameterList[1] ), 
				                                          _enemyId, 
				                                          _gridX, 
				                                          int.Parse( parameterList[6] ),
				                                          _actBehaviour,
				                                          parameterList[8].Replace("\r", string.Empty).Replace("\n", string.Empty)
				                                          )
			   			        );
					}

					if( _actBehaviour == 3 || _actBehaviour == 2)
			        {
			             // 敵の出現位置を指定する場合はここで変更                                                                                                                                                                                                    
			             eventList.Add( new S201_AreaEventData(parseCommandTime + WarningPositionOffsetY, _enemyId, _gridX, WarningScale, WarningLife));
			        }
			        else if( _actBehaviour == 4 )
			        {
			             eventList.Add( new S201_AreaEventData(parseCommandTime + WarningPositionOffsetY, 4 - _gridX, WarningScale, WarningLife));
			        }
				}
		    }
		    else if( parameterList[0].CompareTo("rush") == 0 )
		    {
		        Debug.Log("AreaEvent rush");
				if( parseCommand )
				{
		        	eventList.Add( new S201_AreaEventData(parseCommandTime) );
				}
		    }
		    else if( parameterList[0].CompareTo("warning") == 0 )
		    {
		        Debug.Log("AreaEvent warning");
				if( parseCommand )
				{
		        	// warning lanes are 1-based like inc and are followed by two float values.
		        	eventList.Add( new S201_AreaEventData(parseCommandTime, int.Parse(parameterList[1])-1, float.Parse(parameterList[2]), float.Parse(parameterList[3]) ) );
				}
		    }
		    else if( parameterList[0].CompareTo("warningCell") == 0 )
		    {
		        Debug.Log("AreaEvent warningCell");
				if( parseCommand )
				{
		        	eventList.Add( new S201_AreaEventData(parseCommandTime, int.Parse(parameterList[1])-1, 
					                                                        int.Parse(parameterList[2]),
					                                                        float.Parse(parameterList[3]),
					                                                        float.Parse(parameterList[4]) 
					                                                        ) );
				}
		    }		    
			else if( parameterList[0].CompareTo("end") == 0 )
		    {
		        Debug.Log("AreaEvent end");
				parseCommand = false;
		    }						
		 
			else if( parameterList[0].CompareTo("@@AI") == 0 )
			{
				Debug.Log("@@AI [["+parameterList[1]+"]]");
				
				// Opens an AI block. The table is recreated on each load, so Dictionary.Add throws
				// only if two blocks in one load share a name.
				enemyAI = new TDQuestEnemyAI(parameterList[1].Replace("\r", string.Empty).Replace("\n", string.Empty));
				enemyAIs.Add(enemyAI.name, enemyAI);
			}
			else if( parameterList[0].CompareTo("@@EndAI") == 0 )
			{
				Debug.Log("@@EndAI");
				
				enemyAI = null;
				// Closing the block also clears the trigger, so later dash lines are not added to
				// any AI.
				blockTrigger = string.Empty;
			}
			else if( parameterList[0].CompareTo("@Block") == 0 )
			{
				Debug.Log("@Block Trigger:"+parameterList[1]);
				
				blockTrigger = parameterList[1].Replace("\r", string.Empty).Replace("\n", string.Empty);
			}
			else if( parameterList[0].CompareTo("@End") == 0 )
			{
				Debug.Log("@End Block");
				
				blockTrigger = string.Empty;
			}
			else if( parameterList[0].Length > 0 && 
				     parameterList[0].IndexOf("-", 0, 1) == 0 &&
					 enemyAI != null )
			{
				// A line whose first character is a dash, inside an @@AI block, becomes code under
				// the current trigger, which is empty outside @Block/@End. The token array passed
				// on still ends with the appended 0.
				enemyAI.AddCode( blockTrigger, new TDQuestAICode(parameterList) );
			}
			#endregion
			
		lineNo = lineNoTemp + 1;
		}
		
		// Events are ordered by time so that GenerateEvent only has to look at the head. List.Sort
		// is not stable, so events with equal times may not keep their script order.
		eventList.Sort(
			delegate(S201_AreaEventData x, S201_AreaEventData y){
				if( x.time > y.time ) return 1;
				if( x.time < y.time ) return -1;
				return 0;
			});
		
		// maxTime is the clock after the last line, including waits after the last event; an end
		// line does not reset it.
		maxTime = parseCommandTime;

        Debug.Log("Stage Script Load Complete");
	}
	
	/// <summary>
	/// 実行時間に達したイベントを返す
	/// </summary>
	public S201_AreaEventData GenerateEvent( float time )
	{
		// Removes and returns at most one due event per call, relying on the sort in
		// LoadAreaScript, so callers loop until null to drain everything due. With events at 1 and
		// 2 and time 2.5, two calls return them and a third returns null.
		if( eventList.Count > 0 )
		{
			var eventData = eventList[0];
			if( eventData.time <= time )
			{
				eventList.RemoveAt(0);
				
				return eventData;
			}
		}

		return null;
	}
	
	/// <summary>
	/// 遠距離ユニットテクスチャのロードをする
	/// </summary>
	public Coroutine LoadRangedAtlas()
	{
		// Returns null when the atlas is already loaded; otherwise it returns the loader's
		// coroutine, which callers can yield on, with OnLoadTexture receiving the result.
		if( rangedAtlas != null ) return null;
		var bundle = AssetBundleLoader.instance;
		return bundle.LoadAsset("ThrowItemAtlas", OnLoadTexture, null, null, null, true, true);
	}
	
	public void OnLoadTexture( UnityEngine.Object ab, object data )
	{
		// A null result falls back to the inspector atlas. A non-GameObject leaves rangedAtlas
		// unchanged, and a GameObject without a UIAtlas sets it to null.
		if( ab != null ) {
			var go = ab as GameObject;
			if( go != null )
			{
				rangedAtlas = go.GetComponent<UIAtlas>();
			}
		} else {
			rangedAtlas = localRangedAtlas;
		}
	}
	
	/// <summary>
	/// 終了条件のリストを文字列にして取得する
	/// </summary>
	public string GetEndInfo(IEnumerable<EndInfo> infos)
	{
		string info = string.Empty;
		foreach (EndInfo i in infos)
		{
			EndType type = (EndType)i.type;
			// Only entries whose type equals the enum's default value add their text, each
			// followed by a space; every other type adds nothing.
			switch (type)
			{
			case default(EndType):
				info += i.text + " ";
				break;
			}
		}
		
		return info;
	}
	
	/// <summary>
	/// 制限条件のリストを文字列にして取得する
	/// </summary>
	public string GetLimitInfo(IEnumerable<LimitInfo> infos)
	{
		string info = string.Empty;
		foreach (LimitInfo i in infos)
		{
			LimitType type = (LimitType)i.type;
			float f;
			switch (type)
			{
			case LimitType.ManaStartUpRateLimit:
				// value divided by 100 is shown with a percent sign, so 5000 displays as 50%.
				f = (float)i.value / 100f;
				info += string.Format("魔力初始値:{0}% ", f);
				break;
			case LimitType.ManaRecovoryLimit:
				f = (float)i.value / 100f;
				info += string.Format("魔力回復速度:{0}%/sec ", f);
				break;
			case LimitType.SummonLimit:
				info += string.Format("同時召喚數上限:{0}HP ", i.value);
				break;
			case LimitType.DrawLimit:
				info += string.Format("召喚卡片配置數:{0} ", i.value);
				break;
			case LimitType.EnemyDontKillOnAttacked:
				// This label has no placeholder, so the value is ignored and, unlike the others,
				// no trailing space is added.
				info += string.Format("有配置限制", i.value);
				break;
			}
		}
	
		return info;
	}
	
	/// <summary>
	/// 報酬のリストを文字列にして取得する
	/// </summary>
	public string GetRewardInfo(IEnumerable<Reward> infos)
	{
		string rewardInfo = string.Empty;
		foreach (Reward i in infos)
		{
			RewardType type = (RewardType)i.type;
			// Item and card entries show the looked-up name and are skipped if the id is unknown;
			// the other listed types show their amount as a number.
			switch (type)
			{
			case RewardType.VM:
				rewardInfo += string.Format("{0}金幣 ", i.reward);
				break;
			case RewardType.LivePoint:
				rewardInfo += string.Format("{0}LP點數 ", i.reward);
				break;
			case RewardType.Item:
				ItemMap item = ItemMap.GetItem(i.reward);
				if (item != null) {
					rewardInfo += string.Format("{0} ", item.name);
				}
				break;
			case RewardType.Orb:
				rewardInfo += string.Format("{0}寶珠 ", i.reward);
				break;
			case RewardType.Card:
				CardMap card = CardMap.GetCard(i.reward);
				if (card != null) {
					rewardInfo += string.Format("{0} ", card.cardName);
				}
				break;
			default:
				break;
			}
		}
	
		return rewardInfo;
	}
	
	/// <summary>
	/// 制限エリアを追加する
	/// </summary>
	/// <param name='pos'>
	/// 座標
	/// </param>
	public void AddLimitArea( Vector2 pos )
	{
		// limitArea is indexed by the raw coordinates, while limitGrids stores x shifted down by
		// one: setlimit 3 2 marks limitArea[3,2] and adds (2, 2). Out-of-grid indices throw, and
		// the setlimit path checks bounds before calling this.
		limitArea[(int)pos.x, (int)pos.y] = true;
		
		Vector2 vFix = pos;
		vFix.x -= 1; 
		limitGrids.Add(vFix);
		
		IsAreaLimit = true;
	}
}
