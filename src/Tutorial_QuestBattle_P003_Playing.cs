/*
 * Runs the main battle phase of a tutorial quest. It waits for the first summoned unit, then each
 * frame regenerates mana, advances the quest clock, steps each unit's scripted AI, movement and
 * attacks, pulls timed area events and checks the tutorial step's end conditions. Card and unit
 * drags summon or reposition player units, knock back enemies on the target cell and rebuild the
 * zone-of-control grid that stops enemy walking. Defeated enemies add drops to a list that feeds
 * the finish request. On a win the reward response is built locally per tutorial step and chained
 * through the result, level-up and friend windows, while playingLocker lets tutorial steps hold
 * individual commands.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ProtocolService;
using ProtocolStruct;
using GameProtocolStruct;

/// <summary>
/// Expects a UIRoot_S4030_Tutorial_QuestBattle on the same GameObject (fetched in Awake), and needs
/// the Tutorial_QuestBattle_Area, Tutorial_QuestBattle_UIRoot_Quest and TDQuestManager singletons
/// to exist while the phase runs.
/// </summary>
public class Tutorial_QuestBattle_P003_Playing : Tutorial_QuestBattle_P000_Base {

	private bool 					_playing;
	/// <summary>
	/// Sub-phase inside the main phase. OnStartMainPhase sets WaitFirstSummon,
	/// InitializeSummonButtle sets Playing and ShowWin sets Result. OnUpdateMainPhase runs
	/// PlayingUpdate only while this is Playing, so a win stops the per-frame battle loop.
	/// </summary>
	private PlayingPhase 			_ppPhase = PlayingPhase.None;

	[SerializeField] private S201_ContinueWindow					_continueWindow;
	[SerializeField] private Tutorial_QuestBattle_FriendWindow				_friendWindow;
	[SerializeField] private S201_ResultWindow						_resultWindow;
	[SerializeField] private TutorialLevelupWindow						_levelupWindow;
	[SerializeField] private Tutorial_QuestBattle_FirstSummonArrow		_firstSummonArrow;
	/// <summary>
	/// Prefab cloned by CreateArrow for every ranged hit or ranged skill. Its owner, target and
	/// rate are only filled in when the clone carries an S201_ArrowBehaviour.
	/// </summary>
	[SerializeField] public GameObject								_rangeAttack; 

	[SerializeField] private S201_LeaderSkillEffect leaderEffect;

	[SerializeField] public Animation									_skillName;
	public UILabel														_skillNameLabel;
	[SerializeField] private EffectController							effectController;
	[SerializeField] private S201_Option								_option;

	[SerializeField] private AudioClip									_ac_bossLanding;
	[SerializeField] private AudioClip									_ac_bossCry;
	[SerializeField] private AudioClip									_ac_playerDamage;
	[SerializeField] private AudioClip									_ac_gameOver;
	[SerializeField] private AudioClip									_ac_gameStart;

	/// <summary>
	/// Every summoned unit of both sides, in summon order. _unitPlayerList holds the player-side
	/// subset, so the number of enemies on the field is the difference of the two counts (used for
	/// the enemy cap in PlayingUpdate).
	/// </summary>
	private List<BaseUnitBehaviour> 				_unitAllList;
	private List<BaseUnitBehaviour> 				_unitPlayerList;

	/// <summary>
	/// Drops of defeated enemies, gathered by UnsummonUnit and CoPlayerAttack. The finish request
	/// totals this list, and CoGameOver clears it.
	/// </summary>
	private List<S201_DropItemData>					_dropItemList;

	/// <summary>
	/// One hit candidate produced by IsInRange: the unit found, the flags of the attack-area cell
	/// that found it, and that cell's damage or heal multiplier. It is handed to animation triggers
	/// as the payload that OnUnitAttack and OnUnitSkill read back.
	/// </summary>
	public class TargetObject {
		public BaseUnitBehaviour		target;
		public AtkAreaFlags				flag;
		public float					rate;

		public TargetObject(BaseUnitBehaviour target, AtkAreaFlags flag, float rate) {
			this.target = target;
			this.flag = flag;
			this.rate = rate;
		}

		public override string ToString ()
		{
			return target.index.ToString() + "," + flag.ToString() + "," + rate.ToString() + string.Empty;
		}
	}

	/// <summary>
	/// Cast to int for the finish request's clearCode, which gives Clear 1, Retire 2 and GameOver
	/// 3.
	/// </summary>
	public enum ClearCode {
		None = 0,
		Clear,
		Retire,
		GameOver,
	}

	/// <summary>
	/// A PopBoss event's effectId is cast to this. Landing (1) drops the boss in with CoDropBoss,
	/// and any other value summons it on the spot.
	/// </summary>
	public enum BossPopEffect {
		None = 0,
		Landing = 1,
	}

	/// <summary>
	/// True while a card or a placed unit is being dragged. Once _energyFluxTimer passes one
	/// second, PlayingUpdate drains mana every frame until the drag ends.
	/// </summary>
	private bool							_isEnergyFlux = false;
	private float							_energyFluxTimer = 0f;
	/// <summary>
	/// Battle clock in seconds. It is passed to GenerateEvent and to the win-condition display, and
	/// it is zeroed when the battle starts.
	/// </summary>
	private float							_time;
	/// <summary>
	/// Counts up only while the enemy count is under the manager's simultaneous-enemy cap. It is
	/// zeroed at battle start.
	/// </summary>
	private float							_eventTimer;

	/// <summary>
	/// Cells (x, y) that a card or unit may not be dropped onto. noticeGrids holds the cells
	/// highlighted for the player, and isSummonedGuest allows only one guest card per battle.
	/// </summary>
	public List<Vector2> blockGrids;
	public List<Vector2> noticeGrids;
	private bool							isSummonedGuest;

	/// <summary>
	/// One flag set per grid cell, rebuilt by UpdateZoC by OR-ing the attack-area flags of every
	/// player unit. MoveLimit and CheckZoC read it to stop walking enemies.
	/// </summary>
	private AtkAreaFlags[,]					_zocList = new AtkAreaFlags[Grid.GridWidth, Grid.GridDepth];

	/// <summary>
	/// Knockback push speed in world units per second, for example 800 × 0.02 s = 16 units in a 50
	/// fps frame. animationReverse turns enemies to face left, and speedUpSpeed is the time scale
	/// used while the speed button is held.
	/// </summary>
	static readonly float					knockbackSpeed = 800f;
	static readonly Vector3					animationReverse = new Vector3(0, 180, 0);
	static readonly float					speedUpSpeed = 3f;

	/// <summary>
	/// Clear code of the last finish request, read back when the endless-quest response arrives to
	/// choose between result and area list.
	/// </summary>
	private ClearCode						code;

	private bool							_isSpeedUp;

	/// <summary>
	/// Gate checked by OnDropCard. It is set together with card and unit touch in SetTouchEnable.
	/// </summary>
	private bool							touchEnable = true;

	/// <summary>
	/// Tutorial switch: when true, InitializeSummonButtle hides the first-summon arrow.
	/// </summary>
	public bool autoHideSummonArrow = true;

	/// <summary>
	/// Tutorial switch: when true, the first summon during WaitFirstSummon starts the battle by
	/// itself.
	/// </summary>
	public bool autoInitializeSummonBattle = true;

	/// <summary>
	/// Tutorial switch: when false, PlayingUpdate holds each unit's skCount at zero around its data
	/// update.
	/// </summary>
	public bool isEnableNormalSkill = true;

	/// <summary>
	/// Hooks for tutorial scripts. Each is raised at one point of the flow: attack hit, enemy pop,
	/// ally summon or move, card drag, result, level-up, friend window, leader skill and result
	/// window.
	/// </summary>
	public event Action<BaseUnitBehaviour, BaseUnitBehaviour> onUnitAttacked;

	public event Action<BaseUnitBehaviour> onSummonEnemy;

	public event Action<BaseUnitBehaviour> onSummonAlly;

	public event Action<Card> onDragCard;

	public event Action onShowResult;

	public event Action onShowLevelUp;

	public event Action onHideLevelUp;

	public event Action onShowFriendWindow;

	public event Action onCloseFriendWindow;

	public event Action onUseLeaderSkill;

	public event Action onShowResultWindow;

	public Tutorial_QuestBattle_FriendWindow	friendWindow {get{return _friendWindow;}}

	public Tutorial_QuestBattle_FirstSummonArrow firstSummonArrow {get { return _firstSummonArrow; }}

	public List<BaseUnitBehaviour> unitPlayerList {
		get { return _unitPlayerList; }
	}

	public bool isEnergyFlux {
		get { return _isEnergyFlux; }
		set { _isEnergyFlux = value; } 
	}

	public float time {
		get { return _time; }
		set { _time = value; }
	}

	/// <summary>
	/// Per-command locks that tutorial steps can hold. DragCard, DragUnit, AllyAttack, EnemyAttack,
	/// ExecuteAreaEvent, UpdateTime and StepTransition are each checked at one spot in this class.
	/// </summary>
	public LockCounter<PlayingCommand> playingLocker {
		get;
		private set;
	}

	public LockCounter enemyAtkLocker {
		get;
		private set;
	}

	/// <summary>
	/// grids is a flat list of x, y pairs, so it must hold an even count: {2,1,3,1} adds (2,1) and
	/// (3,1).
	/// </summary>
	public void SetBlockGrids (int[] grids) {
		for (int i = 0, m = grids.Length; i < m; i+=2) {
			blockGrids.Add(new Vector2(grids[i], grids[i + 1]));
		}
	}

	/// <summary>
	/// List.Remove drops only the first equal entry, so a cell that was added twice needs two
	/// removals.
	/// </summary>
	public void RemoveBlockGrids (int[] grids) {
		for (int i = 0, m = grids.Length; i < m; i+=2) {
			blockGrids.Remove(new Vector2(grids[i], grids[i + 1]));
		}
	}

	public void ClearBlockGrids () {
		blockGrids.Clear ();
	}

	/// <summary>
	/// After adding, the area hides its notice highlight and redraws the whole list, so earlier
	/// cells stay shown.
	/// </summary>
	public void SetNoticeGrids (int[] grids) {
		for (int i = 0, m = grids.Length; i < m; i+=2) {
			noticeGrids.Add(new Vector2(grids[i], grids[i + 1]));
		}
		// The area singleton may be absent, in which case only the list changes.
		if (Tutorial_QuestBattle_Area.instance != null) {
			Tutorial_QuestBattle_Area.instance.HideNoticeGrid();
			Tutorial_QuestBattle_Area.instance.ShowNoticeGrid(noticeGrids);
		}
	}

	public void RemoveNoticeGrids (int[] grids) {
		for (int i = 0, m = grids.Length; i < m; i+=2) {
			noticeGrids.Remove(new Vector2(grids[i], grids[i + 1]));
		}
		if (Tutorial_QuestBattle_Area.instance != null) {
			Tutorial_QuestBattle_Area.instance.HideNoticeGrid();
			Tutorial_QuestBattle_Area.instance.ShowNoticeGrid(noticeGrids);
		}
	}

	/// <summary>
	/// Empties the list and hides the highlight without redrawing anything.
	/// </summary>
	public void ClearNoticeGrids () {
		noticeGrids.Clear ();
		if (Tutorial_QuestBattle_Area.instance != null) {
			Tutorial_QuestBattle_Area.instance.HideNoticeGrid();
		}
	}


	#region MonoBehaviour methods

	/// <summary>
	/// Empties the three lists without unsetting the unit GameObjects they point to.
	/// </summary>
	public void Release() {
		this._unitAllList.Clear();
		this._unitPlayerList.Clear();
		this._dropItemList.Clear();

	}

	/// <summary>
	/// Creates the lock set and lists before any other callback can reach them. _ppPhase starts at
	/// None, so OnUpdateMainPhase does nothing until OnStartMainPhase runs.
	/// </summary>
	protected virtual void Awake () {

		base.Awake ();

		this.playingLocker = new LockCounter<PlayingCommand>();

		this._unitAllList = new List<BaseUnitBehaviour>();
		this._unitPlayerList = new List<BaseUnitBehaviour>();
		this._dropItemList = new List<S201_DropItemData>();

		_s201_Quest = gameObject.GetComponent<UIRoot_S4030_Tutorial_QuestBattle> ();

		_ppPhase = PlayingPhase.None;
	}

	/// <summary>
	/// Enters the waiting state and shows the arrow that points the player at the first summon.
	/// </summary>
	protected override void OnStartMainPhase () {

		_ppPhase = PlayingPhase.WaitFirstSummon;

		_firstSummonArrow.gameObject.SetActiveRecursively(true);
	}

	protected override void OnUpdateMainPhase () {

		// Publishes "phase:subphase" as a status string on the quest root.
		_s201_Quest.loadingStatus = _s201_Quest.phase.ToString() + ":" + _ppPhase.ToString ();

		if (_ppPhase == PlayingPhase.Playing) {
			this.PlayingUpdate();
		}
		if (_ppPhase == PlayingPhase.WaitFirstSummon) {
			// Before the battle starts, area events run with isPreStart true, so only warnings are
			// drawn and no monsters pop.
			this.CheckAndExecuteAreaEvent (true);
		}
	}

	#endregion

	/// <summary>
	/// Started by SummonUnit on the first summon. StartCoroutine runs this body up to its first
	/// yield at once, so _ppPhase is already Playing by the time SummonUnit returns.
	/// </summary>
	public IEnumerator InitializeSummonButtle() {
		this._ppPhase = PlayingPhase.Playing;

		CardContainer container = Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer;

		if (autoHideSummonArrow) {
			this._firstSummonArrow.gameObject.SetActiveRecursively(false);
		}

		// The clocks are zeroed only after the GameStart effect finishes, so the battle time
		// counts from the end of the effect.
		yield return 
			effectController.SyncPlayEffect(EffectCode.GameStart);

		TDSoundManager.Instance.PlaySE (_ac_gameStart);
		
		this.Unpause();
		this._time = 0;
		this._eventTimer = 0;
		this._isEnergyFlux = false;
	}
	
	/// <summary>
	/// One battle frame. Mana and the UI are updated even while paused, then everything else is
	/// skipped while paused.
	/// </summary>
	private void PlayingUpdate () {

		TDQuestManager qm = TDQuestManager.instance;
		Tutorial_QuestBattle_UIRoot_Quest ui = Tutorial_QuestBattle_UIRoot_Quest.instance;

		if (qm != null && ui != null) {
			if (qm.userData != null) {
				if (!S201_QuestUtil.Pause)
				{
					// Regeneration per frame is manaMax × recovery rate × deltaTime: with manaMax
					// 100, rate 0.1 and 0.02 s that is +0.2, clamped to manaMax.
					qm.userData.mana += qm.userData.manaMax * qm.manaRecovoryRate * Time.deltaTime;
					if (qm.userData.mana > qm.userData.manaMax) {
						qm.userData.mana = qm.userData.manaMax;
					}
				}
				// The drain runs even while paused, and a drag pauses the game, so after one
				// second of dragging mana falls at the same rate as it regenerates, for example
				// −0.2 per frame, down to zero.
				if (_isEnergyFlux) {
					_energyFluxTimer += Time.deltaTime;
					if (_energyFluxTimer > 1f) {
						qm.userData.mana -= qm.userData.manaMax * qm.manaRecovoryRate * Time.deltaTime;
						if (qm.userData.mana < 0) {
							qm.userData.mana = 0;
						}
					}
				}

				ui.UpdateSliderToSetStatus(qm.userData, false, 0.02f);

				// The win-condition display compares the battle clock with the quest's maxTime.
				ui.UpdateWinCond(_time, qm.maxTime);
			}
		}
		// Pausing freezes the end checks, both clocks, unit AI and area events below.
		if (S201_QuestUtil.Pause) {
			return;
		}
		// Both checks run every unpaused frame. ShowWin moves the phase to Result and ShowContinue
		// pauses, which stops the checks from firing again.
		if(isEnd(EndType.Clear)){
			ShowWin();
		}
		if(isEnd(EndType.Lose)){
			ShowContinue();
		}

		if (playingLocker.IsUnlocked(PlayingCommand.UpdateTime)) {
			this._time += Time.deltaTime;
		}
		if (qm != null) {
			// A cap of 0 means no cap. Otherwise the event timer stops while, for example, 3
			// enemies are up against a cap of 3.
			if (qm.enemysSameTimeCountMax == 0 || _unitAllList.Count - _unitPlayerList.Count < qm.enemysSameTimeCountMax) {
				this._eventTimer += Time.deltaTime;
			}
		}

		// Walks the list backwards because UnsummonUnit removes dead units from it during this
		// loop.
		for(int i = _unitAllList.Count - 1; i >= 0; i--){
			BaseUnitBehaviour unit = _unitAllList[i];
			if (unit == null) {
				continue;
			}
			if (unit.unitData != null) {
				// skCount is cleared both before and after Update, so a disabled normal skill
				// never accumulates a count within a frame.
				if (!isEnableNormalSkill) {
					unit.unitData.skCount = 0;
				}
				unit.unitData.Update();
				if (!isEnableNormalSkill) {
					unit.unitData.skCount = 0;
				}
			}
			if(unit.IsDead())
			{
				// Plays the death effect and starts the down sequence. UnsummonUnit takes the unit
				// out of both lists, so it is no longer targeted.
				TDEffectManager.instance.setEffect(EffectId.E00002DeadUnit, unit.gameObject.transform.position);
				
				UnsummonUnit(unit);
			}
			CheckAttackAndMove(unit);
		}

		// Once the battle runs, area events for the current clock are executed in full, including
		// monster pops.
		CheckAndExecuteAreaEvent ();
	}

	/// <summary>
	/// Summons an enemy with the "DefaultAI" script at (x, y) through the same data path an area
	/// event uses, with the summon effect shown.
	/// </summary>
	public BaseUnitBehaviour SummonEnemy(int enemyId, int x, int y) {
		S201_AreaEvenDetail_PopMonster ed = new S201_AreaEvenDetail_PopMonster(enemyId, x, y, 0, 0, "DefaultAI");

		EnemyMap enemy = EnemyMap.GetEnemy(ed.id);
		
		S201_UnitData unitData = new S201_UnitData(enemy, Side.Enemy, ed.ai, ed.dropItem, 1);
		
		return SummonUnit(unitData, ed.gridPosition, true);
	}

	/// <summary>
	/// Drains every event the quest manager yields for the current time. GenerateEvent is called
	/// again after each one until it returns null, so several events due in the same frame all run.
	/// </summary>
	public void CheckAndExecuteAreaEvent (bool isPreStart = false) {
		if (playingLocker.IsLocked(PlayingCommand.ExecuteAreaEvent)) {
			return;
		}

		TDQuestManager qm = TDQuestManager.instance;
		if (qm == null) {
			return;
		}

		S201_AreaEventData data = qm.GenerateEvent(_time);

		if(data != null){
			while(data != null){
				if(data != null){
					switch(data.type){
					case AreaEventType.Warning:
						// Warnings are drawn even before the first summon. The object DrawWarning
						// returns is not kept.
						S201_AreaEvenDetail_Warning warningDetail = (S201_AreaEvenDetail_Warning) data.detail;
						object warning = Tutorial_QuestBattle_Area.instance.DrawWarning(warningDetail);
						break;
					case AreaEventType.PopMonster:
						// Pops a regular enemy with the summon effect and raises onSummonEnemy
						// with the result, which may be null if the unit could not be set.
						if (!isPreStart) {
							S201_AreaEvenDetail_PopMonster summonDetail = (S201_AreaEvenDetail_PopMonster) data.detail;
							
							EnemyMap enemy = EnemyMap.GetEnemy(summonDetail.id);
							
							S201_UnitData unitData = new S201_UnitData(enemy, Side.Enemy, summonDetail.ai, summonDetail.dropItem, 1);
							
							BaseUnitBehaviour unitBehaviour = SummonUnit(unitData, summonDetail.gridPosition, true);
							
							if (onSummonEnemy != null) {
								onSummonEnemy(unitBehaviour);
							}
						}
						break;
					case AreaEventType.MonsterRush:
						if (!isPreStart) {
							// Runs the monster-rush banner, which pauses and disables touch for
							// its duration.
							StartCoroutine(CoMonsterRush());
						}
						break;
					case AreaEventType.PopBoss:
						if (!isPreStart) {
							S201_AreaEvenDetail_PopMonster summonDetail = (S201_AreaEvenDetail_PopMonster) data.detail;

							EnemyMap enemy = EnemyMap.GetEnemy(summonDetail.id);
							
							S201_UnitData unitData = new S201_UnitData(enemy, Side.Enemy, summonDetail.ai, summonDetail.dropItem, 1);
							// The event's effectId chooses between the landing animation and an
							// instant boss summon.
							BossPopEffect effectId = (BossPopEffect) summonDetail.effectId;

							switch (effectId) {
							case BossPopEffect.Landing:
								StartCoroutine(CoDropBoss(summonDetail));
								break;
							default:
								unitData.isBoss = true;
								SummonUnit(unitData, summonDetail.gridPosition, true);
								break;
							}
							
						}
						break;
					// Minion events are taken from the queue and ignored here; minions come from
					// the -SummonMinion AI command instead.
					case AreaEventType.Minion:
						break;
					default:
						break;
					}
				}
				data = TDQuestManager.instance.GenerateEvent (_time);
			}
		}
	}

	/// <summary>
	/// Summons an enemy without the summon effect, drops it from above, bounces it, then puts it
	/// into its "Summoned" AI block.
	/// </summary>
	public IEnumerator CoDropEnemy(S201_AreaEvenDetail_PopMonster ed) {
		EnemyMap enemy = EnemyMap.GetEnemy(ed.id);
		
		S201_UnitData unitData = new S201_UnitData(enemy, Side.Enemy, ed.ai, ed.dropItem, 1);
		
		BaseUnitBehaviour unit = SummonUnit(unitData, ed.gridPosition, false);

		// With isPause false the landing and bounce freeze while the game is paused.
		bool isPause = false;

		if (unit != null) {

			yield return
				StartCoroutine(CoLandingEnemy(unit, isPause));

			float boundDuration = 0.6f;
			float boundHeight = 60;

			yield return
				StartCoroutine(CoBoundEnemy(unit, boundHeight, boundDuration, false, isPause));

			this.SafeChangeAIBlock(unit, "Summoned");
		}
	}

	/// <summary>
	/// Boss entrance: the game is paused and touch disabled for the whole drop. The unpause comes
	/// from CoBoundEnemy, either directly or through OnBossStart and OnBossStartComplete after the
	/// boss's Start animation.
	/// </summary>
	public IEnumerator CoDropBoss(S201_AreaEvenDetail_PopMonster ed) {

		Pause();
		SetTouchEnable(false, false);

		EnemyMap enemy = EnemyMap.GetEnemy(ed.id);
		
		S201_UnitData unitData = new S201_UnitData(enemy, Side.Enemy, ed.ai, ed.dropItem, 1);
		unitData.isBoss = true;
		
		BaseUnitBehaviour unit = SummonUnit(unitData, ed.gridPosition, false);
		// With isPause true the drop animations keep running through the game pause that this
		// coroutine set.
		bool isPause = true;

		if (unit != null) {
			this.SafeChangeAIBlock(unit, "Summoned");

			yield return
				StartCoroutine(CoLandingEnemy(unit, isPause));
			
			float boundDuration = 0.6f;
			float boundHeight = 60;

			yield return
				StartCoroutine(CoBoundEnemy(unit, boundHeight, boundDuration, true, isPause));
		}
	}

	/// <summary>
	/// Lifts the unit's visual root 300 units and lets it fall back over one second with an ease-in
	/// curve, then plays the landing sound, snaps to the exact start position and shakes the
	/// camera.
	/// </summary>
	public IEnumerator CoLandingEnemy(BaseUnitBehaviour unit, bool isPause) {

		Debug.Log ("CoLandingEnemy");

	    float duration = 1f;
		float height = 300;

		GameObject chara = unit.unit.root;

		Vector3 target = chara.transform.localPosition;
		chara.transform.Translate(Vector3.up * height);
		Vector3 pos = chara.transform.localPosition;
		float start = target.y;
		float currentTime = 0;
		
		while(currentTime < duration){

			// Only waits on the game pause when the caller is not itself holding that pause.
			if (!isPause && S201_QuestUtil.Pause) {
				yield return 0;
				continue;
			}

			currentTime += Time.deltaTime;
			float t = Mathf.Clamp01(currentTime / duration);
			float v = t * t * t;
			pos = chara.transform.localPosition;
			// y = start + 300 − 300·t³: at half time t³ is 0.125, so the root is still 262.5 units
			// up, and the fall speeds up toward the end.
			pos.y = start + height - height * v;
			chara.transform.localPosition = pos;

			yield return 0;
		}

		TDSoundManager.Instance.PlaySE (_ac_bossLanding);

		chara.transform.localPosition = target;

		effectController.UnsyncPlayEffect(EffectCode.ShakeCamera);
	}

	/// <summary>
	/// Bounces the unit up by height and back over two phases of duration each. For a boss it then
	/// starts the Start animation or lifts the pause that CoDropBoss set.
	/// </summary>
	public IEnumerator CoBoundEnemy(BaseUnitBehaviour unit, float height, float duration, bool isBoss, bool isPause) {

		GameObject chara = unit.unit.root;

		// A height of 10 or less skips the bounce, but it still restores touch and unpauses when
		// the caller owns the pause.
		if (height <= 10) {
			// 重なりを防ぐため、敵も 10px ほど浮かせてあり、そのためバウンドさせる必要がない
			if (isPause) {
				SetTouchEnable(true, false);
				Unpause();
			}
			yield break;
		}

		Vector3 pos = chara.transform.localPosition;
		Debug.Log ("【！】CoBoundEnemy: POS.y=" + pos.y);
		float defaultY = pos.y;

		float currentTime = 0;
		while (currentTime < duration) {

			if (!isPause && S201_QuestUtil.Pause) {
				yield return 0;
				continue;
			}

			currentTime += Time.deltaTime;
			// Rising phase: t runs from 1 to 0, so y = base + h − h·t³ climbs with an ease-out,
			// reaching base + 52.5 at half time for h = 60.
			float t = 1f - Mathf.Clamp01(currentTime / duration);
			float v = t * t * t;
			pos = chara.transform.localPosition;
			pos.y = defaultY + height - height * v;
			chara.transform.localPosition = pos;
			
			yield return 0;
		}

		currentTime = 0;
		while (currentTime < duration) {
			
			if (!isPause && S201_QuestUtil.Pause) {
				yield return 0;
				continue;
			}

			currentTime += Time.deltaTime;
			// Falling phase: t runs from 0 to 1 with the same formula, so the unit drops from base
			// + h back to base with an ease-in.
			float t = Mathf.Clamp01(currentTime / duration);
			float v = t * t * t;
			pos = chara.transform.localPosition;
			pos.y = defaultY + height - height * v;
			chara.transform.localPosition = pos;
			
			yield return 0;
		}

		TDSoundManager.Instance.PlaySE (_ac_bossLanding);

		pos = chara.transform.localPosition;
		pos.y = defaultY;
		chara.transform.localPosition = pos;

		Debug.Log ("【！】CoBoundEnemy2: POS.y=" + pos.y);
	
		// A boss with a Start animation lifts the pause only when that animation's trigger fires
		// (plus 0.5 s). Without one, the pause is lifted here.
		if (isBoss) {
			if (unit.hasAnimation ("Start")) {
				Debug.Log ("unit has animation start");

				unit.RegisterUserTrigger ("Start", new AnimeCallback(OnBossStart), unit);
				unit.Play ("Start", 1);
				// The roar sound is delayed 0.5 s into the Start animation.
				Invoke("PlayBossCry", 0.5f);
			} else {
				Debug.Log ("unpause");

				SetTouchEnable(true, false);
				Unpause();
			}
		}
	}

	/// <summary>
	/// Trigger callback for the boss Start animation. It waits another 0.5 s before giving control
	/// back.
	/// </summary>
	private void OnBossStart (object sender, object data) {
		Invoke ("OnBossStartComplete", 0.5f);
	}

	private void OnBossStartComplete () {
		SetTouchEnable(true, false);		
		Unpause();
	}

	public void PlayBossCry () {
		TDSoundManager.Instance.PlaySE (_ac_bossCry);
	}

	/// <summary>
	/// Blocks touch and pauses for the length of the MonsterRush effect, then restores both.
	/// </summary>
	public IEnumerator CoMonsterRush() {
		//MonsterRush

		SetTouchEnable(false, true);		
		Pause();
		yield return 
			effectController.SyncPlayEffect(EffectCode.MonsterRush);
		
		Unpause();
		SetTouchEnable(true, true);		

	}

	#region カボタンイベント処理系
	/// <summary>
	/// Drag start of a hand card. onDragCard is raised even when DragCard is locked; only the
	/// pause, the mana drain and the drop-area display are gated.
	/// </summary>
	public void OnDragCard (GameObject obj) {
		Card card = obj.GetComponent<Card>();

		if (onDragCard != null) {
			onDragCard(card);
		}

		if (playingLocker.IsUnlocked(PlayingCommand.DragCard)) {
			
			this.Pause();
			this._isEnergyFlux = true;
			this._energyFluxTimer = 0;

			// Shows the selectable and attack cells for this card, taking the blocked and noticed
			// cells into account.
			Tutorial_QuestBattle_Area.instance.CreateSelectAndAttackArea(card.lastSendEvent, card.unitData, this.blockGrids, this.noticeGrids);
		}
		
	}

	/// <summary>
	/// Drop of a hand card. A summon needs a legal free cell, room under summonMax, an unused guest
	/// slot for guest cards, and enough mana.
	/// </summary>
	public void OnDropCard (GameObject obj) {
		
		// While touch is disabled the drop is ignored completely, including the cleanup of the
		// drag grids.
		if (!touchEnable) {
			return;
		}

		// RemoveSelectAndAttackArea both clears the drag display and returns the cell under the
		// drop point.
		Card card = obj.GetComponent<Card>();
		
		// 選択・攻撃用グリッドを削除し、グリッド座標を取得
		Vector2 gridPosition = 
			Tutorial_QuestBattle_Area.instance.RemoveSelectAndAttackArea(card.lastSendEvent);
		Tutorial_QuestBattle_Area.instance.HideBlockGrid ();
		
		bool isEnabeleSummonUnit = false;

		// 置いた座標に味方ユニットがいないか、マス範囲外でないか、出現数上限を超えていないか
		isEnabeleSummonUnit = (blockGrids == null || !blockGrids.Contains(new Vector3(gridPosition.x - 1, gridPosition.y)))
			&& CheckNoUnit(gridPosition)
				&& CheckAreaLimit(gridPosition)
					&& unitPlayerList.Count < TDQuestManager.instance.summonMax;

		//ゲストキャラが出現済みではないか

		if (card.unitData.IsGuest) {
			// Only one guest card may be summoned per battle; isSummonedGuest is set once the
			// guest is on the field.
			isEnabeleSummonUnit = isEnabeleSummonUnit && !isSummonedGuest;
		}
		
		// ユニットを置く
		BaseUnitBehaviour unit = null;
		if (isEnabeleSummonUnit) {
			int summonCost = card.unitData.summonCost;
			
			// The cost is paid before summoning, and UseMana clamps the pool at zero.
			if (CheckMana(summonCost)) {
				UseMana(summonCost);

				unit = this.SummonUnit(card.unitData, gridPosition);
				if (card.unitData.IsGuest) {
					this.isSummonedGuest = true;
				}
				
				CardContainer container =
					Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer;	
				// The card leaves the hand but is kept hidden and linked both ways to its unit, so
				// the unit can be dragged again later and the card can return to the hand when the
				// unit dies.
				container.DetachCard (card);
				
				unit.card = card;
				card.unit = unit;
				card.gameObject.SetActiveRecursively(false);
				
				// Replaces the used card with a freshly drawn one after a 0.5 s slide-in.
				StartCoroutine(CoDealCard(0.5f));
			}
			else {
				effectController.ShowManaShortageIcon(card.lastSendEvent.touchPoint);
			}
		}
		
		// A first summon has already switched the phase to Playing inside SummonUnit, so the drag
		// pause is lifted here in that case too. The drain stops in any case the block runs.
		if (_ppPhase == PlayingPhase.Playing) {
			_isEnergyFlux = false;
			_energyFluxTimer = 0f;
			Unpause();
		}

		if (unit != null) {
			if (onSummonAlly != null) {
				onSummonAlly(unit);
			}
		}

	}

	/// <summary>
	/// Draws the next card from the deck into the rightmost hand slot and slides it up into view.
	/// When the deck returns null, nothing is added.
	/// </summary>
	IEnumerator CoDealCard(float duration) {
		
		CardContainer container =
			Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer;
		TDQuestManager qm =
			TDQuestManager.instance;
		S201_QuestUserData qud =
			TDQuestManager.instance.userData;

		// カードをデッキから引く
		S201_UnitData ud = qud.drawCard();
		
		if (ud != null) {
			GameObject obj = TDCardManager.instance.AddCard(ud.cardData.cardId, container.gameObject, Card.CardSize.M);
			Card card = obj.GetComponent<Card>();
			card.unitData = ud;

			// The slot x is −217.5 + (drawCardLimit − 1) × 109, so with a limit of 5 the card sits
			// at 218.5, starting 100 units below the hand.
			obj.transform.localPosition = new Vector3(-217.5f + (qm.drawCardLimit - 1) * 109, -100, 0);

			card.reciever = _s201_Quest.gameObject;
			card.viewCamera = TDApplication.instance.uiCamera;
			container.AttachCard(card);

			// Waits for the card's assets to load before animating it.
			while (!card.isLoadComplete) {
				yield return 0;
			}

			float currentTime = 0f;
			Vector3 startPosition = card.gameObject.transform.localPosition;
			startPosition.y = 0;
			while (currentTime < duration) {
				currentTime += Time.deltaTime;
				float t = Mathf.Clamp01(currentTime / duration);
				// The offset −100·(1 − t³) starts at −100 and reaches 0 at the end, easing in.
				// Only then does the card become draggable.
				float v = 1f - t * t * t;
				card.gameObject.transform.localPosition = startPosition + new Vector3(0, -100 * v, 0);
				yield return 0;
			}

			card.dragable = true;
		}
		yield return 0;
	}

	private bool CheckMana(int cost) {
		return true;
	}
	
	/// <summary>
	/// Takes cost from the quest pool and clamps at zero, so a cost larger than the pool leaves 0.
	/// </summary>
	private void UseMana(int cost) {
		S201_QuestUserData v = TDQuestManager.instance.userData;
		v.mana -= cost;
		if (v.mana < 0) {
			v.mana = 0;
		}
	}

	/// <summary>
	/// Spawns the unit's prefab at the cell's world position under the area, attaches the behaviour
	/// that matches its asset type, registers it in the lists, and sets its facing and AI. A prefab
	/// of any other asset type comes back active but unregistered, and the method returns null.
	/// </summary>
	private BaseUnitBehaviour SummonUnit(S201_UnitData data, Vector2 gridPosition, bool isShowEffect = true) {
		GameObject obj = TDUnitManager.instance.setUnit(data.unitId, Grid.GridLocaleToWorldPosition(gridPosition, 0));
		if (obj != null) {
			BaseUnit unit = obj.GetComponent<BaseUnit>();
			obj.SetActiveRecursively(true);
			obj.transform.parent = Tutorial_QuestBattle_Area.instance.gameObject.transform;
			
			BaseUnitBehaviour unitBehaviour = null;
			
			if (unit.assetType == BaseUnit.AssetType.SmoothMoves) {
				unitBehaviour = obj.AddComponent<SMUnitBehaviour>();
			} else if (unit.assetType == BaseUnit.AssetType.SpriteStudio) {
				unitBehaviour = obj.AddComponent<SSUnitBehaviour>();
			}
			if (unitBehaviour != null) {
				// Animation triggers from the unit are sent to this GameObject.
				unitBehaviour.reciever = base.gameObject;
				unitBehaviour.unitData = data;
				unitBehaviour.SetUnit(unit);
				
				unit.viewCamera = TDQuestManager.instance.QuestCamera;
				unit.touchEnabled = true;			

				if (isShowEffect)
				{
					// The effect is chosen by isFavorable, not by side.
					if(false == unitBehaviour.unitData.isFavorable)
					{
						//味方の場合は通常召喚エフェクト
						TDEffectManager.instance.setEffect(EffectId.E00001SummonUnit, Grid.GridLocaleToWorldPosition(gridPosition, 0));
					}
					else
					{
						//味方じゃない場合は敵召喚エフェクトの表示
						TDEffectManager.instance.setEffect(EffectId.E00064SummonEnemy, Grid.GridLocaleToWorldPosition(gridPosition, 0));
					}
				}
				
				// Every successful summon enters the full list, which drives the per-frame update,
				// targeting and enemy counting.
				_unitAllList.Add(unitBehaviour);
				
				// A player unit faces right, knocks back non-boss enemies standing on its cell and
				// rebuilds the zone of control. An enemy faces left and is put into its "Summoned"
				// AI block.
				if (unitBehaviour.IsPlayerSide()) {
					unitBehaviour.animationEulerAngles = Vector3.zero;
					_unitPlayerList.Add(unitBehaviour);
					SummonKnockback(unitBehaviour, gridPosition);
				}
				else {
					unitBehaviour.animationEulerAngles = animationReverse;
					SafeChangeAIBlock(unitBehaviour, "Summoned");
				}	
						
				unitBehaviour.Play("Idle", 0);
					
				// 初めてユニットが召喚されたらゲームスタートする
				if (_ppPhase == PlayingPhase.WaitFirstSummon) {
					// On the first summon, the battle starts here unless a tutorial step starts it
					// by itself.
					if (autoInitializeSummonBattle) {
						StartCoroutine(this.InitializeSummonButtle());
					}
				}
			}
			
			return unitBehaviour;
		}
		return null;
	}
	
	/// <summary>
	/// Removes the unit from targeting at once. The unit itself is only released after its Down
	/// animation (through OnUnitDown), or immediately when isPlayAnimation is false.
	/// </summary>
	public void UnsummonUnit(BaseUnitBehaviour unit, bool isPlayAnimation = true) {
		if (unit.IsPlayerSide()) {
			_unitPlayerList.Remove(unit);
			// The zone of control is rebuilt as soon as a player unit leaves, so enemies can walk
			// through cells it was guarding.
			UpdateZoC ();
		}
		_unitAllList.Remove(unit);
		
		if(!unit.IsPlayerSide())
		{
			S201_UnitData uud = unit.unitData;
			// An enemy's drop is collected here at death, before the Down animation finishes.
			if(uud.dropItem != null)
			{
				_dropItemList.Add(uud.dropItem);
			}
		}

		if (isPlayAnimation) {
			unit.RegisterUserTrigger("Down", new AnimeCallback(OnUnitDown), unit);
			unit.Play ("Down", 1);
		}
		else {
			UnsetUnit (unit);
		}
	}

	/// <summary>
	/// Returns the unit to the unit manager and updates the battle counters that the end checks
	/// read.
	/// </summary>
	private void UnsetUnit (BaseUnitBehaviour unit) {
		TDQuestManager qm = TDQuestManager.instance;

		TDUnitManager.instance.unsetUnit(unit.gameObject);

		if(!unit.IsPlayerSide())
		{
			qm.killCount++;
			if (unit.unitData.isBoss) {
				qm.killBossCount++;
			}
			// Three kill-mana sources add up: with manaMax 100, a relative rate of 0.05, a flat 3
			// and a per-level 1 on a level-2 enemy, the gain is 5 + 3 + 2 = 10. It is not clamped
			// here; PlayingUpdate clamps it on the next unpaused frame.
			if(qm.killEnemyHealManaRelative > 0)
			{
				qm.userData.mana += qm.userData.manaMax * qm.killEnemyHealManaRelative;
			}
			if(qm.killEnemyHealMana > 0)
			{
				qm.userData.mana += qm.killEnemyHealMana;
			}
			if(qm.killEnemyHealManaLevel > 0)
			{
				qm.userData.mana += qm.killEnemyHealManaLevel * unit.unitData.level;
			}
		}else{
			qm.deadCount++;
		}
		// A dead minion returns its slot to minionCount, so -SummonMinion can summon again.
		if (unit.unitData.IsMinion) {
			qm.minionCount++;
		}
	}

	/// <summary>
	/// Trigger for the end of the Down animation. Enemy deaths show their drop, and player deaths
	/// cancel an in-progress drag of that unit and send its card back to the hand, before the unit
	/// is released.
	/// </summary>
	private void OnUnitDown (object sender, object data) {
		
		BaseUnit unit = sender as BaseUnit;
		BaseUnitBehaviour unitBehaviour = unit.GetComponent<BaseUnitBehaviour>();
		S201_UnitData ud = unitBehaviour.unitData;

		if (!unitBehaviour.IsPlayerSide()) {
			if (ud.dropItem != null) {
				effectController.PlayDropItemEffect(ud.dropItem, unit.gameObject.transform.position);
			}
		}

		if (unitBehaviour.IsPlayerSide()) {
			// If the dying unit's card was being dragged, the drag display is removed, the card
			// hidden, the drain stopped and the game unpaused.
			if (_isEnergyFlux) {
				Card card = unitBehaviour.card;
				if (card != null) {
					card.isMoveToOldPosition = true;
				}
				Vector2 gridPosition = 
					Tutorial_QuestBattle_Area.instance.RemoveSelectAndAttackArea(unitBehaviour.lastSendEvent);
				card.gameObject.SetActiveRecursively(false);
				_isEnergyFlux = false;
				Unpause ();
			}

			CardContainer container =
				Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer;

			Card c = null;

			// The card only returns if the hand has a free slot. It is then placed at the last
			// slot, x = −217.5 + (maxCount − 1) × 109, and that slot is reserved; otherwise the
			// rebirth effect gets a null card.
			if (container.maxCount > container.Count) {
				c = unitBehaviour.card;
				c.gameObject.transform.localPosition = new Vector3(-217.5f + (container.maxCount - 1) * 109, 0, 0);
				container.reserveCount++;
			}

			// Resets the unit data before it goes back into the hand as a card.
			ud.Reset();
			effectController.CreateRebirthCardEffect(container, unit.transform.position, ud, c);
		}

		UnsetUnit(unitBehaviour);
	}

	/// <summary>
	/// Advances a unit's AI by taking the first command of its current block into currentCode and
	/// applying it. Commands that finish at once set isCompleteCode; walking and line changes are
	/// finished later by CheckAttackAndMove, and motions by OnExecuteAICode.
	/// </summary>
	public void ExecuteAICode (BaseUnitBehaviour unit, S201_UnitData data) {
		
		TDQuestManager qm = TDQuestManager.instance;
		
		data.isIdleFromCode = false;
		data.codeIdleTime = 0f;
		data.codeIdleTimeCurrent = 0f;
		data.currentCode = null;
		// Each call consumes one command. An empty block leaves currentCode null, and the unit
		// then has no command to run.
		if (data.currentBlock.Count > 0) {
			data.currentCode = data.currentBlock[0];
			data.currentCode.isCompleteCode = false;
			data.currentBlock.RemoveAt(0);
		}
		TDQuestAICode code = data.currentCode;
		if (code != null) {
			
			//-Walk	x
			if (code.name.CompareTo("-Walk") == 0) {
				// -Walk targets an absolute column, for example "-Walk 0" walks to the leftmost
				// column.
				data.moveToX = int.Parse(code.args[0]);
			}
			else
				//-WalkDiff	x
			if (code.name.CompareTo("-WalkDiff") == 0) {

				// -WalkDiff targets a column relative to the current one, clamped to the grid: at
				// column 7 with +5 on a 10-wide grid the target is 9.
				int curx = (int) unit.gridPosition.x;
				curx += int.Parse(code.args[0]);
				if (curx < 0) {
					curx = 0;
				}
				if (curx > Grid.GridWidth - 1) {
					curx = Grid.GridWidth - 1;
				}
				data.moveToX = curx;
			}
			else
				//-WalkPath	x
			if (code.name.CompareTo("-WalkPath") == 0) {
				// -WalkPath and -WalkEscape also take an absolute column. Their difference in
				// movement rules lives in CheckAttackAndMove.
				data.moveToX = int.Parse(code.args[0]);
			}
			else
				//-WalkEscape x
			if (code.name.CompareTo("-WalkEscape") == 0) {
				data.moveToX = int.Parse(code.args[0]);
			}
			else
				//-StopWalk	time
			if (code.name.CompareTo("-StopWalk") == 0) {
				// Sets only the idle time; isIdleFromCode is left false.
				data.codeIdleTime = int.Parse(code.args[0]);
			}
			else
				//-ChangeLine	fromY	toY	isMoveOnly
			if (code.name.CompareTo("-ChangeLine") == 0) {
				
				// -ChangeLine picks a random row offset in [fromY, toY]. Random.Range with ints
				// excludes its upper bound, hence the +1.
				int c = 0;
				
				int s = int.Parse(code.args[0]);
				int e = int.Parse(code.args[1]) + 1;
				// A positive third argument re-rolls until the offset is non-zero, so with "-1 1
				// 1" the unit always changes row by 1 in either direction.
				if (int.Parse(code.args[2]) > 0) {
					while (c == 0) {
						c = UnityEngine.Random.Range(s, e);
					}
				} else {
					c = UnityEngine.Random.Range(s, e);
				}
				
				int cury = (int) unit.gridPosition.y;
				cury += c;
				if (cury < 0) {
					cury = 0;
				}
				if (cury > Grid.GridDepth - 1) {
					cury = Grid.GridDepth - 1;
				}
				data.moveToY = cury;
			}
			else
				//-Motion	Name	isIdleToEnd
			if (code.name.CompareTo("-Motion") == 0) {
				
				// Plays the named motion once and marks the command complete only when that
				// motion's trigger fires.
				unit.Play (code.args[0], 1);
				unit.RegisterUserTrigger (code.args[0], new AnimeCallback(OnExecuteAICode), code);
				
				// A second argument of 0 or less also halts the unit (isIdleFromCode) until the
				// motion's trigger clears it.
				if (int.Parse(code.args[1]) <= 0) {
					data.isIdleFromCode = true;
				}
			}
			else
				//-ChangeBlock
			if (code.name.CompareTo("-ChangeBlock") == 0) {
				// On success the first command of the new block runs immediately in this same
				// call.
				if (ChangeAIBlock(data, code.args [0])) {
					ExecuteAICode(unit, data);
				}
				else {
					//ブロック名指定間違い、何もしません
					Debug.Log("-ChangeBlock Fail");
				}
			}
			else
				//-Stop
			if (code.name.CompareTo("-Stop") == 0) {
				
				// Halts the unit's AI with the given idle time; the timer starts from zero.
				data.isIdleFromCode = true;
				data.codeIdleTimeCurrent = 0f;
				data.codeIdleTime = int.Parse(code.args[0]);
			}
			else
				//-CheckStatus
			if (code.name.CompareTo("-CheckStatus") == 0) {
				
				// Arguments: the value type, the comparison, the threshold, and the block to jump
				// to when the comparison holds. For example "-CheckStatus HPPercent <= 50 Escape"
				// switches to Escape at half health or below.
				string checkType = code.args[0];
				string checkResult = code.args[1];
				float checkValue = float.Parse(code.args[2]);
				
				float correctParam = 0;
				float unitParam = 0;
				
				if (checkType.CompareTo("HPPercent") == 0) {
					// HPPercent compares the hp/maxhp ratio with the threshold divided by 100. The
					// other types compare grid column, grid row or the local counter set by
					// -LocalCountSet and -LocalCountInc.
					correctParam = checkValue / 100;
					unitParam = unit.unitData.hp / unit.unitData.maxhp;
				}
				else if (checkType.CompareTo("CurrentX") == 0) {
					correctParam = checkValue;
					unitParam = unit.gridPosition.x;
				}
				else if (checkType.CompareTo("CurrentY") == 0) {
					correctParam = checkValue;
					unitParam = unit.gridPosition.y;
				}
				else if (checkType.CompareTo("LocalCount") == 0) {
					correctParam = checkValue;
					unitParam = unit.unitData.aiCount;
				}
				else {
					Debug.LogError("Undefined Type");
				}
				
				bool checkOk = false;
				if (checkResult.CompareTo("<=") == 0) {
					checkOk = unitParam <= correctParam;
				}
				else if (checkResult.CompareTo("<") == 0) {
					checkOk = unitParam < correctParam;
				}
				else if (checkResult.CompareTo("==") == 0) {
					checkOk = unitParam == correctParam;
				}
				else if (checkResult.CompareTo(">") == 0) {
					checkOk = unitParam > correctParam;
				}
				else if (checkResult.CompareTo(">=") == 0) {
					checkOk = unitParam >= correctParam;
				}
				else if (checkResult.CompareTo("!=") == 0) {
					checkOk = unitParam != correctParam;
				}
				else {
					Debug.LogError("Undefined CheckResult");
				}
				
				// When the comparison fails, the unit stays in its block and moves on to the next
				// command on a later frame.
				if (checkOk) {
					if (ChangeAIBlock(data, code.args [3])) {
						ExecuteAICode(unit, data);
					}
					else {
						Debug.Log("-ChangeBlock Fail");
					}
				}
				
				code.isCompleteCode = true;
				
			}
			else
				//-SummonMinion
			if (code.name.CompareTo("-SummonMinion") == 0) {
				
				
				// The minion's position is an offset from the summoner's cell. The last argument
				// names the minion's AI script.
				int minionId = int.Parse(code.args[0]);
				int minionX = int.Parse(code.args[1]) + (int) unit.gridPosition.x;
				int minionY = int.Parse(code.args[2]) + (int) unit.gridPosition.y; 
				
				string ai = code.args[3];
				
				
				// minionCount works as the number of minions still allowed: each summon uses one
				// and each minion death in UnsetUnit gives one back.
				if (qm.minionCount > 0) {
					
					S201_AreaEvenDetail_PopMonster eventData = new S201_AreaEvenDetail_PopMonster(minionId, minionX, minionY, 0, 0, ai);
					
					EnemyMap enemy = EnemyMap.GetEnemy(eventData.id);
					
					S201_UnitData unitData = new S201_UnitData(enemy, Side.Enemy, eventData.ai, eventData.dropItem, 1);
					unitData.IsMinion = true;
					
					BaseUnitBehaviour unitBehaviour = SummonUnit(unitData, eventData.gridPosition, true);
					if (unitBehaviour != null) {
						// Raising totalEnemyCount makes the EnemyAnnihilation end check also wait
						// for the new minion to be killed.
						qm.totalEnemyCount++;
						qm.minionCount--;
					}
				}
				
				code.isCompleteCode = true;
				
			}
			else
				//-Effect
			if (code.name.CompareTo("-Effect") == 0) {
				
				// Plays an effect at a cell offset from the unit, 10 units above the ground.
				int effectID = int.Parse(code.args[0]);
				int effectX = int.Parse(code.args[1]) + (int) unit.gridPosition.x;
				int effectZ = int.Parse(code.args[2]) + (int) unit.gridPosition.y;
				
				TDEffectManager.instance.setEffect(effectID, Grid.GridLocaleToWorldPosition(new Vector2(effectX, effectZ), 10));
				
				code.isCompleteCode = true;
				
			}
			else
				//-Heal
			if (code.name.CompareTo("-Heal") == 0) {
				
				// Plays an effect on the unit and heals it by a flat amount.
				int effectID = int.Parse(code.args[0]);
				int hpConv = int.Parse(code.args[1]);
				
				TDEffectManager.instance.setEffect(effectID, unit.gameObject.transform.position);
				
				
				data.Heal(hpConv);
				
				
				code.isCompleteCode = true;
				
			}
			else
				//-LocalCountSet
			if (code.name.CompareTo("-LocalCountSet") == 0) {
				// The local counter is read by -CheckStatus LocalCount.
				int operateNum = int.Parse(code.args[0]);
				
				data.aiCount = operateNum;
				
				code.isCompleteCode = true;
				
			}
			else
				//-LocalCountInc
			if (code.name.CompareTo("-LocalCountInc") == 0) {
				int operateNum = int.Parse(code.args[0]);
				
				data.aiCount += operateNum;
				
				code.isCompleteCode = true;
				
			}
			
		}
	}

	/// <summary>
	/// Trigger for a -Motion animation. It completes the command and releases the halt it may have
	/// set, so the next frame runs the next command.
	/// </summary>
	public void OnExecuteAICode (object sender, object reciever) {
		BaseUnit unit = sender as BaseUnit;
		BaseUnitBehaviour unitBehaviour = unit.GetComponent<BaseUnitBehaviour>();
		S201_UnitData data = unitBehaviour.unitData;
		TDQuestAICode code = reciever as TDQuestAICode;

		if (code.name.CompareTo("-Motion") == 0) {
			code.isCompleteCode = true;
			data.isIdleFromCode = false;
		}
	}

	/// <summary>
	/// Switches a unit to the named block of its AI script. It returns false, changing nothing,
	/// when the unit has no script or the script has no such block.
	/// </summary>
	public bool ChangeAIBlock (S201_UnitData data, string newName) {
		if (data.enemyAI != null && data.enemyAI.codes.ContainsKey(newName)) {
			// The block is copied because ExecuteAICode removes commands from the front of
			// currentBlock, and the shared script must stay intact for other units and later
			// switches.
			data.currentBlock = new List<TDQuestAICode>(data.enemyAI.codes[newName]);
			data.currentBlockName = newName;
			// A walk in progress is marked complete so the next CheckAttackAndMove picks up the
			// new block instead of finishing the walk.
			if (data.currentCode != null && data.currentCode.name.IndexOf("-Walk") >= 0) {
				data.currentCode.isCompleteCode = true;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Switches an enemy into a reaction block ("Summoned", "Attacked", "Damaged", "FailAttack",
	/// "Stoped") and runs its first command. Player units and units already in that block are left
	/// alone.
	/// </summary>
	public void SafeChangeAIBlock(BaseUnitBehaviour unit, string blockName)
	{
		S201_UnitData data = unit.unitData;
		if (!unit.IsPlayerSide () && data.currentBlockName != blockName) {
			// 指定ブロックが設定されているか

			if (ChangeAIBlock(data, blockName)) {
				ExecuteAICode(unit, data);
			}
			else if (data.currentCode == null) 
			{
				// An enemy whose script lacks the block and which has no command at all is given a
				// walk to column 0.
				data.currentCode = new TDQuestAICode(new string[] { "-Walk", "0" });
			}
		}
	}

	/// <summary>
	/// Per-frame behaviour of one unit, in order: knockback handling, the Down guard, the next AI
	/// command, idle check, enemy movement under zone-of-control limits, then an attack when ready.
	/// Stopped units and units without data are skipped.
	/// </summary>
	public void CheckAttackAndMove(BaseUnitBehaviour unit) {


		S201_UnitData unitData = unit.unitData;

		if (unitData == null) {
			return;
		}

		// ストップ中
		if (unit.unitData.isStop) {
			return;
		}
		
		// ノックバックモーション
		if (unit.isKnockback) {

			// Knockback has two stages: while knockback is positive the unit is pushed away (left
			// for player units, right for enemies) and the value shrinks by the distance moved;
			// when it drops to zero or less the unit plays Down and recovers.
			float knockbackDistance = 0;
			if (unit.knockback > 0) {
				Vector3 direction = unit.IsPlayerSide() ? Vector3.left : Vector3.right;
				Vector3 knockbackMove = direction * Time.deltaTime * knockbackSpeed;

				// A unit pushed to the edge of the field has knockback set to 1, so the
				// subtraction below ends the push stage in this frame.
				if (unit.IsPlayerSide()) {
					if (unit.gameObject.transform.localPosition.x > Grid.GridMinX) {
						unit.gameObject.transform.Translate(knockbackMove);
					}
					else {
						unit.knockback = 1;
						knockbackDistance = 0f;
					}
				}
				else {
					if (unit.gameObject.transform.localPosition.x < Grid.GridMaxX + Grid.GridScale * Grid.GridWidth) {
						unit.gameObject.transform.Translate(knockbackMove);
					}
					else {
						unit.knockback = 1;
						knockbackDistance = 0f;

					}
				}

				knockbackDistance = knockbackMove.x;

			}
			else {
				// Recovery stage: at 100 per second from 0 to −150 the unit stays out of action
				// for 1.5 s. Trace: 150 pushed at 16 per frame ends in about 10 frames, then
				// recovery starts.
				knockbackDistance = 100f * Time.deltaTime;
			}

			if (unit.knockback > 0) {
				unit.knockback -= Mathf.Abs (knockbackDistance);
				if (unit.knockback <= 0) {
					unit.Play("Down", 1);
				}
			}
			else {
				unit.knockback -= Mathf.Abs (knockbackDistance);
			}

			if (unit.knockback <= -150) {
				unit.isKnockback = false;
			}
			return;
		}

		// No AI or movement while a unit is in its Down animation.
		if (unit.IsPlaying ("Down")) 
		{
			return;
		}
		if (unit.isKnockback) {
			return; // ノックバック後回復モーション中
		}


		// AIコード指定が完了しているか？
		// もしも AI の 待機OFF・完了状態だったら次の命令を実行する
		if (unitData.currentCode != null && unitData.currentCode.isCompleteCode) 
		{
			// A completed command is replaced by the next one here, before the idle check, so a
			// finished command never costs an extra frame.
			ExecuteAICode(unit, unitData);
		}

		// AI 待機命令を実行中か
		if (unitData.isIdleFromCode) 
		{
			return; 
		}
				
		
		// 目的座標があれば射程距離内か確認し、なければ移動、あれば攻撃を行う

		if (!unit.IsAttacking()) 
		{
			if (unit.IsPlayerSide()) {
				unit.animationEulerAngles = Vector3.zero;
			}
			else{
				unit.animationEulerAngles = animationReverse;
			}

			// 攻撃の射程距離内に対象がいるかどうか調査
			List<TargetObject> targetList = IsInRange(unit, unitData.GetAtkAreaList());
			// Only enemies move; player units stay on their cell and only attack.
			if (!unit.IsPlayerSide()) {

				// 移動する場合
				Vector3 move = Vector3.zero;
				
				Vector3 direction = Vector3.zero;

				bool isZoC = false; // ZoC移動制限が有効か

				bool isMoveMode = false;
				bool isEscape = false;

				// With no current command the enemy keeps move at zero and simply idles in place.
				TDQuestAICode code = unitData.currentCode;
				if (code != null) 
				{
					// Any command whose name contains "-Walk" moves the unit along its row toward
					// moveToX.
					if (unitData.currentCode.name.IndexOf("-Walk") >= 0) {
						
						Vector3 cuttentPosition = unit.gameObject.transform.position;
						Vector3 correctPosition = 
							Grid.GridLocaleToWorldPosition(new Vector2(unitData.moveToX, unit.gridPosition.y), cuttentPosition.y);

						// Within 10 world units of the target column centre the walk counts as
						// done and the unit stops.
						if (Mathf.Abs(cuttentPosition.x - correctPosition.x) > 10) {

							if (cuttentPosition.x < correctPosition.x) {
								direction = Vector3.right;
							}
							else{
								direction = Vector3.left;
							}
						}
						else {
							code.isCompleteCode = true;
							direction = Vector3.zero;
						}
						
						isMoveMode = true;
						isZoC = true;

						// -WalkPath ignores both the zone of control and the stop-near-target
						// rule. -WalkEscape ignores the stop-near-target rule and, when moving
						// right, also treats cells flagged Self as blocking.
						if (code.name.CompareTo("-WalkPath") == 0) {
							isZoC = false;
							isMoveMode = false;
						}
						else if (code.name.CompareTo("-WalkEscape") == 0) {
							isMoveMode = false;
							if (direction == Vector3.right) {
								isEscape = true;
							}
						}
						
						move = direction * Time.deltaTime * unitData.GetSpeed();
						
					} 
					else if (code.name.CompareTo("-ChangeLine") == 0) {
						// -ChangeLine moves along z toward the row moveToY at five times walk
						// speed, with the same 10-unit arrival tolerance and no zone-of-control
						// limit.
						Vector3 cuttentPosition = unit.gameObject.transform.position;
						Vector3 correctPosition = 
							Grid.GridLocaleToWorldPosition(new Vector2(unit.gridPosition.x, unitData.moveToY), cuttentPosition.y);
						
						if (Mathf.Abs(cuttentPosition.z - correctPosition.z) > 10) 
						{
							if (cuttentPosition.z < correctPosition.z) {
								direction = Vector3.forward;
							}
							else{
								direction = Vector3.back;
							}
						}
						else {
							code.isCompleteCode = true;
							direction = Vector3.zero;
						}
						
						isMoveMode = false;
						isZoC = false;
						move = direction * Time.deltaTime * unitData.GetSpeed() * 5f;
					}
					
				}
				
				bool isCheckZoC = false;
				// MoveLimit shortens the step to stop at the first blocking cell, and CheckZoC
				// reports whether the unit already stands in one.
				if (isZoC) {
					move = MoveLimit(unit, isEscape, move);
					isCheckZoC = CheckZoC(unit, isEscape);
				}

				// For the plain walk modes, an enemy stops as soon as any cell flagged ZoC in its
				// own attack area covers a target.
				bool isCloseZoC = false;
				if (isMoveMode) {
					foreach(TargetObject t in targetList) {
						if ((t.flag & AtkAreaFlags.ZoC) == AtkAreaFlags.ZoC) {
							isCloseZoC = true;
							break;
						}
					}
				}

				// An enemy that has reached column 0 is always held; at that point it attacks the
				// player directly.
				if (unit.gridPosition.x <= 0) {
					isCloseZoC = true;
				}

				// Free to move: take the step and choose the Walk or Idle loop from whether the
				// step is non-zero.
				if (!isCheckZoC && !isCloseZoC) {
					unit.gameObject.transform.Translate(move);
					if (move != Vector3.zero) {
						unit.Crossfade("Walk", 0);
					}
					else {				
						unit.Crossfade("Idle", 0);
					}
					if (unit.IsPlayerSide()) {
						unit.animationEulerAngles = Vector3.zero;
					}
					else{
						unit.animationEulerAngles = animationReverse;
					}
				}
				else {
					
					// When held, the unit still walks until it is no more than 10 units right of
					// its cell centre, so it settles on the cell rather than stopping between
					// cells.
					Vector3 cuttentPosition = unit.gameObject.transform.position;
					Vector3 correctPosition = Grid.GridLocaleToWorldPosition(unit.gridPosition, cuttentPosition.y);

					if (cuttentPosition.x > correctPosition.x + 10) {
						unit.gameObject.transform.Translate(move);
						if (move != Vector3.zero) {
							unit.Crossfade("Walk", 0);
						}
						else {				
							unit.Crossfade("Idle", 0);
						}
						if (unit.IsPlayerSide()) {
							unit.animationEulerAngles = Vector3.zero;
						}
						else{
							unit.animationEulerAngles = animationReverse;
						}
					}
					else if (unit.IsPlaying("Walk")) {
						unit.Crossfade("Idle", 0);
					}
					// Standing inside a player's zone of control switches the enemy to its
					// "Stoped" reaction block.
					if (isCheckZoC)
					{
						SafeChangeAIBlock(unit, "Stoped");
					}
					
				}

			}
			
			
			// An enemy at column 0 hits the player's life instead of a unit. Each kind of attack
			// honours its own lock in playingLocker.
			if(unit.IsAttackReady() && !unit.IsDead()) 
			{
				if(!unit.IsPlayerSide() && unit.gridPosition.x <= 0)
				{
					if(playingLocker.IsUnlocked(PlayingCommand.EnemyAttack))
						DoPlayerAttack(unit);
				}
				else 
				{
					if(playingLocker.IsUnlocked((unit.IsPlayerSide() ? PlayingCommand.AllyAttack : PlayingCommand.EnemyAttack))) 
						DoAttack(unit, targetList);
				}
			}
		}
		
		// Any unit with no animation playing falls back to Idle.
		if (!unit.isPlaying) {
			unit.Crossfade("Idle", 0);
		}
	}
	
	/// <summary>
	/// Shortens a move so that the unit stops at the first cell along its path whose
	/// zone-of-control value blocks it. The returned vector leads from the current cell centre to
	/// that cell's centre, so a hit on the unit's own column yields a zero move.
	/// </summary>
	public Vector3 MoveLimit(BaseUnitBehaviour unit, bool isCheckSelf, Vector3 move) {
		
		if (move != Vector3.zero) {
			Vector2 curpos = unit.gridPosition;
			int currentX = (int) curpos.x;
			int currentY = (int) curpos.y;
			float yvalue = unit.transform.position.y;
			Vector2 nextpos = Grid.WorldPositionToGridLocale(unit.gameObject.transform.position + move);
			int xvalue = (int) (nextpos.x - curpos.x);
			
			// Checks the columns from the current one toward the destination, excluding the
			// destination itself: moving from column 5 to 3 checks 5 and 4.
			for (int i = 0; i < Mathf.Abs(xvalue); i++) {
				currentX = (int) curpos.x + ((xvalue > 0) ? i : -1 * i);
				currentY = (int) nextpos.y;
				
				// Column 0 and cells outside the grid are never treated as blocking.
				if ((currentX > 0) && (currentY >= 0) && (currentX < Grid.GridWidth) && (currentY < Grid.GridDepth)) {
					switch (_zocList[currentX, currentY]) {
					case AtkAreaFlags.ZoC:
						return Grid.GridLocaleToWorldPosition(new Vector2(currentX, currentY), yvalue) - 
							Grid.GridLocaleToWorldPosition(curpos, yvalue);
					case AtkAreaFlags.Attack:
						return Grid.GridLocaleToWorldPosition(new Vector2(currentX, currentY), yvalue) - 
							Grid.GridLocaleToWorldPosition(curpos, yvalue);
					case AtkAreaFlags.Self:
						if (isCheckSelf) {
							return Grid.GridLocaleToWorldPosition(new Vector2(currentX, currentY), yvalue) - 
								Grid.GridLocaleToWorldPosition(curpos, yvalue);
						}
						
						break;
					default:
						continue;
					}
				}			
			}
			
		}
		return move;
	}
	
	/// <summary>
	/// Starts an attack on the in-range targets. Each AttackOnly target, leftmost first, gets an
	/// animation trigger that OnUnitAttack resolves; a non-splash attack stops at the first one.
	/// </summary>
	public void DoAttack(BaseUnitBehaviour unit, List<TargetObject> targetList) {
		
		S201_UnitData unitData = unit.unitData;

		bool isTrigger = false;

		AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(unitData.atkType);
		
		foreach (TargetObject t in targetList) {
			
			// 攻撃の対象であればダメージを与える
			if ((t.flag & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly) {
				
				BaseUnitBehaviour tunitBehaviour = t.target;
				
				// The attacker turns left toward a target on its left, unless that target is being
				// knocked back.
				if (!tunitBehaviour.isKnockback) {
					if (tunitBehaviour.gameObject.transform.position.x < unit.gameObject.transform.position.x) {
						unit.animationEulerAngles = animationReverse;
					}
				}

				// Healers skip targets already at full health.
				if (atd.isHeal) {
					if (tunitBehaviour.IsMaxHp()) {
						continue;
					}
				}
				
				
				unit.RegisterUserTrigger(unit.attackAnimeName, new AnimeCallback(OnUnitAttack), t);
				unit.ResetAttackCount();
				
				isTrigger = true;
				// A splash attack registers a trigger for every AttackOnly target, so one swing
				// hits them all.
				if (!atd.isSplash) {
					break;
				}
			}
		}

		if (isTrigger) {
			unit.Play(unit.attackAnimeName, 1);
		}
		else {
			// With nothing to hit, an enemy switches to its "FailAttack" block, while player units
			// are left unchanged.
			SafeChangeAIBlock(unit, "FailAttack");
		}
		
	}
	
	/// <summary>
	/// Attack-animation trigger for one target. A ranged unit only launches an arrow here and the
	/// effect lands in OnHitArrow; heal and melee effects apply at once, scaled by the target
	/// cell's rate.
	/// </summary>
	public void OnUnitAttack (object sender, object reciever) {
		
		BaseUnit unit = sender as BaseUnit;
		BaseUnitBehaviour unitBehaviour = unit.GetComponent<BaseUnitBehaviour>();
		S201_UnitData unitData = unitBehaviour.unitData;
		TargetObject to = reciever as TargetObject;
		float rate = to.rate;
		BaseUnitBehaviour tunitBehaviour = to.target;
		S201_UnitData targetData = tunitBehaviour.unitData;
		
		AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(unitData.atkType);
		
		if (unit == null || tunitBehaviour == null) {
			return;
		}
		
		
		// Ranged attacks carry the rate of the target's cell inside the arrow.
		if (atd.isRanged) {
			this.CreateArrow (unit.gameObject, tunitBehaviour.gameObject, unitData.throwItemType, rate);
		}
		else if (atd.isHeal) {
			
			tunitBehaviour.unitData.Heal(unitBehaviour.unitData.GetAtk() * rate);
			TDEffectManager.instance.setEffect(EffectId.E00013Heal, tunitBehaviour.gameObject.transform.position);
		}
		else {
			tunitBehaviour.unitData.Damage (unitBehaviour.unitData.GetAtk () * rate);
			
			TDEffectManager.instance.setEffect(unitBehaviour.damagedEffectId, tunitBehaviour.gameObject.transform.position);
			
			if (!tunitBehaviour.IsDead())
			{
				tunitBehaviour.Play("Damage", 1);
			}
		}
		// Self-destructing attack types kill the attacker once the hit resolves.
		if (atd.isAfterDead) {
			unitBehaviour.unitData.Kill();
		}

		// For melee and heal the AI reactions are applied here. For ranged attacks they follow
		// when the arrow lands.
		if (!atd.isRanged) {
			SafeChangeAIBlock(unitBehaviour, "Attacked");
			if(!tunitBehaviour.IsPlayerSide() && !atd.isHeal)
			{
				SafeChangeAIBlock(tunitBehaviour, "Damaged");
			}
		}

		if (onUnitAttacked != null) {
			onUnitAttacked(unitBehaviour, tunitBehaviour);
		}

	}

	/// <summary>
	/// Spawns the projectile at the owner's position and hands it owner, target, the rate and the
	/// optional skill, with a flight duration of 1.
	/// </summary>
	public GameObject CreateArrow (GameObject owner, GameObject target, int throwItemType, float rate, S201_SkillData skill = null) {
		
		GameObject arrowObj = null;
		
		arrowObj = (GameObject) Instantiate(this._rangeAttack, owner.transform.position, this._rangeAttack.transform.rotation);
		
		S201_ArrowBehaviour aw = arrowObj.GetComponent<S201_ArrowBehaviour>();
		
		
		if (aw != null) {
			aw.owner = owner;
			aw.target = target;
			aw.transform.position = owner.transform.position;
			aw.duration = 1;
			aw.skill = skill;
			aw.throwItemType = throwItemType;
			aw.rate = rate;
		}
		
		return arrowObj;
		
	}
	
	/// <summary>
	/// Arrow impact. It resolves the damage or heal only if both ends are still active and still
	/// carry unit data, so an arrow whose target died in flight does nothing.
	/// </summary>
	public void OnHitArrow (S201_ArrowBehaviour arrow) {
		
		GameObject owner = arrow.owner;
		GameObject target = arrow.target;
		BaseUnitBehaviour ownerActor = null;
		BaseUnitBehaviour targetActor = null;
		
		if(owner != null && target != null && owner.active && target.active)
		{
			ownerActor = owner.GetComponent<BaseUnitBehaviour>();
			targetActor = target.GetComponent<BaseUnitBehaviour>();
			
			if(ownerActor != null && ownerActor.unitData != null && targetActor != null && targetActor.unitData != null) {
				
				S201_UnitData ownerData = ownerActor.unitData;
				S201_UnitData targetData = targetActor.unitData;
				
				AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(ownerData.atkType);
				
				float damage = 0;
				
				// Plain hit: attack × rate, for example 200 × 0.5 = 100. Zero or less applies
				// nothing and shows no effect.
				if (arrow.skill == null) {
					damage = ownerActor.unitData.GetAtk() * arrow.rate;
					//他の影響で無効化もあるので0発生の表記を抑制
					if (damage > 0)
					{
						if (atd.isHeal) {
							targetActor.unitData.Heal(damage);
							TDEffectManager.instance.setEffect(EffectId.E00013Heal, targetActor.gameObject.transform.position);
						}else{
							targetActor.unitData.Damage (damage);
							TDEffectManager.instance.setEffect(ownerActor.damagedEffectId, targetActor.gameObject.transform.position);
						}
					}
				}
				else {
					// Skill hit: attack × skill rate × cell rate. With atk 200, base rate 1.5,
					// weak rate 2 on a matching attribute and a cell rate of 0.5 this is 200 × 3 ×
					// 0.5 = 300.
					damage =
						ownerActor.unitData.GetAtk() * CalcSkillAtk(arrow.skill, targetActor.unitData.attribute) * arrow.rate;
					//他の影響で無効化もあるので0発生の表記を抑制
					if (damage > 0)
					{
						if (atd.isHeal) {
							targetActor.unitData.Heal(damage);
						}else{
							targetActor.unitData.Damage (damage);
						}
						TDEffectManager.instance.setEffect(arrow.skill.effectId, targetActor.gameObject.transform.position);
					}
				}
				
				
				// Survivors flinch and receive the skill's extra effects. The owner's "Attacked"
				// reaction runs even for heals.
				if (!targetActor.IsDead()) {
					targetActor.Play("Damage", 1);
					if (arrow.skill != null) {
						OnSkillEffect(arrow.skill, targetActor);
					}
				}
				SafeChangeAIBlock(ownerActor, "Attacked");
				if(!targetActor.IsPlayerSide() && !atd.isHeal)
				{
					SafeChangeAIBlock(targetActor, "Damaged");
				}
			}
		}
	}
	
	/// <summary>
	/// An enemy at column 0 attacking the player's life. The damage lands when the attack
	/// animation's trigger fires, through OnPlayerAttack and CoPlayerAttack.
	/// </summary>
	public void DoPlayerAttack(BaseUnitBehaviour unit) {

		if(unit.IsPlayerSide())
			return;
		
		unit.animationEulerAngles = animationReverse;
		
		unit.ResetAttackCount();
		
		unit.RegisterUserTrigger(unit.attackAnimeName, new AnimeCallback(OnPlayerAttack), unit);

		Debug.Log ("Do Player Attack!");
		
		unit.Play(unit.attackAnimeName, 1);
	}
	
	public void OnPlayerAttack (object sender, object reciever) {
		
		StartCoroutine(CoPlayerAttack(sender, reciever));
	}

	/// <summary>
	/// Deals the enemy's attack × enemyPlayerAttackRate to the player's life, for example 120 × 0.5
	/// = 60, then kills the enemy one frame later unless the quest keeps attackers alive.
	/// </summary>
	public IEnumerator CoPlayerAttack(object sender, object reciever) {
		BaseUnit unit = sender as BaseUnit;
		BaseUnitBehaviour bb = unit.GetComponent<BaseUnitBehaviour>();
		
		Debug.Log ("OnPlayerAttack:" + bb.gridPosition + ":" + bb.unitData.ToString());
		
		TDQuestManager qm = TDQuestManager.instance;
		
		TDQuestManager.instance.userData.Damage (bb.unitData.GetAtk () * qm.enemyPlayerAttackRate);
		TDSoundManager.Instance.PlaySE (_ac_playerDamage);

		effectController.UnsyncPlayEffect (EffectCode.PlayerDamage);
		
		// The kill waits one frame, after the damage sound and effect have started.
		yield return 0;
		
		if (!qm.IsEnemyDontKillOnAttacked) {
			bb.unitData.Kill ();
		}

		S201_UnitData uud = bb.unitData;
		// The attacker's drop is shown, added to the drop list and shown on the quest UI at once.
		if(uud.dropItem != null) {
			Debug.Log("AddDropItem By Player Attacker");

			effectController.PlayDropItemEffect(uud.dropItem, unit.gameObject.transform.position);
			_dropItemList.Add(uud.dropItem);

			Tutorial_QuestBattle_UIRoot_Quest.instance.AddDropItem(uud.dropItem);
		}
	}
	
	/// <summary>
	/// Lists the units standing in a unit's attack area. Each area entry is a Vector4 (column
	/// offset, row offset, flags, rate) relative to the unit's cell. The result is sorted by world
	/// x, leftmost first.
	/// </summary>
	public List<TargetObject> IsInRange(BaseUnitBehaviour unit, List<Vector4> rangeList) {
		
		Dictionary<int, BaseUnitBehaviour> targetDict = new Dictionary<int, BaseUnitBehaviour>();
		List<TargetObject> anser = new List<TargetObject>();
		
		S201_UnitData unitData = unit.unitData;
		Vector2 gridPosition = unit.gridPosition;
		AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(unitData.atkType);
		bool isSplash = atd.isSplash;
		// A heal looks for the caster's own side and an attack for the other side, so the target
		// must be player side exactly when this is true.
		bool isSelectFriend = atd.isHeal ? unit.IsPlayerSide() : !unit.IsPlayerSide();
		
		foreach (Vector4 atkarea in rangeList) {
			
			AtkAreaFlags flag = (AtkAreaFlags) atkarea.z;
			int x = (int) (gridPosition.x + atkarea.x);
			int y = (int) (gridPosition.y + atkarea.y);
			float rate = atkarea.w;
			
			// Offsets that fall outside the grid are dropped.
			if (0 <= x && x < Grid.GridWidth && 0 <= y && y < Grid.GridDepth) {
				
				// 対象配列を全探査し、範囲内にいるかを確認
				for(int i = _unitAllList.Count - 1; i >= 0; i--){
					BaseUnitBehaviour targetUnit = _unitAllList[i];
					S201_UnitData targetData = targetUnit.unitData;
					
					if (targetUnit.IsPlayerSide() != isSelectFriend) {
						continue;
					}
					if ((object) targetUnit == unit) {
						// 攻撃者自身と当たり判定をとらないように
						continue;
					}

					if (atd.isHeal) {
						//反映の対象がMAXの場合データが入らないようにする。
						if (targetUnit.IsMaxHp()) {
							continue;
						}
					}

					// A size-1 target is found only when the area cell equals its cell.
					if (targetData.size == 1) {
						// 大きさが1はセルの範囲チェック
						if (targetUnit.gridPosition.x == x) {
							if (targetUnit.gridPosition.y == y) {
								// Once a target has been added through an AttackOnly cell it is
								// not added again, but it can still appear several times through
								// cells without that flag.
								if (!targetDict.ContainsKey(targetUnit.index)) {
									anser.Add (new TargetObject(targetUnit, flag, rate));
									if ((flag & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly) {
										targetDict.Add(targetUnit.index, targetUnit);
									}
								}
							}
						}
					}
					else if (targetData.size > 1) {
						// 大きさが2以上なら判定セルの範囲チェック
						int distance = targetData.size - 1;
						// A larger target spans size columns to the right of its cell and gap rows
						// each side: size 3 gives columns x to x+2 and rows y−1 to y+1, while size
						// 2 gives columns x to x+1 on its own row.
						int gap = distance / 2;
						if (targetUnit.gridPosition.x <= x && x <= targetUnit.gridPosition.x + distance) {
							if (targetUnit.gridPosition.y - gap <= y  && y <= targetUnit.gridPosition.y + gap) {
								if (!targetDict.ContainsKey(targetUnit.index)) {
									anser.Add (new TargetObject(targetUnit, flag, rate));
									if ((flag & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly) {
										targetDict.Add(targetUnit.index, targetUnit);
									}
								}
							}
						}
					}
				}
			}
		}

		// The comparison truncates the x difference to int, so targets less than one unit apart
		// compare as equal.
		anser.Sort(
			(TargetObject x, TargetObject y) => 
				{
				return (int)(x.target.transform.position.x - y.target.transform.position.x);
				}
			);
		
		return anser;
	}
	#endregion
	
	#region ZoC系
	/// <summary>
	/// Rebuilds the zone-of-control grid from scratch: every cell is cleared, then each player
	/// unit's attack-area flags are OR-ed into the cells they cover. It runs whenever a player unit
	/// is summoned, moved or removed.
	/// </summary>
	public void UpdateZoC () {
		
		for(int i = 0; i < Grid.GridWidth; i++)
		{
			for(int k = 0; k < Grid.GridDepth; k++)
			{
				_zocList[i, k] = AtkAreaFlags.None;
			}
		}
		
		foreach (BaseUnitBehaviour ba in _unitPlayerList) {
			
			S201_UnitData ud = ba.unitData;
			List<Vector4> areaList = ud.GetAtkAreaList();
			if (areaList != null) {
				
				Vector2 gp = ba.gridPosition;
				foreach (Vector3 atkarea in areaList) {
					
					AtkAreaFlags flag = (AtkAreaFlags) atkarea.z;
					
					int x = (int) (gp.x + atkarea.x);
					int y = (int) (gp.y + atkarea.y);
					
					
					if (0 <= x && x < Grid.GridWidth && 0 <= y && y < Grid.GridDepth) {
						_zocList[x, y] = _zocList[x, y] | flag;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// True when the unit's own cell blocks it: cells flagged ZoC or Attack block, and Self blocks
	/// only when isCheckSelf is set. Column 0 and off-grid cells never block.
	/// </summary>
	public bool CheckZoC (BaseUnitBehaviour unit, bool isCheckSelf) {
		Vector2 gp = unit.gridPosition;
		
		int x = (int) gp.x;
		int y = (int) gp.y;
		
		if ((x > 0) && (y >= 0) && (x < Grid.GridWidth) && (y < Grid.GridDepth)) {
			switch (_zocList[x, y]) {
			case AtkAreaFlags.ZoC:
				return true;
			case AtkAreaFlags.Attack:
				return true;
			case AtkAreaFlags.Self:
				return isCheckSelf;
			default:
				return false;
			}
		}
		return false;
	}
	
	#endregion
	
	#region DragUnit系
	/// <summary>
	/// True when no player unit stands on the cell and the cell lies inside the summonable band:
	/// columns 1 to GridWidth − 2 and any row, so columns 1 to 8 on a 10-wide grid.
	/// </summary>
	public bool CheckNoUnit (Vector2 gridPosition) {
		foreach (BaseUnitBehaviour unit in _unitPlayerList) {
			if (unit.gridPosition == gridPosition) {
				return false;
			}
		}
		if ((0 < gridPosition.x && gridPosition.x < Grid.GridWidth - 1)
		    && (0) <= gridPosition.y && gridPosition.y < Grid.GridDepth) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns false when the quest marks the cell in limitArea. Cells outside the band, or a
	/// missing quest manager, count as allowed here, and CheckNoUnit is the one that rejects
	/// off-band cells.
	/// </summary>
	public bool CheckAreaLimit (Vector2 gridPosition) {
		
		TDQuestManager qm = TDQuestManager.instance;
		
		if (qm != null) {
			if ((0 <= gridPosition.x && gridPosition.x < Grid.GridWidth - 1)
			    && (0) <= gridPosition.y && gridPosition.y < Grid.GridDepth) {
				
				bool canSummon = qm.limitArea[(int) gridPosition.x, (int) gridPosition.y];
				return !canSummon;
				
			}
		}
		return true;
	}
	
	/// <summary>
	/// Tapping a player unit tries its unit skill. Taps on enemies do nothing.
	/// </summary>
	public void OnUnitTap (CommonTouchEvent e) {
		BaseUnitBehaviour unit = e.sender.GetComponent<BaseUnitBehaviour>();
		if (unit != null && unit.IsPlayerSide()) {
			OnUseUnitSkill(unit);
		}
	}
	
	/// <summary>
	/// Drag start on a placed player unit: it pauses, starts the mana drain and shows the unit's
	/// card under the finger, along with the drop cells.
	/// </summary>
	public void OnUnitDrag (CommonTouchEvent e) {
		
		if (playingLocker.IsLocked(PlayingCommand.DragUnit)) {
			return;
		}

		BaseUnitBehaviour unit = e.sender.GetComponent<BaseUnitBehaviour>();
		if (!unit.IsPlayerSide()) {
			return;
		}

		this.Pause();

		// A drag already in progress keeps its drain timer rather than restarting it.
		if (!_isEnergyFlux) {
			this._isEnergyFlux = true;
			this._energyFluxTimer = 0;
		}
		
		if (unit != null) {
			if (unit.card != null) {
				// The touch point is converted through the UI camera so the card follows the
				// finger on the UI layer.
				Vector3 v = TDApplication.instance.uiCamera.ScreenToWorldPoint((Vector3) e.touchPoint);
				
				
				Card card = unit.card;
				
				card.gameObject.transform.position = v;
				card.isMoveToOldPosition = false;
				card.gameObject.SetActiveRecursively(true);

				Tutorial_QuestBattle_Area.instance.CreateSelectAndAttackArea(e, unit.unitData, this.blockGrids, this.noticeGrids);

			}
		}
	}
	
	/// <summary>
	/// Drop of a dragged player unit. On a legal, affordable cell it moves the unit there and
	/// knocks back enemies on that cell. The card is hidden, the drain stopped and the game
	/// unpaused whatever the outcome.
	/// </summary>
	public void OnUnitDrop (CommonTouchEvent e) {
		BaseUnitBehaviour unit = e.sender.GetComponent<BaseUnitBehaviour>();
		if (!unit.IsPlayerSide()) {
			return;
		}
		
		Tutorial_QuestBattle_Area.instance.HideBlockGrid();
		
		Card card = unit.card;
		if (card != null) {
			card.isMoveToOldPosition = true;
		}
		// 選択・攻撃用グリッドを削除し、グリッド座標を取得
		Vector2 gridPosition = 
			Tutorial_QuestBattle_Area.instance.RemoveSelectAndAttackArea(e);
		
		// 置いた座標に味方ユニットがいないか、マス範囲外でないか、出現数上限を超えていないか
		bool isEnableChangePosition = (blockGrids == null || !blockGrids.Contains(new Vector3(gridPosition.x - 1, gridPosition.y)))
			&& CheckNoUnit(gridPosition)
				&& CheckAreaLimit(gridPosition)
					&& !unit.IsDead() && !unit.isKnockback;
		
		// カードを置く
		if (isEnableChangePosition) {
			
			TDQuestManager qm = TDQuestManager.instance;
			// The move cost is summonCost × resummonRate truncated to int: 10 × 0.5 = 5, and 7 ×
			// 0.5 = 3.5 becomes 3.
			int moveCost = (int) (unit.unitData.summonCost * qm.resummonRate);
			
			if (CheckMana(moveCost)) {
				UseMana(moveCost);
				
				// The unit keeps its current height and slides to the new cell's world position.
				card.unit.MovePosition(Grid.GridLocaleToWorldPosition(gridPosition, card.unit.gameObject.transform.position.y));
				
				SummonKnockback(card.unit, gridPosition);
				
			}
			else {
				effectController.ShowManaShortageIcon(card.lastSendEvent.touchPoint);
			}
		}
		
		card.gameObject.SetActiveRecursively(false);
		
		_isEnergyFlux = false;
		_energyFluxTimer = 0f;
		
		Unpause();
		
		if (isEnableChangePosition) {
			if (onSummonAlly != null) {
				onSummonAlly(unit);
			}
		}
	}
	
	/// <summary>
	/// A player unit that lands on a cell knocks non-boss enemies on exactly that cell back by 150,
	/// then the zone of control is rebuilt for the new position.
	/// </summary>
	public void SummonKnockback(BaseUnitBehaviour unit, Vector2 gridPosition) 
	{
		if (unit.IsPlayerSide()) {
			foreach (BaseUnitBehaviour ba in _unitAllList) {
				
				if (ba.unitData != null && !ba.IsPlayerSide() && !ba.unitData.isBoss && ba.gridPosition == gridPosition) {
					TargetKnockback(ba, 150);
				}
			}
			UpdateZoC();
		}
	}
	
	/// <summary>
	/// Starts a knockback that CheckAttackAndMove carries out frame by frame. distance is how far
	/// the push travels before the unit goes down.
	/// </summary>
	public void TargetKnockback (BaseUnitBehaviour target, float distance) {

		target.isKnockback = true;
		target.knockback = distance;
		target.Play ("Damage", 1);
		TDEffectManager.instance.setEffect (EffectId.E00031Knockback, target.gameObject.transform.position);
	}
	
	#endregion
	
	#region スキル使用系
	
	/// <summary>
	/// Uses a player unit's skill when its counter is ready and its half-cost is affordable.
	/// Triggers are registered on the in-range AttackOnly targets, and the mana is paid only if at
	/// least one target was found.
	/// </summary>
	public void OnUseUnitSkill (BaseUnitBehaviour unit) {
		
		if ( !unit.IsSkillReady()) {
			Debug.Log("スキル使用タイミングじゃない");
			return;
		}
		
		S201_SkillData skill = unit.unitData.unitSkill;

		AtkTypeDetail atk = TDCardUtility.GetAtkTypeDetail (skill.atkType);
		
		// The skill costs half the summon cost, rounded down by integer division: 7 / 2 = 3.
		int skillCost = unit.unitData.summonCost / 2;
		
		if ( !CheckMana(skillCost)) {
			effectController.ShowManaShortageIcon (unit.gameObject.transform.position);
			return;
		}
		
		List<TargetObject> targetList = IsInRange(unit, unit.unitData.GetAtkAreaList());
		
		bool isTrigger = false;

		foreach (TargetObject t in targetList) {
			
			//攻撃と影響を与えるの判定なのでそもそも攻撃対象じゃないとスキル出ない
			// 攻撃の対象であればダメージを与える
			
			if ((t.flag & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly) {
				
				BaseUnitBehaviour targetActor = t.target;
				
				if (targetActor.gameObject.transform.position.x < unit.gameObject.transform.position.x) {
					unit.animationEulerAngles = animationReverse;
				}

				if (atk.isHeal) {
					//反映の対象がMAXの場合データが入らないようにする。
					if (targetActor.IsMaxHp()) {
						continue;
					}
				}
				
				
				unit.RegisterUserTrigger("Skill", new AnimeCallback(OnUnitSkill), t);
				unit.ResetAttackCount();
				
				isTrigger = true;
				
				// A skill with atkRange 0 hits only the first, leftmost target; any other value
				// hits every AttackOnly target found.
				if (skill.atkRange == 0) {
					break;
				}
			}
		}

		// Mana is spent and the skill counter reset only when a target was found, so a skill with
		// no target costs nothing.
		if (isTrigger) {
			// コスト
			UseMana(skillCost);
			// エフェクト
			TDEffectManager.instance.setEffect(EffectId.E00021Skill, unit.gameObject.transform.position);
			// 攻撃モーション
			unit.Play ("Skill", 1);
			// スキルカウンタ（使用時）をリセットする
			unit.ResetSkillCount();
		}
		
	}
	
	/// <summary>
	/// Skill-animation trigger for one target. The amount is attack × skill rate (raised against a
	/// matching attribute) × cell rate, and the unit's attack type decides between arrow, heal and
	/// direct damage.
	/// </summary>
	public void OnUnitSkill (object sender, object reciever) {
		BaseUnit unit = sender as BaseUnit;
		BaseUnitBehaviour unitBehaviour = unit.GetComponent<BaseUnitBehaviour>();
		S201_UnitData unitData = unitBehaviour.unitData;
		S201_SkillData skill = unitBehaviour.unitData.unitSkill;
		
		TargetObject to = reciever as TargetObject;
		float rate = to.rate;
		BaseUnitBehaviour tunitBehaviour = to.target;
		
		AtkTypeDetail atd = TDCardUtility.GetAtkTypeDetail(unitData.atkType);
		
		if (unit == null || skill == null || tunitBehaviour == null) {
			return;
		}
		
		// With atk 150, base rate 2, no attribute match and a cell rate of 1 the amount is 300.
		float damage = unitBehaviour.unitData.GetAtk() * CalcSkillAtk(skill, tunitBehaviour.unitData.attribute) * rate;
		
		if (atd.isRanged) {

			CreateArrow (unit.gameObject, tunitBehaviour.gameObject, unitData.throwItemType, rate, skill);
		}
		else if (atd.isHeal) {
			tunitBehaviour.unitData.Heal (damage);
			//カードの範囲に効いていない時は回復エフェクト系を出さない
			if(damage > 0 )
				TDEffectManager.instance.setEffect (skill.effectId, tunitBehaviour.gameObject.transform.position);
			
			OnSkillEffect(skill, tunitBehaviour);

		}
		else {
			tunitBehaviour.unitData.Damage (damage);
			
			if(damage > 0 )
				TDEffectManager.instance.setEffect (skill.effectId, tunitBehaviour.gameObject.transform.position);
			
			if (!tunitBehaviour.IsDead()) {
				tunitBehaviour.Play("Damage", 1);
				OnSkillEffect(skill, tunitBehaviour);
			}
		}
		if (atd.isAfterDead) {
			unitBehaviour.unitData.Kill();
		}
	}
	
	/// <summary>
	/// Leader skill, once per quest and only after the battle clock has started. It pauses,
	/// disables touch and plays the leader animation, whose end runs CoFinishLeaderAnimation.
	/// </summary>
	public void OnUseLeaderSkill () {
		if (_time <= 0) {
			// スタート前でも発動したくはあるが、その場合回復エフェクトとかかけるとよくないことに
			// なった場合特殊処理が必要になる。
			return;
		}
		S201_QuestUserData qud = TDQuestManager.instance.userData;
		// The used flag is only set when the effect finishes, so a second press while the
		// animation plays is not stopped by this check.
		if (qud.isLeaderSkillUsed) {
			Debug.Log("リーダースキル使用済");
			return;
		}

		if (onUseLeaderSkill != null) {
			onUseLeaderSkill();
		}
		
		this.SetTouchEnable (false);
		this.Pause();
		
		leaderEffect.StartLeaderSkillAnimation(onFinishLeaderAnimation);
	}

	protected virtual void onFinishLeaderAnimation () {
		StartCoroutine (CoFinishLeaderAnimation ());
	}

	/// <summary>
	/// Applies the leader skill to every unit of one side: heals go to player units and other
	/// attributes to enemies. Three staggered screen effects and camera shakes play first.
	/// </summary>
	protected virtual IEnumerator CoFinishLeaderAnimation () {
		S201_QuestUserData user = TDQuestManager.instance.userData;
		S201_UnitData data = new S201_UnitData(user.leaderCard, Side.Player);
		S201_SkillData skill = data.leaderSkill;
		// The side is chosen by the skill's attribute, so a Heal skill never touches enemies.
		Side side = (skill.attribute == Attribute.Heal ? Side.Player : Side.Enemy);


		//カラーパネルを消してしまう
		Tutorial_QuestBattle_UIRoot_Quest.instance.setColorPanelActive(false);

		//みた目演出だけ入れておく
		if (skill.effectId > 0) {
			//左
			TDEffectManager.instance.setEffect(skill.effectId, new Vector3(-350, 0, -200));
			effectController.UnsyncPlayEffect (EffectCode.ShakeCamera);
			yield return new WaitForSeconds(0.2f);
			//右
			TDEffectManager.instance.setEffect(skill.effectId, new Vector3(350, 0, -200));
			effectController.UnsyncPlayEffect (EffectCode.ShakeCamera);
			yield return new WaitForSeconds(0.5f);
			//真ん中
			TDEffectManager.instance.setEffect(skill.effectId, new Vector3(0, 0, -250));
			effectController.UnsyncPlayEffect (EffectCode.ShakeCamera);
			
			// Waits the effect's own length, stored in milliseconds.
			EffectMap map = EffectMap.GetEffect(skill.effectId);
			//演出終了待ち
			yield return new WaitForSeconds(map.time / 1000f);

		}

		//召喚者がリーダーだが、態と最低攻撃力にしてある。
		float power = data.GetAtk() * CalcSkillAtk(skill, Attribute.Normal);

		// Each unit of the chosen side receives the same amount, computed once with the Normal
		// attribute so the weak-attribute bonus never applies.
		foreach(BaseUnitBehaviour unit in _unitAllList) {
			if (unit.unitData != null && unit.unitData.side == side) {
				if (skill.attribute == Attribute.Heal) {
					unit.unitData.Heal(power);
					if (power > 0) {
						TDEffectManager.instance.setEffect (EffectId.E00033SkillHeal, unit.gameObject.transform.position);
					}
					OnSkillEffect(skill, unit);
				}
				else {
					EffectId damageEffectId = TDEffectData.GetDamageEffectIdFromAttribute(skill.attribute);
					unit.unitData.Damage (power);
					
					if (!unit.IsDead()) {
						if (power > 0) {
							TDEffectManager.instance.setEffect(damageEffectId, unit.gameObject.transform.position);
						}
						unit.Play("Damage", 1);
						OnSkillEffect(skill, unit);
					}
				}
			}
		}
		effectController.UnsyncPlayEffect (EffectCode.ShakeCamera);
		
		// Once the effect is done: marked used, touch restored, unpaused and the battle buttons
		// shown again.
		user.isLeaderSkillUsed = true;
		
		this.SetTouchEnable(true);
		this.Unpause();
		
		Tutorial_QuestBattle_UIRoot_Quest.instance.setButtonActive(true);
	}
	
	/// <summary>
	/// Skill multiplier: the base rate, multiplied by the weak rate when the target has the skill's
	/// attribute and that attribute is not Normal. Base 1.5 with weak rate 2 gives 3 on a match and
	/// 1.5 otherwise.
	/// </summary>
	public float CalcSkillAtk(S201_SkillData skill, Attribute targetAttribute) {
		
		float rate = skill.atkBaseRate;
		if (targetAttribute == skill.attribute && targetAttribute != Attribute.Normal) {
			rate *= skill.tgtWeakRate;
		}
		return rate;
	}
	
	/// <summary>
	/// Applies a skill's side effects to one target: the enchant, an up or down icon for each stat
	/// change (up when the rate is above 1), a knockback, and a timed stop.
	/// </summary>
	public void OnSkillEffect(S201_SkillData skill, BaseUnitBehaviour target) {
		target.unitData.AddEnchant (skill.addEffectType, skill.addEffectTime, skill.addEffectRate);
		
		if ((int) (skill.addEffectType & EnchantEffect.AtkChange) == (int) EnchantEffect.AtkChange) {
			
			if (skill.addEffectRate > 1) {
				TDEffectManager.instance.setEffect(EffectId.E00042AttackUp, target.gameObject.transform.position);
			}
			else {
				TDEffectManager.instance.setEffect(EffectId.E00043AttadkDown, target.gameObject.transform.position);
			}
		}
		if ((int) (skill.addEffectType & EnchantEffect.AtkSpeedChange) == (int) EnchantEffect.AtkSpeedChange) {
			
			if (skill.addEffectRate > 1) {
				TDEffectManager.instance.setEffect(EffectId.E00042AttackUp, target.gameObject.transform.position);
			}
			else {
				TDEffectManager.instance.setEffect(EffectId.E00043AttadkDown, target.gameObject.transform.position);
			}
		}
		if ((int) (skill.addEffectType & EnchantEffect.MoveSpeedChange) == (int) EnchantEffect.MoveSpeedChange) {
			
			if (skill.addEffectRate > 1) {
				TDEffectManager.instance.setEffect(EffectId.E00042AttackUp, target.gameObject.transform.position);
			}
			else {
				TDEffectManager.instance.setEffect(EffectId.E00043AttadkDown, target.gameObject.transform.position);
			}
		}
		
		if (skill.knockback > 0) {
			
			// Knockback is stored in thousandths of a cell: 2000 pushes two GridScale lengths.
			float range = (skill.knockback / 1000);
			
			TargetKnockback(target, range * Grid.GridScale);
		}
		
		if (skill.stop > 0) {
			// The stop value is also divided by 1000 before it is passed on.
			target.Stop(EnchantEffect.Stop, skill.stop / 1000, 0);
			TDEffectManager.instance.setEffect(EffectId.E00032Stop, target.gameObject.transform.position);
		}
	}
	
	#endregion
	
	#region end判定系
	
	/// <summary>
	/// Checks the current tutorial step's end conditions of one kind (Clear or Lose). Any matching
	/// entry that holds makes it true.
	/// </summary>
	private bool isEnd (EndType checkType) {
		
		TDQuestManager qm = TDQuestManager.instance;
		S201_QuestUserData qud = TDQuestManager.instance.userData;
		
		bool isEnd = false;
		
		EndInfo[] endList = TDTutorialUtility.endInfoMap [TDDataManager.instance.userData.tutorialStep];
		
		foreach (EndInfo e in endList) {
			EndType type = (EndType) e.type;
			
			if (type == checkType) {
				EndTriggerType trigger = (EndTriggerType) e.triggerType;
				
				switch (trigger) {
				case EndTriggerType.EnemyAnnihilation:
					
					// Annihilation means every enemy counted so far, minions included, has been
					// killed.
					if (qm.totalEnemyCount - qm.killCount <= 0) {
						isEnd = true;
					}
					break;
				case EndTriggerType.AllyAnnihilation:
					if (qm.deadCount >= e.value) {
						isEnd = true;
					}
					break;
				case EndTriggerType.BossSubjugation:
					if (qm.killBossCount >= e.value) {
						isEnd = true;
					}
					break;
				case EndTriggerType.PlayerLifeOut:
					if (qud.life <= 0) {
						isEnd = true;
					}
					break;
				}
			}
			
		}
		
		return isEnd;
	}
	#endregion

	#region クリア系
	
	/// <summary>
	/// Resets the time scale, fades out the music over 2 s, plays the game-over sound and returns
	/// to the area list after the GameOver effect. Sound failures are swallowed so the return still
	/// happens.
	/// </summary>
	private void ShowGameOver(ClearCode code) {

		ResetTimeScale ();

		try {
			TDSoundManager.Instance.StopBGM (true, 2f);
			TDSoundManager.Instance.PlaySE (_ac_gameOver);
		}
		catch (Exception e) {
		}

		StartCoroutine (CoGameOver (code));
	}


	/// <summary>
	/// The collected drops are discarded before leaving, so a retire or game over grants nothing.
	/// </summary>
	private IEnumerator CoGameOver (ClearCode code) {

		yield return
			effectController.SyncPlayEffect(EffectCode.GameOver);

		_dropItemList.Clear();

		BackToAreaList();
	}
		
	
	/// <summary>
	/// Win: freezes the battle, disables touch, leaves the Playing phase so PlayingUpdate stops,
	/// starts the victory music when music is audible, and runs the finish flow.
	/// </summary>
	private void ShowWin() {

		ResetTimeScale ();

		Pause ();

		SetTouchEnable(false);
		
		_ppPhase = PlayingPhase.Result;
		
		try {
			
			// Music errors are logged, and in debug builds also shown in an alert, without
			// stopping the finish.
			if(TDSoundManager.Instance.BGMVolume > 0f){
				TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_WinAndResult, true, 3);
			}
		}
		catch (Exception e) {
			Debug.LogError(e.Message);
			if (Debug.isDebugBuild) {
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "[デバッグビルド時メッセージ]\n予期せぬエラー\n" + e.Message, "錯誤", false);
			}
		}

		StartCoroutine (CoFinishQuest (ClearCode.Clear));
	}

	private void checkAndWritePlayerPref(string key) {
	}

	/// <summary>
	/// Clear flow for the tutorial; it goes straight into the normal-quest finish.
	/// </summary>
	private IEnumerator CoFinishQuest(ClearCode code) {
		TDQuestManager qm = TDQuestManager.instance;
		yield return StartCoroutine(CoFinishNormalQuest(code));
	}
	
	/// <summary>
	/// Builds a finish request from the drops, then fills the response locally from the current
	/// tutorial step and feeds it to OnReceiveFinishQuestProtocol directly; no request is sent.
	/// </summary>
	private IEnumerator CoFinishNormalQuest(ClearCode code) {
		this.code = code;

		// The listener registered here is removed again by OnReceiveFinishQuestProtocol.
		TDProtocolManager.AddProtocolListener(ProtocolId.FinishQuest, gameObject, "OnReceiveFinishQuestProtocol", 0, false);

		ProtocolService.FinishQuestService service = 
			new ProtocolService.FinishQuestService();
		
		service.request.clearCode = (int)code;
		service.request.clearRank = (int)CheckRank();

		List<int> cardList = new List<int>();
		List<int> skillList = new List<int>();
		List<int> itemList = new List<int>();
		int vm = 0;
		int ep = 0;
		int lp = 0;
		int fp = 0;
		TDQuestManager qm = TDQuestManager.instance;
		// Drops are summed by kind: currencies are added up, and each card, skill or item id is
		// listed once per drop.
		foreach(S201_DropItemData item in _dropItemList){
			string key = string.Empty;

			if(item.vm > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 1, 0);
				checkAndWritePlayerPref(key);
				vm += item.vm;
			}
			if(item.ep > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 7, 0);
				checkAndWritePlayerPref(key);
				ep += item.ep;
			}
			if(item.lp > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 8, 0);
				checkAndWritePlayerPref(key);
				lp += item.lp;
			}
			if(item.fp > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 6, 0);
				checkAndWritePlayerPref(key);
				fp += item.fp;
			}
			if(item.cardId > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 4, item.cardId);
				cardList.Add (item.cardId);
			}
			if(item.skillId > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 5, item.skillId);
				skillList.Add(item.skillId);
			}
			if(item.itemId > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 2, item.itemId);
				itemList.Add(item.itemId);
			}
		}
		int[] cards = new int[cardList.Count];
		for (int i = 0; i < cardList.Count; i++) {
			cards[i] = 0;
			cards[i] = cardList[i];
		}
		int[] skills = new int[skillList.Count];
		for (int i = 0; i < skillList.Count; i++) {
			skills[i] = 0;
			skills[i] = skillList[i];
		}
		int[] items = new int[itemList.Count];
		for (int i = 0; i < itemList.Count; i++) {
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

		yield return 0;

		// A response level of 0 means no level-up window in CoShowResult.
		service.response.level = 0;
		TDCardData cardData = null;
		switch(TDDataManager.instance.userData.tutorialStep) {
		// The first tutorial battle rewards the five cards 11 to 15 and a level of 3, so the
		// level-up window shows 2 to 3.
		case TDTutorialStep.T02_QuestBattle_01:
			service.response.level = 3;
			service.response.getVM = 5000;
			service.response.getExp = 400;
			service.response.getEvPt = 0;

			List<TDCardData> setCardData = new List<TDCardData>();
			setCardData.Add (TDDataManager.instance.userData.GetCard (11));
			setCardData.Add (TDDataManager.instance.userData.GetCard (12));
			setCardData.Add (TDDataManager.instance.userData.GetCard (13));
			setCardData.Add (TDDataManager.instance.userData.GetCard (14));
			setCardData.Add (TDDataManager.instance.userData.GetCard (15));

			// Sized for exactly the five cards added just above.
			CardInfo[] cinfo = new CardInfo[5];

			int i = 0;
			foreach(TDCardData cData in setCardData) {
				CardInfo c = new CardInfo ();
				c.seqId      = cData.seqId;
				c.cardId     = cData.cardId;
				c.deckId     = 0;
				c.role       = cData.role;
				c.createDate = cData.createDate;
				c.level      = cData.level;
				c.hp         = cData.hp;
				c.atk        = cData.atk;
				c.normalSkId = cData.normalSkId;

				cinfo [i] = c;
				i++;
			}

			service.response.cards = cinfo;
			break;
		// The later tutorial battles each reward one card, built into the response below. Only T03
		// and T07 set a level.
		case TDTutorialStep.T03_QuestBattle_02:
			service.response.level = 2;
			service.response.getVM = 400;
			service.response.getExp = 50;
			service.response.getEvPt = 0;
			cardData = TDDataManager.instance.userData.GetCard (12);
			break;
		case TDTutorialStep.T04_QuestBattle_03:
			service.response.getVM = 1000;
			service.response.getExp = 100;
			service.response.getEvPt = 0;
			cardData = TDDataManager.instance.userData.GetCard (13);
			break;
		case TDTutorialStep.T05_QuestBattle_04:
			service.response.getVM = 1500;
			service.response.getExp = 100;
			service.response.getEvPt = 0;
			cardData = TDDataManager.instance.userData.GetCard (14);
			break;
		case TDTutorialStep.T07_QuestBattle_05:
			service.response.level = 3;
			service.response.getVM = 2000;
			service.response.getExp = 100;
			service.response.getEvPt = 0;
			cardData = TDDataManager.instance.userData.GetCard (15);
			break;
		}
		// No items are granted in the tutorial.
		service.response.getItems = new ProtocolStruct.ItemInfo[0];
		if (cardData != null)
			service.response.cards = new CardInfo[]{new CardInfo(){seqId = cardData.seqId, cardId = cardData.cardId, role = cardData.role, createDate = cardData.createDate, level = cardData.level, hp = cardData.hp, atk = cardData.atk, normalSkId = cardData.normalSkId}};

		// Hands the locally filled response to the same handler that a server reply would reach.
		OnReceiveFinishQuestProtocol (new CommonProtocolEvent(service));

	}
	
	/// <summary>
	/// Removes the finish listener and starts the result sequence with the response values.
	/// </summary>
	public void OnReceiveFinishQuestProtocol (CommonProtocolEvent prt_event) {
		TDProtocolManager.RemoveProtocolListener(gameObject);

		FinishQuestService fqs = prt_event.protocolService as FinishQuestService;
		FinishQuestService.Response response = fqs.response;
		StartCoroutine(CoShowResult(response.level, response.getExp, response.getEvPt, response.getVM, response.getLivePt, response.getFP, response.cards, response.getItems));
	}
	
	/// <summary>
	/// Endless-quest finish: on a clear it shows the win effect and waits for a key first, then
	/// sends the request with the drops and the reach value. The reply arrives in
	/// OnReceiveFinishEndlessQuestProtocol.
	/// </summary>
	private IEnumerator CoFinishEndlessQuest(ClearCode code) {
		TDQuestManager qm = TDQuestManager.instance;
		
		this.code = code;
		
		_resultWindow.nextButton.gameObject.SetActiveRecursively(true);
		
		if (code == ClearCode.Clear) {

			yield return
				effectController.SyncPlayEffect(EffectCode.Win);

			yield return StartCoroutine(CoWaitForKey());
			
			effectController.UnsyncPlayEffect(EffectCode.HideWin);

			yield return 0;
		}
		
		// The reply is delivered to the method named here on this GameObject.
		TDProtocolManager.AddProtocolListener(ProtocolId.FinishEndlessQuest, gameObject, "OnReceiveFinishEndlessQuestProtocol", 0, false);

		ProtocolService.FinishEndlessQuest service = 
			new ProtocolService.FinishEndlessQuest();
		
		service.request.clearCode = (int)code;
		service.request.clearRank = (int)CheckRank();
		service.request.reach = qm.reach;

		List<int> cardList = new List<int>();
		List<int> skillList = new List<int>();
		List<int> itemList = new List<int>();
		int vm = 0;
		int ep = 0;
		int lp = 0;
		int fp = 0;
		foreach(S201_DropItemData item in _dropItemList){
			string key = string.Empty;
			
			if(item.vm > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 1, 0);
				checkAndWritePlayerPref(key);
				vm += item.vm;
			}
			if(item.ep > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 7, 0);
				checkAndWritePlayerPref(key);
				ep += item.ep;
			}
			if(item.lp > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 8, 0);
				checkAndWritePlayerPref(key);
				lp += item.lp;
			}
			if(item.fp > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 6, 0);
				checkAndWritePlayerPref(key);
				fp += item.fp;
			}
			if(item.cardId > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 4, item.cardId);
				checkAndWritePlayerPref(key);
				cardList.Add (item.cardId);
			}
			if(item.skillId > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 5, item.skillId);
				checkAndWritePlayerPref(key);
				skillList.Add(item.skillId);
			}
			if(item.itemId > 0){
				key = TDPlayerPrefKey.AreaRewardKey(qm.stageId, qm.areaId, 2, item.itemId);
				checkAndWritePlayerPref(key);
				itemList.Add(item.itemId);
			}
		}
		int[] cards = new int[cardList.Count];
		for (int i = 0; i < cardList.Count; i++) {
			cards[i] = 0;
			cards[i] = cardList[i];
		}
		int[] skills = new int[skillList.Count];
		for (int i = 0; i < skillList.Count; i++) {
			skills[i] = 0;
			skills[i] = skillList[i];
		}
		int[] items = new int[itemList.Count];
		for (int i = 0; i < itemList.Count; i++) {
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
		
		yield return TDProtocolManager.Request (service, IndicatorPosition.Center);
	}
	
	/// <summary>
	/// Stores the endless reply in user and endless data, then shows the result only when the
	/// stored code is Clear; other codes go straight back to the area list.
	/// </summary>
	public void OnReceiveFinishEndlessQuestProtocol (CommonProtocolEvent prt_event) {

		TDProtocolManager.RemoveProtocolListener(gameObject);
		
		ProtocolService.FinishEndlessQuest fqs = prt_event.protocolService as ProtocolService.FinishEndlessQuest;
		ProtocolService.FinishEndlessQuest.Response response = fqs.response;
		
		TDUserData user = TDDataManager.instance.userData;
		user.setFinishEndlessQuestResponse(fqs);
		
		TDEndlessData endless = TDDataManager.instance.currentEndlessData;
		endless.UpdateEndlessUserInfo(response.endlessUserInfo);
		
		if (code == ClearCode.Clear) {
			StartCoroutine(CoShowResult(response.level, response.getExp, response.getEvPt, response.getVM, response.getLivePt, response.getFP, response.cards, response.getItems));
		}
		else {
			BackToAreaList();
		}
	}
	
	private ClearRank CheckRank () {
		return ClearRank.s;
	}
	
	/// <summary>
	/// Result sequence: win effect, key wait, result window, rewards, level-up (or another key
	/// wait), then the friend window or the area list. Each stage waits while a tutorial step holds
	/// StepTransition.
	/// </summary>
	private IEnumerator CoShowResult(int level, int exp, int ep, int vm, int lp, int fp, CardInfo[] cards, ProtocolStruct.ItemInfo[] getItems) {
		
		yield return
			effectController.SyncPlayEffect(EffectCode.Win);
		
		yield return StartCoroutine(CoWaitForKey());
		
		effectController.UnsyncPlayEffect(EffectCode.HideWin);
		
		yield return 0;
		
		_resultWindow.rank = CheckRank();
		
		_resultWindow.setParams(exp, ep, vm, lp, fp, cards, getItems);
		
		yield return StartCoroutine(CoShowWindow(_resultWindow, 0.5f));
		
		if (onShowResultWindow != null) {
			onShowResultWindow();
		}

		// A tutorial step can hold the sequence here to show its own guidance before the rewards.
		while (playingLocker.IsLocked(PlayingCommand.StepTransition)) {
			yield return 0;
		}
		
		yield return _resultWindow.ShowRewards();
		
		if (onShowResult != null) {
			onShowResult();
		}

		while (playingLocker.IsLocked(PlayingCommand.StepTransition)) {
			yield return 0;
		}
		
		// level is the new level; the window animates from level − 1 to level.
		int diff = level;
		if (diff > 0) {
			TDUserData user = TDDataManager.instance.userData;
			_levelupWindow.SetLevel(level - 1, level);
			yield return StartCoroutine(CoShowWindow(_levelupWindow, 0.3f));
			
			if (onShowLevelUp != null) {
				onShowLevelUp();
			}

			yield return
				_levelupWindow.ShowLevelUp ();
			yield return
				StartCoroutine (_levelupWindow.CoFadeout (0.2f));
			
			if (onHideLevelUp != null) {
				onHideLevelUp();
			}

		}
		else {
			yield return StartCoroutine(CoWaitForKey());
		}

		while (playingLocker.IsLocked(PlayingCommand.StepTransition)) {
			yield return 0;
		}
		
		bool showFriendWindow = false;
		// The first and third tutorial battles end on the friend-request window. The others go
		// back to the area list once StepTransition is free.
		switch (TDDataManager.instance.userData.tutorialStep) {
		case TDTutorialStep.T02_QuestBattle_01:
			showFriendWindow = true;
			break;
		case TDTutorialStep.T04_QuestBattle_03:
			showFriendWindow = true;
			break;
		}
		if (showFriendWindow) {

			_friendWindow.widget.SetItemContent(new TDOtherPlayerInfo(TDQuestManager.instance.guestInfo));

			Debug.Log("ShowFriendWindow");
			StartCoroutine(CoShowWindow(_friendWindow,0.5f));

			// The friend-window hook fires 0.5 s after the window starts opening, and only when
			// someone is subscribed.
			if (onShowFriendWindow != null) {
				yield return new WaitForSeconds(0.5f);
				onShowFriendWindow();
			}
		}
		else {
			Debug.Log("Back To AreaList");
			while (playingLocker.IsLocked(PlayingCommand.StepTransition)) {
				yield return 0;
			}

			BackToAreaList();
		}
	}
	
	/// <summary>
	/// Close callback of the friend window.
	/// </summary>
	private void OnCloseFriendWindow (Dialog result) {
		StartCoroutine(CoCloseFriendWindow(result));
	}

	/// <summary>
	/// YES raises onCloseFriendWindow (then waits 0.5 s) and shows a notice whose close leads to
	/// OnCloseFriendRequestResult and the area list. Any other answer returns at once. The window
	/// fades out in both cases.
	/// </summary>
	private IEnumerator CoCloseFriendWindow (Dialog result) {
		if (result == Dialog.YES) {

			if (onCloseFriendWindow != null) {
				onCloseFriendWindow();

				yield return new WaitForSeconds(0.5f);
			}
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "OnCloseFriendRequestResult", gameObject, "發送好友申請", "好友申請", false);
		}
		else {
			BackToAreaList();
		}

		yield return 0;
		
		StartCoroutine(
			_friendWindow.CoFadeout(0.2f)
			);
	}
	
	public void OnCloseFriendRequestResult () {
		BackToAreaList();
	}
	
	/// <summary>
	/// Leaves the battle: unpauses, releases every unit and tells the quest root to move on to its
	/// next phase.
	/// </summary>
	private void BackToAreaList () {
		
		this.Unpause();

		this.RemoveAllUnit();
		
		_s201_Quest.UpdatePhase();
	}
	
	#endregion
	
	#region 継続系
	
	/// <summary>
	/// Lose path: pauses, disables touch and offers a continue with the player's orb count.
	/// </summary>
	public void ShowContinue () {
		this.Pause();
		this.SetTouchEnable(false);
		TDUserData user = TDDataManager.instance.userData;
		_continueWindow.SetOrb(user.orbCnt);
		StartCoroutine(CoShowWindow(_continueWindow, 0.5f));
	}
	
	private void OnCloseContinueWindow (Dialog result) {
		StartCoroutine(CoCloseContinueWindow(result));
	}
	
	/// <summary>
	/// YES sends a continue request whose reply arrives in OnReceiveContinueProtocol; NO ends the
	/// quest as a retire.
	/// </summary>
	private IEnumerator CoCloseContinueWindow (Dialog result) {
		
		yield return
			StartCoroutine(
				_continueWindow.CoFadeout(0.2f)
				);
		
		if (result == Dialog.YES) {
			
			TDProtocolManager.AddProtocolListener(ProtocolId.ContinueQuest, gameObject, "OnReceiveContinueProtocol", 0, false);
			
			ProtocolService.ContinueQuestService service = 
				new ProtocolService.ContinueQuestService();
			
			yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
		}
		else {
			
			ShowGameOver(ClearCode.Retire);
		}
	}
	
	/// <summary>
	/// Continue granted: stores the new orb count, pushes every enemy back by the quest's continue
	/// range, lets the quest manager restore the player, then resumes play.
	/// </summary>
	public void OnReceiveContinueProtocol (CommonProtocolEvent prt_event) {
		TDQuestManager qm = TDQuestManager.instance;
		
		TDProtocolManager.RemoveProtocolListener(gameObject);
		
		ProtocolService.ContinueQuestService cqs = prt_event.protocolService as ProtocolService.ContinueQuestService;
		
		TDUserData user = TDDataManager.instance.userData;
		user.orbCnt = cqs.response.orb;
		
		// A range of 0 or less skips the push.
		if (qm.continueKnockBackRange > 0) {
			Debug.Log("KnockbackRange : " + qm.continueKnockBackRange);
			
			foreach (BaseUnitBehaviour ba in _unitAllList) {
				if (!ba.IsPlayerSide()) {
					TargetKnockback(ba, qm.continueKnockBackRange);
				}
			}
		} else {
			Debug.Log("KnockbackRange is Under 0 : " + qm.continueKnockBackRange);
		}
		TDQuestManager.instance.DoContinue();
		
		SetTouchEnable(true);
		Unpause();
	}
	#endregion
	
	#region 共通系
	
	/// <summary>
	/// Pause is a shared static flag in S201_QuestUtil read by PlayingUpdate and the drop
	/// coroutines. Pausing also hides the battle buttons and unpausing shows them.
	/// </summary>
	public void Pause () {
		S201_QuestUtil.PauseGame();
		Tutorial_QuestBattle_UIRoot_Quest.instance.setButtonActive(false);
	}
	
	public void Unpause () {
		Tutorial_QuestBattle_UIRoot_Quest.instance.setButtonActive(true);
		S201_QuestUtil.UnPauseGame();
	}
	
	public Vector3 touchEventToWorldPosition (CommonTouchEvent e) {
		Camera c = e.commonTouch.viewCamera;
		return c.ScreenToWorldPoint((Vector3)e.touchPoint);
	}
	
	/// <summary>
	/// Gives every tweener on the window the requested duration, starts a 0.5 s fade-in, activates
	/// the window and waits the duration.
	/// </summary>
	private IEnumerator CoShowWindow (FadeWindow window, float duration) {
		
		UITweener[] tweens =
			window.gameObject.GetComponents<UITweener>();
		foreach (UITweener tween in tweens) {
			tween.duration = duration;
			tween.enabled = true;
		}
		
		StartCoroutine(window.CoFadein(0.5f));
		window.gameObject.SetActiveRecursively(true);
		
		yield return new WaitForSeconds (duration);
	}
	
	/// <summary>
	/// Releases every unit directly, with no Down animation and no kill or death counting. Both
	/// lists are empty afterwards.
	/// </summary>
	private void RemoveAllUnit () {
		
		foreach(BaseUnitBehaviour unit in _unitAllList){
			if (unit.IsPlayerSide()) {
				_unitPlayerList.Remove(unit);
			}
			TDUnitManager.instance.unsetUnit(unit.gameObject);
		}
		_unitAllList.Clear();
	}
	
	/// <summary>
	/// Toggles the manual pause, together with touch, leader skill, speed button and the button
	/// sprite. isPause on the quest UI is the single source of the toggle state.
	/// </summary>
	private void OnTapPauseButton()
	{
		if (!Tutorial_QuestBattle_UIRoot_Quest.instance.isPause) {
			SetTouchEnable(false);
			S201_QuestUtil.PauseGame();
			Tutorial_QuestBattle_UIRoot_Quest.instance.SetLeaderSkillEnable(false);
			Tutorial_QuestBattle_UIRoot_Quest.instance.isPause = true;
			Tutorial_QuestBattle_UIRoot_Quest.instance.speedUpButton.isEnabled = false;
			Tutorial_QuestBattle_UIRoot_Quest.instance.pauseBackground.spriteName = "btl_right_botom_play";
		}
		else {
			SetTouchEnable(true);
			S201_QuestUtil.UnPauseGame();
			Tutorial_QuestBattle_UIRoot_Quest.instance.SetLeaderSkillEnable(true);
			Tutorial_QuestBattle_UIRoot_Quest.instance.isPause = false;
			Tutorial_QuestBattle_UIRoot_Quest.instance.speedUpButton.isEnabled = true;
			Tutorial_QuestBattle_UIRoot_Quest.instance.pauseBackground.spriteName = "btl_right_botom_stp";
		}
	}
	#endregion
	
	#region セッター

	/// <summary>
	/// Sets the OnDropCard gate, card touch and touch on every unit together. isBlackout is
	/// accepted but not read here.
	/// </summary>
	private void SetTouchEnable (bool value, bool isBlackout = true) {
		this.touchEnable = value;
		Tutorial_QuestBattle_UIRoot_Quest.instance.setCardTouchEnable(value);
		
		if (_unitAllList != null) {
			foreach (BaseUnitBehaviour unit in _unitAllList) {
				unit.unit.touchEnabled = value;
			}
		}
	}
	#endregion
	#region 倍速ボタンイベント処理系
	/// <summary>
	/// The speed button speeds the whole game up while held and restores normal speed on release.
	/// </summary>
	private void OnPressSpeedButton()
	{
		SetTimeScale (speedUpSpeed);
		_isSpeedUp = true;
	}
	
	private void OnReleaseSpeedButton()
	{
		SetTimeScale (1f);
		_isSpeedUp = false;
	}
	
	private void SetTimeScale(float t)
	{
		UISprite toggleSprite =
			Tutorial_QuestBattle_UIRoot_Quest.instance.speedUpButton.tweenTarget.GetComponent<UISprite>();
		
		Time.timeScale = t;
	}
	
	private void ResetTimeScale() {
		float t = _isSpeedUp ? speedUpSpeed : 1f;
		SetTimeScale (1f);	// 1fにしながら応急処置を続ける
	}
	#endregion
	#region メニューイベント処理系
	/// <summary>
	/// Opens the option menu paused and with touch off. Option buttons stay disabled until the open
	/// animation ends in onShowMenu.
	/// </summary>
	private void OnTapMenuButton()
	{
		this.Pause ();

		this.SetTouchEnable(false);
		_option.buttonEnable = false;
		ActiveAnimation anim =
			_option.ShowOption ();
		anim.onFinished = onShowMenu;
	}
	
	private void OnTapMenuClose()
	{
		_option.buttonEnable = false;

		ActiveAnimation anim =
			_option.HideOption();
		anim.onFinished = onHideMenu;
	}

	private void onShowMenu (ActiveAnimation anim) {
		_option.buttonEnable = true;
	}

	private void onClosedMenu () {
		SetTouchEnable (true);
		Unpause ();
	}

	/// <summary>
	/// After the menu closes, play resumes 0.5 s later unless the manual pause is on; in that case
	/// only the menu and pause buttons are re-enabled and the game stays paused.
	/// </summary>
	private void onHideMenu (ActiveAnimation anime) {

		if (!Tutorial_QuestBattle_UIRoot_Quest.instance.isPause) {
			Invoke ("onClosedMenu", 0.5f);
		}
		else {
			Tutorial_QuestBattle_UIRoot_Quest.instance.menuButton.isEnabled = true;
			Tutorial_QuestBattle_UIRoot_Quest.instance.pauseButton.isEnabled = true;
		}
	}
	
	/// <summary>
	/// Retire asks for confirmation first. On YES the menu is hidden and its hide animation ends in
	/// a game over with Retire.
	/// </summary>
	private void OnTapMenuRetire()
	{
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.ConfirmDialog, "onCloseRetireConfirm", gameObject, "若是退出，將無法獲得物品。\n確定退出嗎？", "退出任務", true);
		
	}
	
	private void onCloseRetireConfirm(Dialog dialog)
	{
		if (dialog == Dialog.YES) {
			ActiveAnimation anim =
				_option.HideOption();
			anim.onFinished = onRetire;
		}
	}
	
	private void onRetire (ActiveAnimation anime) {
		ShowGameOver(ClearCode.Retire);
	}
	
	#endregion
	
	/// <summary>
	/// Counts enemies currently registered on the field; units without data are not counted.
	/// </summary>
	public int fieldEnemyCount () {
		int c = 0;
		foreach (BaseUnitBehaviour ba in _unitAllList) {
			if (ba.unitData != null && !ba.IsPlayerSide()) {
				c++;
			}
		}
		return c;
	}
	
	/// <summary>
	/// Sub-phases of the main phase: None before start, WaitFirstSummon until the first unit is
	/// placed, Playing during the battle, Result after a win.
	/// </summary>
	private enum PlayingPhase {
		None = 0,
		WaitFirstSummon,
		Playing,
		Result,
		End,
	}

	/// <summary>
	/// Commands a tutorial step can lock through playingLocker, each checked where that action
	/// happens: card drag, unit drag, ally and enemy attacks, area events, clock advance and
	/// transitions between result stages.
	/// </summary>
	public enum PlayingCommand {
		None = 0,
		DragCard,
		DragUnit,
		AllyAttack,
		EnemyAttack,
		EnemyMove,
		ExecuteAreaEvent,
		UpdateTime,
		StepTransition,
	}
}
