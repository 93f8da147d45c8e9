/*
 * Holds one battle unit's runtime state, built from a player's card data or from an enemy table
 * row, with stats scaled by attack-type modifiers and the quest manager's global rates. Update
 * must run each frame: it fills the attack and skill timers, ages timed enchants and the stop
 * effect, and marks a waiting AI code complete. Enchants recompute three multipliers that GetAtk,
 * GetSpeed and the attack timer read. Reset restores full HP, clears enchants and timers and
 * reloads the AI; Release drops the skill, drop and AI references.
 */
using UnityEngine;
using System.Collections.Generic;

public class S201_UnitData
{
	// ATK Area Cache
	private List<Vector4> _atkAreaList = null;

	// 相性表示時間
	public float attributeShowTime = 2.0f;
	/// <summary>
	/// Grows by deltaTime on every Update and is not reset anywhere in this class.
	/// </summary>
	public float attributeShownTime;

	// InGameで利用するデータ
	// BaseIDでアクセスする
	public TDCardData cardData { get; private set; }
	public string unitName { get; private set; }
	public int level { get; private set; }
	public float maxhp { get; private set; }
	public float hp{ get; private set; }
	public float atk { get; private set; }
	public int unitId { get; private set; }
	public int deckCost { get; private set; }
	public int summonCost { get; private set; }
	public AtkType atkType { get; private set; }
	public float atkSpeed { get; private set; }
	public int nomalSkId { get; private set; }
	public int leaderSkillId { get; private set; }
	public Attribute attribute { get; private set; }//属性

	/// <summary>
	/// Holds the card id for player units and the enemy id for enemy units.
	/// </summary>
	public int id { get; set; }

	/// <summary>ユニットの持ってる"オーナー" 陣営を設定</summary>
	public Side side { get; set; }

	/// <summary>配置されるときのエリア</summary>
	public int size { get; set; }

	public float speed { get; set; }
	
	/// <summary>スキル</summary>
	public S201_SkillData unitSkill { get; set; }

	/// <summary>リーダースキル</summary>
	public S201_SkillData leaderSkill { get; set; }

	/// <summary>スキル発生始まるまで</summary>
	public float skSpeed { get; set; }

	/// <summary>有利な場合はtrue</summary>
	public bool isFavorable { get; set; }

	/// <summary>攻撃力、待機時間</summary>
	public float atkCount { get; set; }

	/// <summary>スキル待機時間</summary>
	public float skCount { get; set; }

	/// <summary>ドロップする時はDATAを保有する。 ドロップしない場合はnullを入れる</summary>
	public S201_DropItemData dropItem { get; set; }

	public int throwItemType; //0 なげるなし　1強いない　2強い

	/// <summary>ボスとして扱われる</summary>
	private bool _isBoss;
	
	public bool isBoss {
		get { return _isBoss; }
		set { _isBoss = value;}
	}

	/// <summary>
	/// Key into the quest manager's enemyAIs; only the enemy constructor sets it.
	/// </summary>
	private string aiName;
		
	/// <summary>敵ののAI</summary>
	public TDQuestEnemyAI enemyAI;
	
	/// <summary>
	/// Rewritten at each Update from whether _stop existed before that frame's countdown, so it
	/// still reads true during the Update in which the stop expires.
	/// </summary>
	private bool _isStop;
	
	public bool isStop {
		get { return _isStop; }
	}

	/// <summary>付与された効果.</summary>
	private List<S201_EnchantData> _enchants;
	/// <summary>
	/// Multipliers where 1.0 means no change; UpdateEnchants recomputes them from the active
	/// enchants.
	/// </summary>
	private float _atkRate = 1.0f;
	private float _moveRate = 1.0f;
	private float _atkspeedRate = 1.0f;

	/// <summary>止めるスキル</summary>
	private S201_EnchantData _stop;
	
	public string currentBlockName;

	/// <summary>
	/// AI execution state. Within this class only codeIdleTime, codeIdleTimeCurrent and currentCode
	/// are used, in Update.
	/// </summary>
	public List<TDQuestAICode> currentBlock;
	public TDQuestAICode currentCode;
	public bool isIdleFromCode;
	public float codeIdleTime;
	public float codeIdleTimeCurrent;
	public int moveToX;
	public int moveToY;
	public int aiCount;

	// プレイヤーカード用
	public bool IsLeader;
	public bool IsGuest;
	public bool IsMinion;

