/*
 * Plays the raid-boss battle presentation from the battle status held in TDDataManager's raid
 * data. Cards are registered per seqId through LoadCard; CoPlayBattle then runs BGM loading, the
 * boss entrance, unit summons, bonus icons, alternating attack rounds and a result sequence.
 * Damage reaches the boss through two callbacks, OnHitArrow for projectiles and OnUserTrigger for
 * animation triggers, and both go through DealDamage. Update eases a displayed HP toward
 * raidBoss.hp and raises isLifeComplete, which CoPlayBattle waits on twice. The isSkipbattle flag
 * set by OnTapSkipBattle is polled at most yield points to end the coroutines early, and Unload
 * releases the spawned units and lifebars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ProtocolStruct;
using ProtocolEnum;

/// <summary>
/// RAID戦闘演出を再生する
/// </summary>
public class RaidBattlePlayer : MonoBehaviour {
	/// <summary>
	/// Keyed by TDCardData.seqId when LoadCard registers a card; CoPlayBattle looks cards up by
	/// TDRaidUnit.seqId, so only units whose card was loaded take part in the presentation.
	/// </summary>
	[SerializeField] private Dictionary<int, RaidBattleCard> cards = new Dictionary<int, RaidBattleCard>();

	// サウンド
	[SerializeField] private AudioClip _ac_bossLanding;
	[SerializeField] private AudioClip _ac_bossCry;
	[SerializeField] private AudioClip _ac_gameOver;
	[SerializeField] private AudioClip _ac_win;
	[SerializeField] private UIButton _battleSkipButton;

	// キャラのルート
	[SerializeField] private Transform unitRoot;
	[SerializeField] private Transform cardRoot;
	[SerializeField] private Transform uiRoot;

	[SerializeField] private UISlider				_lifebarPrefab			= null;
	[SerializeField] private RaidBattleCard         _cardPrefab             = null;
    [SerializeField] private DisappearIcon          _bonusPrefab            = null;
	[SerializeField] private BattleEffect _battleEffect;
	[SerializeField] private RaidBattleRangedAttack _rangeAttackPrefab		= null;
	[SerializeField] private RaidBattleDropItem		_dropItemPrefab			= null;
	[SerializeField] private RaidBattleDropItem		_dropSolPrefab			= null;
    [SerializeField] private UILabel _bossLifeLabel;
    [SerializeField] private UISlider _bossLifeSlider;
    [SerializeField] private UILabel _combolabel;
    [SerializeField] private UILabel _bossNameLabel;
    [SerializeField] private DamageNumbers          numbersPrefab           = null;
    [SerializeField] private Transform              numbersRoot             = null;
	public GameObject summoner = null;
	public int raidBossUnitId = 0;
	
	/// <summary>
	/// Shared cap: at most this many frames of waiting for the Walk and Start motions, and the
	/// attack-round loop stops once its counter passes it, so at most 101 rounds run.
	/// </summary>
	private const int TIMEOUTCOUNT 						= 100;
	/// <summary>
	/// Local positions under the unit root: the summoner enters from x -820 to -300 and the boss
	/// from x 820 to 300, on different z rows.
	/// </summary>
	public static readonly Vector3 SummonerStartPosition 	= new Vector3(-820f, 0f, -350f);
	public static readonly Vector3 SummonerBattlePosition 	= new Vector3(-300f, 0f, -350f);
	public static readonly Vector3 RaidBossStartPosition 	= new Vector3(820f, 0f, -450f);
	public static readonly Vector3 RaidBossBattlePosition 	= new Vector3(300f, 0f, -450f);
	/// <summary>
	/// Added to each card's grid position when it is dealt, pulling it 50 units along -z.
	/// </summary>
	public static readonly Vector3 UnitOffset 				= new Vector3(0f, 0f, -50f);
  
    /// <summary>
    /// ShowDamageNumber resets numbersRoot to this position before each random offset, so the
    /// offsets never drift from call to call.
    /// </summary>
    private Vector3 defaultNumberPositon = new Vector3(260f, 0f, 0f);
    /// <summary>
    /// Reused by the boss-attack branch of OnUserTrigger and cleared at each boss attack; it holds
    /// the cards that drew on reserve HP in that attack.
    /// </summary>
    private List<RaidBattleCard> healTarget = new List<RaidBattleCard>();
  
    private BaseUnit raidBossUnit;
	public bool raidResultBGM = false;
    private bool isSkipbattle = false;
	private bool _bgmLoadFinished;
	private bool isLoadingCard = false;
	/// <summary>
	/// Total damage sent through DealDamage in this battle, overkill included; the attack rounds
	/// stop once it exceeds raidDirection.totalDamage.
	/// </summary>
	private long dealDamage = 0;
	/// <summary>
	/// Set when CoDropItem starts and cleared by it after the items fly to the reward area; the Win
	/// branch waits on it.
	/// </summary>
	private bool isDroppingItem = false;
	/// <summary>
	/// Keeps the looping CoShakeCamera(Camera) running; clearing it lets that coroutine put the
	/// camera back to its rest angle.
	/// </summary>
	private bool isShakeCamera = false;
    private bool isLifeMonitoring = false;
    /// <summary>
    /// Raised by Update when the life slider reaches the current HP ratio; CoPlayBattle clears it
    /// and then waits until it is set again.
    /// </summary>
    private bool isLifeComplete = false;
    /// <summary>
    /// Lower bound on the per-frame HP step in Update once the gap to the real HP is larger than
    /// this value.
    /// </summary>
    private long minChangeValue = 200;
    /// <summary>
    /// HP shown on the label and used for the slider ratio; Update moves it toward raidBoss.hp
    /// instead of jumping there.
    /// </summary>
    private long currentHp = 0;
	
    /// <summary>
    /// The button stays disabled until CoPlayBattle runs again and resets the flag. The coroutines
    /// only see the flag at their next check, so the skip takes effect at the next yield point.
    /// </summary>
    void OnTapSkipBattle()
    {
        _battleSkipButton.label.text = "點擊SKIP\n即將結束戰鬥。";
        _battleSkipButton.isEnabled = false;
        this.isSkipbattle = true;
    }
	/// <summary>
	/// A duplicate seqId returns null and keeps the existing card. Otherwise the card is registered
	/// before it loads, and the card's own load coroutine is returned so that the caller can yield
	/// on it.
	/// </summary>
	public Coroutine LoadCard(TDCardData cardData) {
		if (cards.ContainsKey(cardData.seqId))
			return null;
		var card	= TDGameObjectUtility.CreateObjectFromPrefab<RaidBattleCard>(_cardPrefab, cardRoot);
		cards.Add(cardData.seqId, card);

		return card.LoadCard(cardData);
	}
	
	/// <summary>
	/// Spawns a unit through TDUnitManager and parents it under the card, or under unitRoot for the
	/// boss. It hides the unit's own UI and hooks its animation triggers to OnUserTrigger. For a
	/// card it also places the card's lifebar, which is created once and reused afterwards. Returns
	/// null when the manager returns no unit.
	/// </summary>
	public BaseUnit SetUnit(int unitId, Vector3 position, RaidBattleCard rbc = null) {
		var manager	= TDUnitManager.instance;
		var unit	= manager.setUnit(unitId, position);
		if (unit != null) {
			var root = this.unitRoot;
			if (rbc != null) {
				root = rbc.transform;
			}
			
			var baseUnit	= unit.GetComponent<BaseUnit>();
			unit.SetActiveRecursively(true);
			unit.transform.parent	= root;
			baseUnit.UIRoot.gameObject.SetActiveRecursively(false);
			baseUnit.isUpdateColor = true;
			baseUnit.sliderVisible = false;
			
			baseUnit.onTrigger = OnUserTrigger;
			
			// The lifebar lives under the UI camera, so the world position is projected through
			// the quest camera to screen space and back into UI world space, then shifted 50 units
			// left.
			Vector3 sp = TDQuestManager.instance.QuestCamera.WorldToScreenPoint(position);
			Vector3 pos = TDApplication.instance.uiCamera.ScreenToWorldPoint(sp);
			
			if (rbc != null) {
				if (rbc.lifebar == null) {
					rbc.lifebar = TDGameObjectUtility.CreateObjectFromPrefab<UISlider>(_lifebarPrefab, uiRoot);
				}
				rbc.lifebar.gameObject.transform.position = pos;
				rbc.lifebar.gameObject.transform.localPosition += new Vector3(-50, 0, 0);
			}
			
			baseUnit.Play("Idle");
			return baseUnit;
		}
		return null;	
	}
	
	public Coroutine SetAndPlayEffect(EffectId id, Vector3 worldPosition) {
		return StartCoroutine(CoSetAndPlayEffect(id, worldPosition));
	}
	
	/// <summary>
	/// Returns right away when setEffect gives null. Otherwise it waits each frame until the effect
	/// object is destroyed or loses its S201_EffectBehaviour.
	/// </summary>
	public IEnumerator CoSetAndPlayEffect(EffectId id, Vector3 worldPosition) {
		var em		= TDEffectManager.instance;
		var obj		= em.setEffect(id, worldPosition);
		if (obj != null) {
			while (obj != null && obj.GetComponent<S201_EffectBehaviour>() != null) {
                yield return 0;
			}
		}
	}
	
	public Coroutine PlayBattle() {
		return StartCoroutine(CoPlayBattle());
	}
	
	/// <summary>
	/// Every phase checks isSkipbattle, and a skip ends the coroutine where it stands. A skip taken
	/// before the rounds finish leaves raidBoss.hp and maxHp without the raidDirection values,
	/// because that copy only runs after the round loop.
	/// </summary>
	public IEnumerator CoPlayBattle() {
		var sound		= TDSoundManager.Instance;
		var BGMName		= TDSoundManager.GetBGMFileName(TDSoundManager.BGM_BossQuest);
		var abl			= AssetBundleLoader.instance;
		_bgmLoadFinished = false;
		// OnLoadedBGM sets _bgmLoadFinished; the wait below also ends when the BGM is already
		// registered with the sound manager, so a cached clip does not block.
		abl.LoadAsset(BGMName, OnLoadedBGM, null, null, BGMName, true, true);
		// リソース取得終了待ち
		while (!_bgmLoadFinished && !sound.ExistBGM(BGMName))
			yield return 0;

		// If starting the music throws, the error is logged, a dialog is shown in debug builds
		// only, and the sequence continues without the new BGM.
		try {
			TDSoundManager.Instance.StopBGM(true, 2f);
			sound.PlayBGM(BGMName, true, 3f);
		} catch(System.Exception e) {
			Debug.LogError(e.Message);
			if (Debug.isDebugBuild) {
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog,
				                                        null, 
				                                        null,
				                                        "調試時訊息]\n意外的錯誤\n" + e.Message,
				                                       "錯誤");
			}
		}

        // Reset before the first skip check so that a skip from an earlier battle does not end
        // this one at once.
        this.isSkipbattle = false;
        _battleSkipButton.label.text = "戰鬥SKIP";
        _battleSkipButton.isEnabled = true;
		
		var cam	= TDQuestManager.instance.QuestCamera;
		
		var rd		= TDDataManager.instance.raidData;
		var rbs		= rd.battleStatus;
		
        // Starting at 0 makes the life bar fill up from empty to the boss's current HP during the
        // first isLifeComplete wait.
        this.currentHp = 0;
        this._bossLifeSlider.sliderValue = 0;

		// First pass: each loaded card is bound to its raid unit and parked at the summoner start,
		// turned 90 degrees, until it is dealt out later.
		foreach(TDRaidUnit ru in rbs.units) {
			if (cards.ContainsKey(ru.seqId)) {
				var rbc = cards[ru.seqId];
				rbc.raidUnit = ru;
				if (rbc.card != null) {
					rbc.card.SetActiveRecursively(true);
				}
				
				if (rbc.gameObject != null) {
					rbc.gameObject.transform.localPosition = SummonerStartPosition;
					rbc.gameObject.transform.localEulerAngles = new Vector3(0, 90, 0);
				}
			}
		}
		
        // Only shown when the combo is above 0, with the count shown one higher: combo 2 displays
        // 3.
        if (rbs.combo > 0)
        {
            _combolabel.text = string.Format("{0}連攻撃中!! 對敵人的傷害{1}%増加!!",
                                             rbs.combo + 1, rbs.comboBonus);
        }
        _bossNameLabel.text = rbs.raidBoss.bossName;

		isLifeMonitoring = true;
		isShakeCamera = true;
		// Runs until isShakeCamera is cleared after the boss and summoner reach their battle
		// positions.
		StartCoroutine(CoShakeCamera(cam));

		// カメラを移動
		TDQuestManager.instance.CameraActive();

		// 背景を隠す
		yield return TDSceneManager.instance.HideBackground(1.0f);
		yield return new WaitForSeconds(0.5f);
        isLifeMonitoring = true;
        // Cleared just before the wait so that a completion raised by the earlier monitoring does
        // not end this wait early.
        isLifeComplete = false;
        while (!isLifeComplete)
            yield return null;
		
        raidBossUnit = SetUnit(raidBossUnitId, RaidBossStartPosition);
		int timeOutForWaitWalkMotion = 0;
		if (raidBossUnit != null) {
			// An x scale of -1 mirrors the boss horizontally.
			raidBossUnit.gameObject.transform.localScale = new Vector3(-1, 1, 1);
			raidBossUnit.CrossFade("Walk");
			
			TDSoundManager.Instance.PlaySE(_ac_bossLanding);
			summoner.transform.localPosition = SummonerStartPosition;
			
            // Forces Walk each frame while the boss still reports Idle, for at most TIMEOUTCOUNT
            // frames, so the entrance cannot hang when the cross-fade does not take over.
            while (raidBossUnit.IsPlaying("Idle") 
                   && timeOutForWaitWalkMotion < TIMEOUTCOUNT) {
                raidBossUnit.Play("Walk");
                timeOutForWaitWalkMotion++;
                yield return null;
            }
			
			// The boss move is not awaited, but the summoner move has the same 1 s duration, so
			// both arrive together.
			MoveObject(raidBossUnit.gameObject, RaidBossBattlePosition, 1f);
			yield return MoveObject(summoner, SummonerBattlePosition, 1f);
		}
		isShakeCamera = false;
		if (this.isSkipbattle) yield break;
		yield return new WaitForSeconds(0.2f);
		// raidBossUnit is null if SetUnit failed; the coroutine then stops as it does on skip.
		if (raidBossUnit == null) yield break;
		if (raidBossUnit.hasAnimation("Start")) {
			// PlayBossCry is started by name 0.5 s into the Start motion and plays the cry sound
			// with a short shake.
			Invoke("PlayBossCry", 0.5f);
			raidBossUnit.Play("Start", 1);
			int timeOutForEndStartMotion = 0;
			while (raidBossUnit.IsPlaying("Start") 
				&& timeOutForEndStartMotion < TIMEOUTCOUNT) {if (this.isSkipbattle) yield break;
				timeOutForEndStartMotion++;
				yield return 0;
			}
			yield return MoveObject(summoner, SummonerStartPosition, 1f);
			raidBossUnit.Play("Idle");
		}
		if (this.isSkipbattle) yield break;
		yield return new WaitForSeconds(0.2f);
		// Each card slides from the summoner to its grid position and flips over in 0.5 s, with
		// the next card starting 0.1 s later; the tweens are not awaited.
		foreach (TDRaidUnit ru in rbs.units) {if (this.isSkipbattle) yield break;
			if (cards.ContainsKey(ru.seqId)) {
				var rbc = cards[ru.seqId];
				rbc.raidUnit = ru;
				rbc.card.SetActiveRecursively(true);
				
				rbc.gameObject.transform.localPosition = SummonerStartPosition;
				rbc.gameObject.transform.localEulerAngles = new Vector3(0, 90, 0);
				MoveObject(rbc.gameObject, Grid.GridLocaleToWorldPosition(ru.position, 0) + UnitOffset, 0.5f);
				RotateObject(rbc.gameObject, new Vector3(0, 90, 180), 0.5f);
			}
			yield return new WaitForSeconds(0.1f);
		}
		if (this.isSkipbattle) yield break;
		yield return new WaitForSeconds(0.5f);
		foreach (RaidBattleCard rbc in cards.Values) {if (this.isSkipbattle) yield break;
			// Iterates cards rather than rbs.units, so this relies on raidUnit having been bound
			// in the loop above. The unit spawns where the card now sits and the card visual is
			// then hidden.
			SetAndPlayEffect(EffectId.E00001SummonUnit, Grid.GridLocaleToWorldPosition(rbc.raidUnit.position, -10));
			var unit = SetUnit(rbc.cardData.unitId, rbc.gameObject.transform.position, rbc);
			rbc.unit = unit;
			rbc.card.SetActiveRecursively(false);
			yield return new WaitForSeconds(0.25f);
		}
		
		EffectMap map = EffectMap.GetEffect(1);
		// map.time is divided by 1000 before WaitForSeconds, so it is read as milliseconds: 1500
		// waits 1.5 s.
		yield return new WaitForSeconds(map.time / 1000f);
		
		if (this.isSkipbattle) yield break;
		
		// 必殺技演出
        if (rbs.command != null && rbs.command.power > 1)
        {
			yield return _battleEffect.EffectPowerAttack();
            int index = 0;
            foreach (RaidBattleCard rbc in cards.Values) {
                index++;
				rbc.unit.Play("Skill", 1);
				yield return 0;
            }
			
			// モーション終了待ち
			foreach (RaidBattleCard card in cards.Values) {
	            while (card.unit.IsPlaying("Skill")) {
					if (this.isSkipbattle) yield break;
	                yield return 0;
	            }
			}
			foreach (RaidBattleCard card in cards.Values) {
                card.unit.Play("Idle");
            }
		}
		
		if (this.isSkipbattle) yield break;
		
		bool isCreate = false;
		foreach (TDRaidUnit ru in rbs.units) {
			int lederSkillID = ru.cardData.leaderSkillId;
			SkillMap skmap = SkillMap.GetSkill( lederSkillID );
			CommonDebug.Log( string.Format("ユニットリーダスキルID ={0}, スキルマップボスタイプ ={1}, ユニットボスタイプ ={2}", lederSkillID, skmap.raidBossType, ru.favoritBossType) );
			if (ru.favoritBossType == 1) {
				CommonDebug.Log( string.Format("演出対象カードID = {0}", ru.cardData.cardId) );
				// Indexed without a ContainsKey check, so every unit with favoritBossType 1 needs
				// a loaded card here.
				RaidBattleCard rbc = cards[ru.seqId];
			
				CreateBonus(rbc.transform.position, "p46_icon_tokkou");
				isCreate = true;
				
				if (isCreate) {
					yield return new WaitForSeconds(0.25f);
				}
			}
			if (this.isSkipbattle) yield break;
		}
		
		isCreate = false;
		// The outer loop runs over levels 1 to 5, so all level-1 skill icons appear before any
		// level-2 icon. A level outside 1 to 5 gets no icon, and each icon shown adds 0.25 s.
		for (int i = 1; i <= 5; i++) {
			foreach (RaidBattleCard rbc in cards.Values) {if (this.isSkipbattle) yield break;
				isCreate = false;
				if (rbc.skillMap != null) {
					CommonDebug.Log( string.Format("スキルレベル = {0}, スキル名 = {1}", rbc.skillMap.level, rbc.skillMap.skillName) );
					if (rbc.skillMap.level == i) {
					switch(rbc.skillMap.level) {
						case 1:
							CreateBonus(rbc.transform.position, "p46_icon_skilbonus_1");
							isCreate = true;
							break;
						case 2:
							CreateBonus(rbc.transform.position, "p46_icon_skilbonus_2");
							isCreate = true;
							break;
						case 3:
							CreateBonus(rbc.transform.position, "p46_icon_skilbonus_3");
							isCreate = true;
							break;
						case 4:
							CreateBonus(rbc.transform.position, "p46_icon_skilbonus_4");
							isCreate = true;
							break;
						case 5:
							CreateBonus(rbc.transform.position, "p46_icon_skilbonus_5");
							isCreate = true;
							break;
                        }
					}
					if (isCreate) {
						yield return new WaitForSeconds(0.25f);
					}
				}
			}
		}
		
		if (this.isSkipbattle) yield break;
		
		isCreate = false;
		// Attribute icons are created in one frame for every card with a positive attributeBonus,
		// with no wait between them.
		foreach (RaidBattleCard rbc in cards.Values) {if (this.isSkipbattle) yield break;
			if (rbc.raidUnit.attributeBonus > 0) {
				CreateBonus(rbc.transform.position, "p46_icon_zokusei");
			}
		}
		if (isCreate) {
			yield return new WaitForSeconds(0.5f);
		}
		
		if (this.isSkipbattle) yield break;
		
		yield return new WaitForSeconds(0.5f);
		yield return _battleEffect.EffectWarStart();
		
		if (this.isSkipbattle) yield break;
		
		bool isBattleEnd = false;

		List<RaidBattleCard> battleCards = new List<RaidBattleCard>();
		foreach (RaidBattleCard card in cards.Values) {
			battleCards.Add(card);
		}
		
		// Ascending atkSpeed, so the lowest value acts first in each round; List.Sort is not
		// stable, so the order of equal values is not fixed.
		battleCards.Sort((a, b) => {
			return a.cardData.atkSpeed.CompareTo(b.cardData.atkSpeed);
		});

		int roopCnt = 0;
		this.dealDamage = 0;
		// One round means every living card attacking in turn, a wait for their animations, then
		// one boss attack. The round loop ends when every card is dead, when the boss HP is 0,
		// when dealDamage exceeds totalDamage, or after the round cap.
		while (!isBattleEnd) {
			int deadCount = 0;
			foreach(RaidBattleCard rbc in battleCards) {if (this.isSkipbattle) yield break;
				if (rbc.raidUnit.hp > 0) {
					// The animation name comes from the attribute's integer value: attribute 2
					// gives "Attack2". OnUserTrigger builds the same name to match triggers.
					string attackAnimeName = "Attack" + ((int)rbc.attribute).ToString();
					// Ranged units deal their damage when the arrow hits (OnHitArrow), melee units
					// when their attack trigger fires (OnUserTrigger), and healers do not attack
					// here.
					if (rbc.atkDetail.isRanged) {
						rbc.unit.Play(attackAnimeName, 1);
						CreateArrow(rbc.gameObject, raidBossUnit.gameObject, rbc.cardData.throwItemType);
						rbc.unit.PlayQueued("Idle");
					}
					else if (!rbc.atkDetail.isHeal) {
						rbc.unit.Play(attackAnimeName, 1);
					}
					yield return new WaitForSeconds(0.5f);
				}
				else {
					deadCount++;
					// Only dead cards increase deadCount, so this is reached only when every card
					// in the list is dead.
					if (deadCount >= battleCards.Count) {
						isBattleEnd = true;
						break;
					}
				}
				if (this.dealDamage > rbs.raidDirection.totalDamage) {
					break;
				}
			}
			
			// Waits for every attack animation to end so that melee triggers have applied their
			// damage before dealDamage is compared.
			foreach(RaidBattleCard rbc in battleCards) {
				string attackAnimeName = "Attack" + ((int)rbc.attribute).ToString();
				while (rbc.unit.IsPlaying(attackAnimeName)) {if (this.isSkipbattle) yield break;
					yield return 0;
				}
				if (this.dealDamage > rbs.raidDirection.totalDamage) {
					break;
				}
			}
			if (isBattleEnd) {
				break;
			}
			
			if (this.isSkipbattle) yield break;
			
			// A strict comparison: with totalDamage 1000 and exactly 1000 dealt, another round
			// runs.
			if (this.dealDamage > rbs.raidDirection.totalDamage) {
				isBattleEnd = true;
			}
			
			yield return new WaitForSeconds(0.1f);
			if (!isBattleEnd) {
				if (rbs.raidBoss.hp > 0) {
					
					string bossAttackName = "Attack" + ((int)rbs.raidBoss.attribute).ToString();
					// The boss attack's trigger reaches OnUserTrigger with a sender that has no
					// RaidBattleCard, and that branch damages the cards.
					raidBossUnit.Play(bossAttackName, 1);
					while (raidBossUnit.IsPlaying(bossAttackName)) {
						yield return 0;
					}
					raidBossUnit.Play("Idle");
					
					if (this.isSkipbattle) yield break;
				}
				else {
					isBattleEnd = true;
					break;
				}
			}
			yield return new WaitForSeconds(0.1f);
			
			roopCnt++;
			if (roopCnt > TIMEOUTCOUNT) {
				break;
			}
		}
		
		Debug.Log("BOSS DAMAGE:" + (rbs.raidBoss.hp - rbs.raidDirection.hp));
		StartCoroutine(CoShakeCamera(cam, 0.2f));
		
		// The values shown during the rounds come from the animated damage; here they are replaced
		// by raidDirection's HP and max HP, and the bar then eases to them before the result
		// plays.
		rbs.raidBoss.hp = rbs.raidDirection.hp;
		rbs.raidBoss.maxHp = rbs.raidDirection.maxHp;
        this.isLifeComplete = false;
        while (!this.isLifeComplete)
            yield return null;

		yield return new WaitForSeconds(1f);

		// Only Break and Win have a result sequence; any other result goes straight on to the
		// final wait.
		switch (rbs.battleResult) {
		case TDRaidBattleStatus.BattleResult.Break:
            // Game Over 処理
			TDSoundManager.Instance.StopBGM(true, 2.0f);
			yield return new WaitForSeconds(0.5f);
			TDSoundManager.Instance.PlaySE(_ac_gameOver);
			raidResultBGM = true;
			
			yield return _battleEffect.EffectBreak();
			
			break;
		case TDRaidBattleStatus.BattleResult.Win:
			raidBossUnit.Play("Down", 1);
			while (raidBossUnit.IsPlaying("Down")) {
				yield return 0;
			}
		
			isShakeCamera = true;
			StartCoroutine(CoShakeCamera(cam));
			// Three white flashes of 0.2 s each, then a 1 s pause, done twice: 3.2 s in all.
			StartCoroutine(CoFlashCamera(3, 1f, 2));
			
			Color color = new Color(1, 1, 1, 1);
			float time = Time.time;
			float diff = 0;
			bool isDropedItem = false;
			// Fades the boss over 4 s in 0.1 s steps, with alpha = 1 - diff/4, so 3 s in gives
			// 0.25. Drop items start once 2 s have passed.
			while (diff < 4) {
				diff = Time.time - time;
				if (!isDropedItem && diff > 2f) {
					isDropedItem = true;
					isDroppingItem = true;
					StartCoroutine(CoDropItem());
				}
				if (diff > 4f) {
					diff = 4f;
				}
				float alpha = 1 - (diff / 4f);
				if (alpha < 0) {
					alpha = 0;
				}
				color.a = alpha;
				raidBossUnit.meshColor = color;
				yield return new WaitForSeconds(0.1f);
				
				if (this.isSkipbattle) yield break;
			}
			
			// ドロップアイテムの表示が完全に終わるまで待ってから進める
			while (isDroppingItem) {
				if (this.isSkipbattle) yield break;
				yield return 0;
			}
			
			isShakeCamera = false;
			TDSoundManager.Instance.StopBGM(true, 2.0f);
			yield return new WaitForSeconds(0.5f);
			//BGM変更
			TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_WinAndResult, true, 3f);
			raidResultBGM = true;
			
			yield return _battleEffect.EffectWin();
			
			break;
		}
		if (this.isSkipbattle) yield break;
		
		yield return new WaitForSeconds(1f);		
	}
	
	/// <summary>
	/// The flag is set even for a null asset so the wait in CoPlayBattle can end. The clip is
	/// registered under the name passed as data, which is the BGM file name given to LoadAsset.
	/// </summary>
	private void OnLoadedBGM(Object asset, object data = null) {
		_bgmLoadFinished = true;
		if (asset != null) {
			var sound= TDSoundManager.Instance;
			
			var clip = asset as AudioClip;
			string filename	= data as string;
			if (clip != null)
				sound.SetBGM(filename, clip);
		}
	}

	/// <summary>
	/// Restores the boss's mesh color, which the Win fade lowered, before returning it to the
	/// manager. The cards dictionary keeps its entries, so a later LoadCard with the same seqId
	/// returns null.
	/// </summary>
	public void Unload() {
		// キャラクターを削除
		var manager	= TDUnitManager.instance;
		
		if (raidBossUnit != null) {
            raidBossUnit.meshColor = Color.white;
			manager.unsetUnit(raidBossUnit.gameObject);
		}
		
		foreach (RaidBattleCard unit in cards.Values) {
			if (unit.unit != null) {
				manager.unsetUnit(unit.unit.gameObject);
			}
			
			if (unit.lifebar != null) {
				Destroy(unit.lifebar.gameObject);
			}
		}
	}
	
    /// <summary>
    /// Boss HP is clamped at 0, but dealDamage adds the full amount: with 300 HP left, 500 damage
    /// leaves 0 HP and adds 500.
    /// </summary>
    public void DealDamage(long damage)
    {
        var d = TDDataManager.instance;
        var rd = d.raidData;
        var rbs = rd.battleStatus;

        rbs.raidBoss.hp -= damage;

        if (rbs.raidBoss.hp < 0)
            rbs.raidBoss.hp = 0;

        this.dealDamage += damage;
        this.ShowDamageNumber(damage, true, 0.1f, true);
    }

    /// <summary>
    /// With the default root at (260, 0), x is picked between 210 and 260 and y between -50 and 0,
    /// so successive numbers scatter a little.
    /// </summary>
    public void ShowDamageNumber(long value, bool isPlayAnimation, float time, bool isDisapper)
    {
        numbersRoot.localPosition = defaultNumberPositon;
        float minX = numbersRoot.localPosition.x - 50;
        float minY = numbersRoot.localPosition.y - 50;
        float maxX = minX + 50;
        float maxY = minY + 50;
        float x = Random.Range(minX, maxX);
        float y = Random.Range(minY, maxY);
        Vector3 localPos = new Vector3(x, y, 0);
        numbersRoot.localPosition = localPos;
        DamageNumbers number = TDGameObjectUtility.CreateObjectFromPrefab<DamageNumbers>(numbersPrefab, numbersRoot);
        number.isDisapper = isDisapper;
        number.value = value;

        if (isPlayAnimation)
        {
            StartCoroutine(number.PlayAnimation(time, "NumberAnim"));
        }
    }
	
	/// <summary>
	/// Counts the rewards per type, turns each count into a number of displayed icons, spawns and
	/// tweens them, gathers them to the summoner and then to the reward area, and clears
	/// isDroppingItem. VM counts that hit the cap also open a dialog afterwards.
	/// </summary>
	private IEnumerator CoDropItem() {
		var sm			= TDSoundManager.Instance;
		TDRaidBattleStatus rbs	= TDDataManager.instance.raidData.battleStatus;
		Dictionary<RewardType, int> dropSummary = new Dictionary<RewardType, int>();
		foreach (RaidBattleReward rr in rbs.rewards) {
			if (!dropSummary.ContainsKey((RewardType)rr.type)) {
				dropSummary.Add((RewardType)rr.type, 0);
			}
			dropSummary[(RewardType)rr.type]++;
		}
		
		List<RewardType> checkMax = new List<RewardType>();
		
		foreach ( RewardType key in dropSummary.Keys ) {if (this.isSkipbattle) yield break;
			int count = dropSummary[key];
			int divCount = 0;
			int divNum = 0;
            switch (key)
            {
                // For VM, 60 or more shows 10/10 = 1 icon and is flagged for the dialog. 11 to 59
                // becomes the next multiple of 10 above the count, divided by 10: 25 gives 30,
                // then 3. Ten or fewer gives 1.
                case RewardType.VM:
					divCount = 10;
					divNum = count / divCount;
                    if (count >= 60)
                    {
						count = 10;
						checkMax.Add(key);
                    }
					else if (count > 10)
                    {
						divCount = divNum = 1;
						for (int i=10; i <= 60; i += 10) {
							if (count < i) {
								count = i / 10;
								break;
							}
						}
                    }
					else { divCount = divNum = 1; count = 1; }
                    break;
				case RewardType.Item:
				case RewardType.Skill:
				case RewardType.Orb:
				case RewardType.Card:
				default:
					// The other types are clamped to 0 to 8 and reach the check below with
					// divCount 0, which logs and sets it to 1, so their clamped count passes
					// through unchanged.
					count = Mathf.Clamp(count, 0, 8);
					break;
            }
			int total = count;
			if (divCount <= 0) {
				Debug.LogError("アイテムドロップ計算ミス");
				divCount = 1;
			}
			int temp = count / divCount;
			// No type shows more than 8 icons.
			dropSummary[key] = temp < 8 ? temp : 8;
		}
		
		int dropCount = 0;
		foreach ( int value in dropSummary.Values ) {if (this.isSkipbattle) yield break;
            if (value > 0)
            {
                dropCount += value;
            }
        }
		List<RaidBattleDropItem> itemList = new List<RaidBattleDropItem>();
		foreach ( RewardType key in dropSummary.Keys ) {if (this.isSkipbattle) yield break;
			var count = dropSummary[key];
            string belong = _dropItemPrefab.GetBelongByItemId(key);

            // belong depends only on the reward type, so this ends with a single entry holding
            // count, and one icon is made showing that number.
            var subSummary = new Dictionary<string, int>();

            for (int i = 0; i < count; i++)
            {
                if (!subSummary.ContainsKey(belong))
                {
                    subSummary.Add(belong, 1);
                }
                else 
                {
                    subSummary[belong]++;
                }
            }

            foreach (KeyValuePair<string, int> item in subSummary)
            {
                // ドロップアイテム表示
                Vector3 position = _dropItemPrefab.getPosition(item.Key);
                RaidBattleDropItem droebj = null;

                switch (key)
                {
				case RewardType.Skill:
                        droebj = TDGameObjectUtility.CreateObjectFromPrefab<RaidBattleDropItem>(_dropItemPrefab, _dropItemPrefab.transform.parent);
                        break;
				case RewardType.VM:
                        droebj = TDGameObjectUtility.CreateObjectFromPrefab<RaidBattleDropItem>(_dropSolPrefab, _dropItemPrefab.transform.parent);
                        break;
				case RewardType.Orb:
					position = _dropItemPrefab.GetPositionByItemId(key);
                        droebj = TDGameObjectUtility.CreateObjectFromPrefab<RaidBattleDropItem>(_dropItemPrefab, _dropItemPrefab.transform.parent);
                        break;
				case RewardType.Card:
					position = _dropItemPrefab.GetPositionByItemId(key);
					droebj = TDGameObjectUtility.CreateObjectFromPrefab<RaidBattleDropItem>(_dropItemPrefab, _dropItemPrefab.transform.parent);
					break;
				case RewardType.Item:
					position = _dropItemPrefab.GetPositionByItemId(key);
					droebj = TDGameObjectUtility.CreateObjectFromPrefab<RaidBattleDropItem>(_dropItemPrefab, _dropItemPrefab.transform.parent);
					break;
				}

                droebj.itemId = key;
                droebj.text.text = item.Value.ToString();

                droebj.gameObject.transform.localPosition = position;
                droebj.gameObject.transform.localScale = new Vector3(1, 1, 1);

                var model = TDRaidSceneModel.instance;
                try{
                    // The shown number is parsed back to record the drop in the scene model; a
                    // failure is only logged.
                    model.SetLastDropItems(droebj.itemId.ToString(), int.Parse(droebj.text.text));
                }catch(System.Exception e){
                    Debug.LogWarning(e.ToString());
                }
				
                itemList.Add(droebj);
            }
		}

		int itemIndex = 0;
		// Items are tweened into place 0.1 s apart with a sound for each, and every item also runs
		// a 2 s color tween from white to black.
		foreach (RaidBattleDropItem item in itemList) {if (this.isSkipbattle) yield break;
			Vector3 position = item.gameObject.transform.localPosition;
			switch(item.itemId) {
			case RewardType.Skill:
				position.y = _dropItemPrefab.gameObject.transform.localPosition.y;
				break;
			case RewardType.VM:
				position.y = _dropSolPrefab.gameObject.transform.localPosition.y;
				break;
			case RewardType.Orb:
				position.y = _dropItemPrefab.gameObject.transform.localPosition.y;
				// Orb items with a positive x are pinned to x 135.
				if (position.x > 0) {
					position.x = 135;
				}
				break;
			case RewardType.Card:
			case RewardType.Item:
				position.y = _dropItemPrefab.gameObject.transform.localPosition.y;
				break;
			}
			item.TweenPositionX(itemIndex++, position);
			item.TweenPositionY(0, position);
			item.TweenColor(2f, Color.white, Color.black);
			sm.PlaySE(_ac_win);
		
			yield return new WaitForSeconds(0.1f);
		}

        // The items stay shown for 2.9 s before they are gathered.
        yield return new WaitForSeconds(2.9f);

		// ドロップアイテムを集める
		Vector3 home = summoner.transform.position;
		for (int index=0; index < itemList.Count; index++) {
			RaidBattleDropItem item = itemList[index];
			iTween.MoveTo(item.gameObject, home, 0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		Vector3 vo = TDQuestManager.instance.rewardArea.transform.position;
		for (int index=0; index < itemList.Count; index++) {
			RaidBattleDropItem item = itemList[index];
			iTween.MoveTo(item.gameObject, vo, 0.5f);
		}
		isDroppingItem = false;
        // One OK dialog is shown per capped reward type; each must close before the next, and the
        // dialog object is destroyed after the last.
        if (checkMax.Count > 0)
        {
			var openedDialog	= TDSceneManager.instance.OpenScene(TDSceneType.SECOND_WINDOW) as DialogController;
			foreach ( RewardType key in checkMax ) {if (this.isSkipbattle) yield break;
				var count = dropSummary[key];
				openedDialog.ShowOKDialog("通信中..", "", DialogController.c_DIALOG_SYS + "ゴールド", "ドロップしたゴールドが多いです。");
				while (openedDialog.isPlaying) { 
					yield return 0;
				}
				yield return 0;
			}
			Destroy(openedDialog.gameObject);
        }
	}
	
	/// <summary>
	/// The projectile starts at the owner, takes 0.75 s to reach the target, and calls OnHitArrow
	/// when it hits.
	/// </summary>
	public GameObject CreateArrow(GameObject owner, GameObject target, int throwItemType, float rate = 1, S201_SkillData skill = null) {
		Debug.Log("CreateArrow");
		var arrow = TDGameObjectUtility.CreateObjectFromPrefab<RaidBattleRangedAttack>(_rangeAttackPrefab, unitRoot);
		if (arrow != null) {
			arrow.owner = owner;
			arrow.target = target;
			arrow.transform.position = owner.transform.position;
			arrow.duration = 0.75f;
			arrow.skill = skill;
			arrow.throwItemType = throwItemType;
			arrow.rate = rate;
			arrow.onHitArrow = OnHitArrow;
		}
		return arrow.gameObject;
	}

	/// <summary>
	/// The hit effect and Damage motion always play, but damage is dealt only when a RaidBattleCard
	/// is found on obj or its parents, using that card's raid unit atk.
	/// </summary>
	public void OnHitArrow(GameObject obj) {
		SetAndPlayEffect(EffectId.E00012Damage, this.raidBossUnit.gameObject.transform.position);
		raidBossUnit.Play("Damage", 1);
		
		var rbc	= NGUITools.FindInParents<RaidBattleCard>(obj);
		if (rbc != null) {
			this.DealDamage(rbc.raidUnit.atk);
		}
	}
	/// <summary>
	/// A sender under a card is a unit's trigger: for melee units only, a matching attack trigger
	/// damages the boss. Any other sender is treated as the boss, and its attack trigger hits every
	/// living card.
	/// </summary>
	private void OnUserTrigger(GameObject sender, string animationName) {
		var rbc	= NGUITools.FindInParents<RaidBattleCard>(sender);
		if (rbc != null) {
			if (rbc.atkDetail.isHeal == false && rbc.atkDetail.isRanged == false) {
				string atkName = "Attack" + ((int)rbc.attribute).ToString();
				if (animationName.CompareTo(atkName) == 0) {
					SetAndPlayEffect(rbc.attackEffect, this.raidBossUnit.gameObject.transform.position);
					raidBossUnit.Play("Damage", 1);
					raidBossUnit.PlayQueued("Idle");
					
					DealDamage(rbc.raidUnit.atk);
					SetAndPlayEffect(rbc.damageEffect, this.raidBossUnit.gameObject.transform.position);
					
					rbc.unit.PlayQueued("Idle", 0);
				}
			}
		}
		else {
            var rd = TDDataManager.instance.raidData;
            var rbs = rd.battleStatus;
			var boss = rbs.raidBoss;
			string atkName = "Attack" + ((int)boss.attribute).ToString();
			
			if (animationName.CompareTo(atkName) == 0) {
				
				healTarget.Clear();
                foreach (RaidBattleCard rb in cards.Values)
                {
                    if (rb.raidUnit.hp > 0)
                    {
                        if (rb.raidUnit.reserveHp > 0)
                        {
                            healTarget.Add(rb);
                            // Reserve HP first refills up to boss.attack before the hit: reserve
                            // 50 against attack 80 moves 50 into HP, then 80 is subtracted, a net
                            // loss of 30.
                            int repair = rb.raidUnit.reserveHp;
                            if (repair > boss.attack)
                            {
                                repair = boss.attack;
                            }
                            rb.raidUnit.reserveHp -= repair;
                            rb.raidUnit.hp += repair;
                        }
                        rb.raidUnit.hp -= boss.attack;
                        SetAndPlayEffect(rb.damageEffect, rb.gameObject.transform.position);
                        if (rb.raidUnit.hp <= 0)
                        {
                            rb.unit.Play("Down", 1);
                        }
                        else
                        {
                            rb.unit.Play("Damage", 1);
                            rb.unit.PlayQueued("Idle");
                        }
                    }
                }

                // Heal effects show on the cards that drew on reserve HP, and only when at least
                // one living healer played its Skill motion.
                if (healTarget.Count > 0)
                {
                    bool isHealed = false;
                    foreach (RaidBattleCard rb in cards.Values)
                    {
                        if (rb.raidUnit.hp > 0 && rb.atkDetail.isHeal)
                        {
                            rb.unit.Play("Skill", 1);
                            rb.unit.PlayQueued("Idle");
                            isHealed = true;
                        }
                    }
                    if (isHealed)
                    {
                        foreach (RaidBattleCard rb in healTarget)
                        {
                            SetAndPlayEffect(EffectId.E00013Heal, rb.gameObject.transform.position);
						}
                    }
				}
			}
		}
        
	}
	
	public void PlayBossCry() {
		var cam	= TDQuestManager.instance.QuestCamera;
		// サウンド：ボス：登場1
		TDSoundManager.Instance.PlaySE(_ac_bossCry);
		StartCoroutine(CoShakeCamera(cam, 0.2f));
	}
	
	/// <summary>
	/// Jitters yaw and roll within half a degree every 0.01 s while the flag is set, then puts the
	/// camera back at a pitch of 70 with no yaw or roll.
	/// </summary>
	private IEnumerator CoShakeCamera(Camera camera) {
		while (isShakeCamera) {
			Vector3 eulerAngles = new Vector3(70f, Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));
			camera.transform.localEulerAngles = eulerAngles;
			yield return new WaitForSeconds(0.01f);
		}
		Vector3 eulerAngles2 = new Vector3(70f, 0f, 0f);
		camera.transform.localEulerAngles = eulerAngles2;
	}
			
	/// <summary>
	/// Each of the times groups flashes white flash times, 0.1 s on and 0.1 s off, then pauses for
	/// wait seconds.
	/// </summary>
	private IEnumerator CoFlashCamera(int flash, float wait, int times) {
		for (int i = 0; i < times; i++) {
			for (int j = 0; j < flash; j++) {
				_battleEffect.ShowWhite();
				yield return new WaitForSeconds(0.1f);
				_battleEffect.HideWhite();
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(wait);
		}
	}
	
	/// <summary>
	/// Same jitter as the looping version, but stops once the summed frame time reaches duration.
	/// </summary>
	private IEnumerator CoShakeCamera(Camera camera, float duration) {
		float currentTime = 0;
		while ( currentTime < duration) {
			currentTime += Time.deltaTime;
			Vector3 eulerAngles = new Vector3(70f, Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));
			camera.transform.localEulerAngles = eulerAngles;
			yield return new WaitForSeconds(0.01f);
		}
		Vector3 eulerAngles2 = new Vector3(70f, 0f, 0f);
		camera.transform.localEulerAngles = eulerAngles2;
	}
    private Coroutine RotateObject(GameObject obj, Vector3 to, float duration)
    {
        return StartCoroutine(CoRotateObject(obj, to, duration));
    }

    /// <summary>
    /// Adds a new TweenRotation each call and waits until the tween disables itself at the end.
    /// </summary>
    private IEnumerator CoRotateObject(GameObject obj, Vector3 to, float duration)
    {
        Vector3 from = obj.transform.localEulerAngles;
        TweenRotation tween = obj.AddComponent<TweenRotation>();
        TDGameObjectUtility.SetAndPlayTween(tween, from, to, duration, UITweener.Method.EaseIn);

        while (tween.enabled)
            yield return 0;
    }

	private Coroutine MoveObject(GameObject obj, Vector3 to, float duration) {
		return StartCoroutine(CoMoveObject(obj, to, duration));
	}
	
	/// <summary>
	/// Adds a new TweenPosition each call and waits until the tween disables itself; callers that
	/// do not yield let several moves run at once.
	/// </summary>
	private IEnumerator CoMoveObject(GameObject obj, Vector3 to, float duration) {
		Vector3 from = obj.transform.localPosition;
		TweenPosition tween = obj.AddComponent<TweenPosition>();
		TDGameObjectUtility.SetAndPlayTween(tween, from, to, duration, UITweener.Method.EaseIn);
		
		while (tween.enabled)
			yield return 0;
	}
	
	/// <summary>
	/// Moves the quest camera along x by move, linearly over duration, then snaps it to the end
	/// position in case the last frame fell short.
	/// </summary>
	private IEnumerator CoMoveCamera(float move, float duration) {
		Camera camera = TDQuestManager.instance.QuestCamera;
		Vector3 startPosition = camera.transform.position;
		Vector3 endPosition = camera.transform.position;
		endPosition.x += move;
		
		float currentTime = 0f;
		while (currentTime < duration) {
			currentTime += Time.deltaTime;
			float v = Mathf.Clamp01(currentTime / duration);
			camera.transform.position = startPosition + new Vector3((endPosition.x - startPosition.x) * v, 0, 0);
			yield return 0;
		}
		
		camera.transform.position = endPosition;
	}
    /// <summary>
    /// Projects the world position into UI space as SetUnit does for lifebars, then raises the icon
    /// 70 units.
    /// </summary>
    private void CreateBonus(Vector3 position, string spriteName)
    {
        DisappearIcon icon = TDGameObjectUtility.CreateObjectFromPrefab<DisappearIcon>(_bonusPrefab, uiRoot);
        Vector3 sp = TDQuestManager.instance.QuestCamera.WorldToScreenPoint(position);
        icon.gameObject.transform.position = TDApplication.instance.uiCamera.ScreenToWorldPoint(sp);
        icon.gameObject.transform.localPosition += new Vector3(0, 70, 0);
        TDGameObjectUtility.ChangeSpriteName(icon.sprite, spriteName);
        icon.isCount = true;
    }

    public void StartLifeMonitoring()
    {
        this.isLifeMonitoring = true;
    }

    void Start()
    {
        _bossLifeSlider.sliderValue = 0;
    }

    /// <summary>
    /// The HP step is the full gap when the gap is 200 or less; above that it is a hundredth of the
    /// gap but no less than 200, so it never overshoots. A gap of 100000 moves 1000 a frame, a gap
    /// of 250 moves 200. The slider follows at half a bar per second.
    /// </summary>
    void Update()
    {
		if (this.isLifeMonitoring) {
			var d	   	= TDDataManager.instance;
			var rd		= d.raidData;
			var rbs		= rd.battleStatus;
			
			long variation = rbs.raidBoss.hp - currentHp;
			if ( variation != 0 ) {
                if (variation < 0) variation *= -1;
                if (variation > this.minChangeValue) {
                    variation /= 100;
                    if (variation < this.minChangeValue) variation = this.minChangeValue;
                }

				if (currentHp < rbs.raidBoss.hp) {
                    currentHp += variation;
				}
				else if (currentHp > rbs.raidBoss.hp) {
                    currentHp -= variation;
				}
			}
			long hp			= currentHp;
			long maxhp		= rbs.raidBoss.maxHp;
			// The slider chases the ratio of the animated HP, so it only settles, and raises
			// isLifeComplete, once it meets that moving target.
			float lifePerc	= (float)hp / (float)maxhp;
			_bossLifeLabel.text = hp.ToString() + "/" + maxhp.ToString();
			if (_bossLifeSlider.sliderValue < lifePerc) {
				_bossLifeSlider.sliderValue += Time.deltaTime / 2;
				if (_bossLifeSlider.sliderValue > lifePerc) {
					_bossLifeSlider.sliderValue = lifePerc;
					this.isLifeComplete = true;
				}
			}
			else if (_bossLifeSlider.sliderValue > lifePerc) {
				_bossLifeSlider.sliderValue -= Time.deltaTime / 2;
				if (_bossLifeSlider.sliderValue < lifePerc) {
					_bossLifeSlider.sliderValue = lifePerc;
					this.isLifeComplete = true;
				}
			}
			else {
				_bossLifeSlider.sliderValue = lifePerc;
				this.isLifeComplete = true;
			}
		}
    }
}