	// プレイヤーとカードを立ち入る場合
	public S201_UnitData(TDCardData data, Side side = Side.Player)
	{
		id = data.cardId;
		cardData = data;
		unitName = data.cardName;
		level = data.level;
		maxhp = data.hp;//
		unitId = data.unitId;
		hp = data.hp;//
		atk = data.atk;//
		// The table value is in milliseconds: 1500 gives 1.5 s. Zero or a negative value gives 0,
		// which Update treats as never charging an attack.
		atkSpeed = data.atkSpeed > 0 ? data.atkSpeed / 1000.0f : 0.0f;
		

		atkType = (AtkType)data.atkType;
		nomalSkId = data.normalSkId;
		leaderSkillId = data.leaderSkillId;
		deckCost = data.deckCost;
		summonCost = data.summonCost;
		attribute = Attribute.Normal;

		this.side = side;

		// Player units always get move speed 1.0 and footprint size 1.
		speed = 1.0f;

		size = 1; 

		throwItemType = data.throwItemType;

		// 後々動かす特性によっては設定するように変更
		_isStop = false;

		//UnitSkill
		SkillMap myNomalSkD = SkillMap.GetSkill(nomalSkId);
		// A missing SkillMap entry leaves the skill null. skSpeed is then never assigned and keeps
		// its default 0.
		if (myNomalSkD != null)
		{
			unitSkill = new S201_SkillData(myNomalSkD, side);
		}
		else
		{
			unitSkill = null;
		}


		//LeaderSkill
		SkillMap myLeaderSkD = SkillMap.GetSkill(leaderSkillId);		
		if (myLeaderSkD != null)
		{
			leaderSkill = new S201_SkillData(myLeaderSkD, side);
		}
		else
		{
			leaderSkill = null;
		}

		//武器スキル処理.

		if (unitSkill != null)
		{
			skSpeed = unitSkill.charge;
		}

		atkCount = 0.0f;
		skCount = 0.0f;

		dropItem = null;
		
		AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(atkType);
		// Attack-type modifiers apply first, then the quest's player rates: base atk 100 with
		// modAtk 1.2 and atkRate 1.5 gives 180.
		atk = atk * atd.modAtk;
		maxhp = maxhp * atd.modMaxhp;
		atkSpeed = atkSpeed * atd.modSpeed;
		atk = atk * TDQuestManager.instance.atkRate;
		maxhp = maxhp * TDQuestManager.instance.hpRate;
		atkSpeed = atkSpeed * TDQuestManager.instance.speedRate;


		//おきにいクエストの情報処理をする
		TDQuestManager tdQuestManager = TDQuestManager.instance;
		
		int endless = tdQuestManager.isEndlessQuest ? 1 : 0;
		// Endless quests are looked up by questId, other quests by stageId. If nothing matches,
		// the lookup is retried with id 0.
		int questOrStageId = tdQuestManager.isEndlessQuest ? tdQuestManager.questId : tdQuestManager.stageId;
		//クエストをとって、Favorable QuestにCHECKする
		FavorableQuestMap favQuestData = FavorableQuestMap.GetFavorableQuest(cardData.map.baseCardId, endless, questOrStageId);
		//QuestかExとあったらIsFavorable = true;
		//Atk, HpとCostをアップする。
		if (favQuestData != null) 
		{
			isFavorable = true;
			Debug.Log("FavBefore:ATK:" + atk + "HP:" + maxhp + "cost:" + deckCost);
			// The mods are in units of 1/10000: atkMod 12000 multiplies atk by 1.2, and costMod
			// 8000 turns summonCost 10 into 8, truncated by the int cast.
			atk = atk * favQuestData.atkMod / 10000f;
			maxhp = maxhp * favQuestData.hpMod / 10000f;
			summonCost = (int)(summonCost * (favQuestData.costMod / 10000f));
			Debug.Log("FavAfter:ATK:" + atk + "HP:" + maxhp + "cost:" + deckCost);
		} 
		else 
		{
			//ExもStageもなかったら、ExIDをつかうwクエスト（ex：exEndless = 0 で親IDをつかう）
			FavorableQuestMap favQuestExBaseData = FavorableQuestMap.GetFavorableQuest(cardData.map.baseCardId, endless, 0);
			if (favQuestExBaseData != null) 
			{
				isFavorable = true;
				Debug.Log("FavBefore:ATK:" + atk + "HP:" + maxhp + "cost:" + deckCost);
				atk = atk * favQuestExBaseData.atkMod / 10000f;
				maxhp = maxhp * favQuestExBaseData.hpMod / 10000f;
				summonCost = (int)(summonCost * (favQuestExBaseData.costMod / 10000f));
				Debug.Log("FavAfter:ATK:" + atk + "HP:" + maxhp + "cost:" + deckCost);
			}
		}
		// maxhp has changed since hp was first assigned, so hp is reset here to start the unit at
		// full scaled health.
		hp = maxhp;

		_enchants = new List<S201_EnchantData>();

		this.IsLeader = data.isLeader();
		this.IsGuest = data.isGuest;
	}

	// エネミーについての設定
	public S201_UnitData(EnemyMap data, Side side = Side.Enemy, string aiName = "DefaultAI", S201_DropItemData dropItem = null, float ProgressMod =1.0f)
	{
		// ProgressMod scales hp and atk before the attack-type and quest modifiers are applied.
		id = data.enemyId;
		cardData = null;
		unitName = data.enemyName;
		maxhp = data.hp * ProgressMod;//
		unitId = data.unitId;
		level = data.level;
		hp = data.hp * ProgressMod;//
		atk = data.atk * ProgressMod;//
		atkSpeed = data.atkSpeed > 0 ? data.atkSpeed / 1000.0f : 0.0f;

		atkType = (AtkType)data.atkType;
		nomalSkId = 0;//NO SKILL 
		leaderSkillId = 0;//NO LEADER
		attribute = (Attribute)data.attribute;

		// Move speed below is 100 divided by the table speed in thousandths: 2000 gives 100 / 2.0
		// = 50. A table value of 0 gives float infinity rather than an exception.
		this.side = side;

		//>>>>enemySpeedCalc
		speed = 100.0f / ((float)data.speed / 1000.0f);//->EnemyMap.CSV
		
		size = data.size;

		throwItemType = data.ThrowItemType;

		//<<<<SkillData
		unitSkill = null;
		leaderSkill = null;
		if (unitSkill != null)
		{
			skSpeed = unitSkill.charge;
		}
		else
		{
			skSpeed = 0.0f;
		}
		atkCount = 0.0f;
		skCount = 0.0f;

		this.dropItem = dropItem;

		AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(atkType);
		atk = atk * atd.modAtk;
		maxhp = maxhp * atd.modMaxhp;
		atkSpeed = atkSpeed * atd.modSpeed;
		// The clamp comes before the enemy HP rate, so the final maxhp can still be below 1 when
		// that rate is below 1.
		if (maxhp < 1.0f)
		{
			maxhp = 1.0f;
		}

		atk = atk * TDQuestManager.instance.enemyAtkRate;
		maxhp = maxhp * TDQuestManager.instance.enemyHpRate;
		atkSpeed = atkSpeed * TDQuestManager.instance.enemySpeedRate;
		speed = speed * TDQuestManager.instance.enemyMoveSpeedRate;

		//ありえない、エネミーのFavがおわない。
		isFavorable = false;

		hp = maxhp;

		_enchants = new List<S201_EnchantData>();

		IsLeader = false;
		IsGuest = false;

		this.aiName = aiName;

		SetAI();
	}

	/// <summary>AI の設定</summary>
	public void SetAI()
	{
		// A missing key falls back to a new AI named loadErrorAI and logs an error, so enemyAI is
		// never left null here.
		if (TDQuestManager.instance.enemyAIs.ContainsKey(aiName))
		{
			enemyAI = TDQuestManager.instance.enemyAIs[aiName].Clone();
		}
		else
		{
			enemyAI = new TDQuestEnemyAI("loadErrorAI");
			Debug.LogError("LoadErrorAI:" + aiName);
		}
	}
	/// <summary>オーナーとのエネミータイプで対抗誰か</summary>
	/// <returns>Atktype enemy vs player</returns>
	public List<Vector4> GetAtkAreaList()
	{
		// Built on the first call and cached, so later changes to side or atkType do not change
		// the returned list.
		if (_atkAreaList == null)
		{
			_atkAreaList = S201_QuestUtil.GetAtkAreaList(atkType, side);
		}
		return _atkAreaList;
	}

	public void Update()
	{
		// atkCount fills at the enchanted attack-speed rate and stops at atkSpeed: atkSpeed 1.5
		// with rate 2.0 fills in 0.75 s. Within this class only Reset empties it again.
		if (0.0f < atkSpeed) // 攻撃０ではない場合
		{
			if (atkCount < atkSpeed)
			{
				atkCount += Time.deltaTime * GetAtkSpeedRate();
			}
		}

		// The skill timer is not scaled by any enchant.
		if (skCount < skSpeed)
		{
			skCount += Time.deltaTime;
		}

		attributeShownTime += Time.deltaTime;

		// Enchant
		foreach (S201_EnchantData s in _enchants)
		{
			// Each enchant ages first and is then removed once its rest time goes below zero. The
			// multipliers are recomputed only when the count changed.
			s.restTime -= Time.deltaTime;
		}
		int befEnchantCount = _enchants.Count;
		_enchants.RemoveAll(delegate(S201_EnchantData e) {
			if (e.restTime < 0.0f)
			{
				return true;
			}
			return false;
		});

		// effect count changed
		if (_enchants.Count != befEnchantCount)
		{
			UpdateEnchants();
		}

		// stop hold
		_isStop = (_stop != null);
		// The stop counts down only after the flag is set, so an expiring stop clears _stop but
		// leaves isStop true until the next Update.
		if (_isStop)
		{
			_stop.restTime -= Time.deltaTime;
			if (_stop.restTime < 0.0f)
			{
				_stop = null;
			}
		}

		// Once the idle time passes, currentCode is marked complete, so currentCode must not be
		// null while codeIdleTime is positive. The counter is not cleared here.
		if (0.0f < codeIdleTime)
		{
			codeIdleTimeCurrent += Time.deltaTime;
			if (codeIdleTimeCurrent >= codeIdleTime)
			{
				currentCode.isCompleteCode = true;
			}
		}
	}

	public void AddEnchant(EnchantEffect type, float time, float rate)
	{
		// The multipliers are recomputed at once, so a new enchant takes effect before the next
		// Update.
		_enchants.Add(new S201_EnchantData(type, rate, time));
		UpdateEnchants();
	}

	public void Stop(EnchantEffect type, float time, float rate)
	{
		// Replaces any running stop; only one can be held at a time.
		_stop = new S201_EnchantData(type, rate, time);
	}

	/// <summary>
	/// Each rate is overwritten by the last matching enchant, not multiplied: attack enchants 1.5
	/// then 0.8 leave _atkRate at 0.8. Flags are tested bitwise, so one enchant with combined flags
	/// sets several rates.
	/// </summary>
	private void UpdateEnchants()
	{
		_atkRate = 1.0f;
		_moveRate = 1.0f;
		_atkspeedRate = 1.0f;
		foreach (S201_EnchantData s in _enchants)
		{
			if ((s.effect & EnchantEffect.AtkChange) == EnchantEffect.AtkChange)
			{
				_atkRate = s.value;
			}

			if ((s.effect & EnchantEffect.AtkSpeedChange) == EnchantEffect.AtkSpeedChange)
			{
				_atkspeedRate = s.value;
			}

			if ((s.effect & EnchantEffect.MoveSpeedChange) == EnchantEffect.MoveSpeedChange)
			{
				_moveRate = s.value;
			}
		}
	}

	// check enchant
	public bool isAtkUpEnchant()
	{
		return (1.0f < _atkRate);
	}

	public bool isSpeedUpEnchant()
	{
		return (1.0f < _atkspeedRate);
	}

	public bool isMoveUpEnchant()
	{
		if (side == Side.Player) // player can not move up 
		{
			return false;
		}
		return (1.0f < _moveRate);
	}

	public bool isAtkDownEnchant()
	{
		return (1.0f > _atkRate);
	}

	public bool isSpeedDownEnchant()
	{
		return (1.0f > _atkspeedRate);
	}

	public bool isMoveDownEnchant()
	{
		if (side == Side.Player) // plyaer can not move down 
		{
			return false;
		}
		return (1.0f > _moveRate);
	}

	public float GetAtk()
	{
		// The enchant multiplier is applied on every read, so the base atk stays unchanged.
		return (atk * _atkRate);
	}

	public float GetSpeed()
	{
		return (speed * _moveRate);
	}

	public float GetAtkSpeedRate()
	{
		return _atkspeedRate;
	}

	public void Damage(float damage)
	{
		// Not clamped, so hp can drop below zero; Heal clamps only at maxhp.
		hp -= damage;
	}

	public void Heal(float heal)
	{
		Debug.Log("unit heal:" + heal);
		hp += heal;
		if (hp > maxhp)
		{
			hp = maxhp;
		}
	}

	public void Kill()
	{
		hp = 0.0f;
		// Clears dropItem, so any later read of it on this unit finds null.
		dropItem = null;
	}

	/// <summary>Enchantリセット</summary>
	public void Reset()
	{
		// _stop is left as it is, so an active stop survives a reset.
		_enchants.Clear();
		atkCount = 0.0f;
		skCount = 0.0f;

		hp = maxhp;

		_atkRate = 1.0f;
		_atkspeedRate = 1.0f;
		_moveRate = 1.0f;

		// Only units that already have an AI, which here are enemies, get it reloaded from the
		// quest manager.
		if (enemyAI != null)
		{
			SetAI();
		}
	}

	/// <summary>リリース アンドブランク</summary>
	public void Release()
	{
		unitSkill = null;
		leaderSkill = null;
		dropItem = null;

		if (_enchants != null)
		{
			_enchants.Clear();
		}
		_stop = null;

		// enemys
		if (enemyAI != null)
		{
			enemyAI.Release();
		}
		if (currentBlock != null)
		{
			// Empties the shared list object itself, not just this reference.
			currentBlock.Clear();
		}
		currentCode = null;
	}

	public override string ToString()
	{
		return "[" + unitName + "(" + unitId +  ")]"
				 + "Lv:" + level + " " 
				 + "Hp:" + hp + "/" + maxhp + " "
				 + "Atk:" + atk + "(" + atkType.ToString() + ") " 
				 + "Skill:" + nomalSkId + "" 
				 + "Attribute:" + attribute.ToString();
	}
}
