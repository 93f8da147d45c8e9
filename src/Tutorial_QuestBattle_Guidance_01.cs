/*
 * Scripts the first quest-battle tutorial as a chain of phase events and coroutines that run on
 * the controller. OnInitializeGuidance blocks grid cells, subscribes the handlers and turns off
 * normal and leader skills. The DealCard prestart phase starts CoDescription1, the first enemy
 * summon starts CoDescription2, the first unit attack starts CoDescription3, and five distinct
 * summoned attack types start CoDescription4, the leader-skill lesson. Result, level-up and
 * friend-window events then show messages while StepTransition stays locked until a tap. Each
 * stage relies on the locks the previous stage left set.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_QuestBattle_Guidance_01 : Tutorial_QuestBattle_Guidance {
	#region 
	[SerializeField] private S201_ResultWindow _result;
	[SerializeField] private Tutorial_QuestBattle_FriendWindow _friend;
	[SerializeField] private Tutorial_QuestBattle_FirstSummonArrow _firstArrow;
	[SerializeField] private GameObject rewardList;

	#endregion

	#region 変数

	/// <summary>
	/// Enemy count at which OnPlay_SummonEnemy unsubscribes itself.
	/// </summary>
	private static int ProgressNumEnemies = 4;

	private int _numSummonedEnemies;
	/// <summary>
	/// Distinct attack types the player has summoned; reaching five of them ends the summon
	/// practice in CoAfterSummonAlly.
	/// </summary>
	private List<AtkType> _summonedType = new List<AtkType>();
	/// <summary>
	/// Makes sure CoDescription2 starts only on the first enemy summon.
	/// </summary>
	private bool _firstSummon = true;
	private S201_WarningBehaviour _warnView;
	/// <summary>
	/// Attack type whose explanation voice last started, so dragging the same type again replays
	/// nothing; it is reset to AtkType.None after each summon.
	/// </summary>
	private AtkType _currentDescriptingType;
	/// <summary>
	/// Set by the onUseLeaderSkill event; CoDescription4 waits on it before finishing.
	/// </summary>
	bool _isLeaderSkillUsed;
	
	#endregion

	#region メソッド

	protected override void OnInitializeGuidance() {
		// Flat x,y pairs covering 36 cells: rows 4, 3, 1 and 0 are blocked, which leaves only row
		// 2 open.
		questPhase003.SetBlockGrids(new int[] {0,4, 1,4, 2,4, 3,4, 4,4, 5,4, 6,4, 7,4, 8,4,
			0,3, 1,3, 2,3, 3,3, 4,3, 5,3, 6,3, 7,3, 8,3,
			0,1, 1,1, 2,1, 3,1, 4,1, 5,1, 6,1, 7,1, 8,1,
			0,0, 1,0, 2,0, 3,0, 4,0, 5,0, 6,0, 7,0, 8,0});

		questPhase003.onUseLeaderSkill += OnPlay_UseLeaderSkill;
		controller.questPhase003.onHideLevelUp += OnPlay_HideLevelUp;
		questPhase003.onShowResultWindow += OnShowResultWindow;
		questPhase003.onShowResult += OnShowResult;
		questPhase003.onShowLevelUp += OnShowLevelUp;
		questPhase003.onShowFriendWindow += OnPlay_ShowFriendWindow;
		questPhase003.onCloseFriendWindow += OnCloseFriendWindow;
		questPhase002.onFinishPhase += OnPreStart_FinishPhase;
		questPhase003.isEnableNormalSkill = false;
		// The leader skill starts marked as used and disabled; CoDescription4 changes these flags
		// when it teaches the skill.
		TDQuestManager.instance.userData.isLeaderSkillUsed = true; 
		Tutorial_QuestBattle_UIRoot_Quest.instance.isEnabledLeaderSkill = false;
		Tutorial_QuestBattle_UIRoot_Quest.instance.SetLeaderSkillEnable(false);
	}
	

	private void OnPreStart_FinishPhase(Tutorial_QuestBattle_P002_PreStart.PrestartPhase phase) {
		// Only the DealCard phase starts guidance; other phases fall through.
		switch (phase) {
		case Tutorial_QuestBattle_P002_PreStart.PrestartPhase.DealCard:
			StartCoroutine(CoDescription1());
			break;
		}
	}

	#region 開始直後
	/// <summary>
	/// Opening lesson: holds the prestart phase, goes through four message blocks with arrow marks
	/// and a warning area, then hands control to the player with only the leader card usable.
	/// </summary>
	private IEnumerator CoDescription1() {
		questPhase003.time = 1f;
		touchableCard = false;
		// Prestart updates stay held while the opening messages play and are released after the
		// warning explanation.
		questPhase002.updateLocker.Lock();

		{
			yield return naviMessage.Move(NaviCharacter.Position.Top, NaviCharacter.Position.TopOut);
			yield return naviMessage.TalkMessageWaitTap(11924);
		}
		{
			naviArrow.ShowArrow();
			naviArrow.chaseTarget = null;
			naviArrow.transform.localScale = new Vector3(0.7f, 0.7f, 1);
			naviArrow.mode = NaviArrow.Mode.From;
			naviArrow.MarkObject(new Vector2(110, 290), 90, 0);
			
			// ガイダンス
			yield return naviMessage.TalkMessageWaitTap(11925);
			// マーキング消去
			naviArrow.HideArrow(false);
		}
		{
			yield return naviMessage.Move(NaviCharacter.Position.Center, NaviCharacter.Position.None);
	
			naviArrow.ShowArrow();
			naviArrow.transform.localScale = new Vector3(0.9f, 0.9f, 1);
			naviArrow.arrowSize = 100;
			naviArrow.MarkObject(new Vector2(210, -70), 180, 0);
	
			yield return naviMessage.TalkMessageWaitTap(11926);
			// マーキング消去
			naviArrow.HideArrow(false);
		}
		{
			yield return naviMessage.Move(NaviCharacter.Position.Top, NaviCharacter.Position.None);
			S201_AreaEvenDetail_Warning warn = new S201_AreaEvenDetail_Warning(2, 0, 1, 1, 0.5f);
			_warnView = Tutorial_QuestBattle_Area.instance.DrawWarning(warn);
	
			// ガイダンス
			yield return naviMessage.TalkMessageWaitTap(11927);
			yield return naviMessage.TalkMessageWaitTap(11938);
		}
		questPhase002.updateLocker.Unlock();
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime);
		// With touchableCard off, only the leader card is made touchable and shown untinted here.
		leaderCard.touchEnabled = true;
		leaderCard.textureSprite.renderer.material.color = Color.white;
		questPhase003.playingLocker.Unlock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime);
		// Area events are allowed to run, while dragging units stays locked.
		questPhase003.playingLocker.Unlock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.ExecuteAreaEvent);
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.DragUnit);
		// Subscribed only after the intro, so enemies summoned earlier are not counted.
		questPhase003.onSummonEnemy += OnPlay_SummonEnemy;
	}

	void HandleFingerGesturesOnTap (Vector2 fingerPos)
	{
	}

	private void OnPlay_SummonEnemy(BaseUnitBehaviour unitBehavior) {
		_numSummonedEnemies++;
		if (_numSummonedEnemies == 1) {
			// 初めて敵が出現したとき
		} else if (_numSummonedEnemies == ProgressNumEnemies) {
			questPhase003.onSummonEnemy -= OnPlay_SummonEnemy;
		}
		// Every counted summon locks enemy attacks, until CoDescription4 unlocks them.
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyAttack);
		if (_firstSummon) {
			_firstSummon = false;
			StartCoroutine(CoDescription2());
		}
	}

	private IEnumerator CoDescription2() {
		BaseUnitBehaviour allyUnit = questPhase003.unitPlayerList[0];
		// Time, enemy attack, enemy movement and phase updates are all held while message 11928
		// plays; updates are released once the new grid block is set.
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime);
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyAttack);
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyMove);
		questPhase003.updateLocker.Lock();

		{
			// ガイダンス
			yield return naviMessage.TalkMessageWaitTap(11928);
			yield return naviMessage.Move(NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
			naviMessage.ClearMessae();
			questPhase003.ClearBlockGrids();
			// Blocks 33 cells: rows 4 to 2 in full and columns 6 to 8 of rows 1 and 0, so only
			// columns 0 to 5 of the two lowest rows stay open.
			questPhase003.SetBlockGrids(new int[] {0,4, 1,4, 2,4, 3,4, 4,4, 5,4, 6,4, 7,4, 8,4,
				0,3, 1,3, 2,3, 3,3, 4,3, 5,3, 6,3, 7,3, 8,3, 
				0,2, 1,2, 2,2, 3,2, 4,2, 5,2, 6,2, 7,2, 8,2,
				6,1, 7,1, 8,1,
				6,0, 7,0, 8,0});
			questPhase003.updateLocker.Unlock();
		}

		// ユニットが攻撃されるまで待つ
		questPhase003.onUnitAttacked += OnPlay_UnitAttacked;
	}

	private void OnPlay_UnitAttacked(BaseUnitBehaviour attacker, BaseUnitBehaviour target) {
		// Unsubscribed first, so only the first attack starts CoDescription3.
		questPhase003.onUnitAttacked -= OnPlay_UnitAttacked;
		StartCoroutine(CoDescription3());
	}

	private IEnumerator CoDescription3() {
		yield return new WaitForSeconds(1.0f);
		{
			yield return naviMessage.Move(NaviCharacter.Position.Top, NaviCharacter.Position.None);
			yield return naviMessage.TalkMessageWaitTap(11929);
			yield return naviMessage.TalkMessageWaitTap(11936);

			touchableCard = true;

			// The summon arrow and the summon-battle start are no longer automatic;
			// CoAfterSummonAlly shows and hides the arrow itself.
			questPhase003.autoHideSummonArrow = false;
			questPhase003.autoInitializeSummonBattle = false;
			questPhase003.onDragCard += OnPlay_DragCard;
			questPhase003.onSummonAlly += OnPlay_SummonAlly;

			// A 0.01-second tween effectively snaps the arrow to (-90, -235).
			TweenPosition tw = TweenPosition.Begin(questPhase003.firstSummonArrow.gameObject, 0.01f, new Vector3(-90, -235, 0));
			questPhase003.firstSummonArrow.gameObject.SetActiveRecursively(true);


			questPhase002.updateLocker.Unlock();
		}
	}

	private void OnPlay_DragCard(Card card) {
		// Explains a type only if it is not yet summoned and not already being explained; dragging
		// an unsummoned Near-category card twice plays voice 10305 once.
		if (!_summonedType.Contains(card.unitData.atkType) && _currentDescriptingType != card.unitData.atkType) {
			_currentDescriptingType = card.unitData.atkType;


			int voiceNo = 0;
			AtkTypeDetail at = TDCardUtility.GetAtkTypeDetail(card.unitData.atkType);
			switch (at.category) {
			case AtkTypeCategory.Near:voiceNo = 10305;break;
			case AtkTypeCategory.Pierce:voiceNo = 10306;break;
			case AtkTypeCategory.Wide:voiceNo = 10307;break;
			case AtkTypeCategory.Range:voiceNo = 10308;break;
			case AtkTypeCategory.Heal:voiceNo = 10309;break;
			}
			// Categories outside the five cases leave voiceNo at 0, so nothing plays.
			if (voiceNo > 0) {
				StartCoroutine(CoAfterDragCard(voiceNo));
			}
		}
	}

	private IEnumerator CoAfterDragCard(int voiceNo) {
		yield return naviMessage.TalkMessageWaitTap(voiceNo);
	}

	private void OnPlay_SummonAlly(BaseUnitBehaviour unit) {
		Tutorial_QuestBattle_UIRoot_Quest.instance.UpdateSliderToSetStatus(TDQuestManager.instance.userData, false, 99);
		StartCoroutine(CoAfterSummonAlly(unit));
	}

	/// <summary>
	/// Yields one frame before recording the summoned unit's attack type.
	/// </summary>
	private IEnumerator CoAfterSummonAlly(BaseUnitBehaviour unit) {
		yield return 0;
		if (!_summonedType.Contains(unit.unitData.atkType)) {
			_summonedType.Add(unit.unitData.atkType);
		}
		// Five distinct types reached: the arrow and the drag explanations stop, cards are
		// re-enabled and CoDescription4 begins.
		if (_summonedType.Count >= 5) {
			touchableCard = false;
			questPhase003.firstSummonArrow.gameObject.SetActiveRecursively(false);
			questPhase003.onDragCard -= OnPlay_DragCard;
			
			touchableCard = true;
			questPhase003.updateLocker.Unlock();

			StartCoroutine(CoDescription4());
		} else {
			touchableCard = false;
			questPhase003.firstSummonArrow.gameObject.SetActiveRecursively(false);
			// Waits until the current message was tapped and no voice is playing, then 0.2 seconds
			// more, before showing the arrow again at a 30-degree tilt.
			while (true) {
				if (naviMessage.isTapped && TDSoundManager.Instance.isVoicePlaying == false)
					break;
				yield return 0;
			}
			yield return new WaitForSeconds(0.2f);
			questPhase003.firstSummonArrow.gameObject.SetActiveRecursively(true);
			questPhase003.firstSummonArrow.rotZ = 30f;
			touchableCard = true;
			// touchableCard was just set on, so this disables and grays the types already
			// summoned, which leaves only new types touchable.
			SetTouchableAtkType(_summonedType, false);
			_currentDescriptingType = AtkType.None;
			naviMessage.TalkMessageNoVoice(10204);
		}
	}

	private IEnumerator CoStartBattle() {
		questPhase003.ClearBlockGrids();

		questPhase003.firstSummonArrow.gameObject.SetActiveRecursively(false);
		questPhase003.playingLocker.Unlock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime);
		questPhase003.StartCoroutine(questPhase003.InitializeSummonButtle());
		yield return 0;
		questPhase003.Unpause();
		questPhase003.isEnergyFlux = false;
		yield return naviMessage.WaitTalking();
	}
	#endregion

	#region リーダースキルガイダンス
	private IEnumerator CoDescription4() {
		questPhase003.playingLocker.Unlock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime);
		// Blocks all 45 cells.
		questPhase003.SetBlockGrids(new int[] {0,4, 1,4, 2,4, 3,4, 4,4, 5,4, 6,4, 7,4, 8,4,
			0,3, 1,3, 2,3, 3,3, 4,3, 5,3, 6,3, 7,3, 8,3,
			0,2, 1,2, 2,2, 3,2, 4,2, 5,2, 6,2, 7,2, 8,2,
			0,1, 1,1, 2,1, 3,1, 4,1, 5,1, 6,1, 7,1, 8,1,
			0,0, 1,0, 2,0, 3,0, 4,0, 5,0, 6,0, 7,0, 8,0});

		touchableCard = false;
		// Waits until at least one enemy is on the field.
		while (questPhase003.fieldEnemyCount() < 1) {
			yield return 0;
		}

		BaseUnitBehaviour leaderUnit = null;
		foreach (BaseUnitBehaviour unit in questPhase003.unitPlayerList) {
			if (unit.unitData.IsLeader){
				leaderUnit = unit;
				break;
			}
		}

		questPhase003.isEnableNormalSkill = true;
		// Sets the leader's skill counter one above its skill speed, then polls each frame until
		// IsSkillReady reports true.
		leaderUnit.unitData.skCount = leaderUnit.unitData.skSpeed + 1;
		((MonoBehaviour)leaderUnit).enabled = true;
		while (!leaderUnit.IsSkillReady()) {
			yield return 0;
		}

		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.AllyAttack);
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyAttack);
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime);
		questPhase003.updateLocker.Lock();
		naviArrow.ShowArrow();
		naviArrow.transform.localScale = Vector3.one;
		Vector2 cursorPos = Vector2.zero;
		// Arrow x follows the leader's grid column: column 1 gives -500, and column 3 gives -500 +
		// 2 * 87.5 = -325.
		cursorPos.x = -500 + (leaderUnit.gridPosition.x - 1) * 87.5f;
		cursorPos.y = 60;
		naviArrow.MarkObject(cursorPos, -90, 0);

		// ガイダンス
		{
			yield return naviMessage.TalkMessageWaitTap(11930);
			questPhase003.updateLocker.Unlock();

			// Polls until the skill is no longer ready, which ends this step of the lesson.
			while (leaderUnit.IsSkillReady()) {
				yield return 0;
			}
			naviArrow.HideArrow(true);

			yield return naviMessage.Move(NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
			naviMessage.ClearMessae();
			questPhase003.ClearBlockGrids();

			((MonoBehaviour)leaderUnit).enabled = true;
		}

		questPhase003.playingLocker.Unlock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyAttack);
		questPhase003.playingLocker.Unlock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime);
		questPhase003.playingLocker.Unlock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyMove);

		// The next part waits until five enemies are on the field.
		while (questPhase003.fieldEnemyCount() < 5) {
			yield return 0;
		}

		Tutorial_QuestBattle_UIRoot_Quest.instance.SetLeaderSkillEnable(true);
		touchableCard = false;
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.AllyAttack);
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyAttack);
		// Every player unit is stopped and its card made undraggable while the leader-skill button
		// is explained.
		foreach (BaseUnitBehaviour unit in questPhase003.unitPlayerList) {
			((MonoBehaviour)unit).enabled = false;
			unit.card.dragable = false;
		}

		yield return naviMessage.Move(NaviCharacter.Position.Top, NaviCharacter.Position.None);
		yield return naviMessage.TalkMessageWaitTap(10601);

		naviArrow.ResetParamaters();
		naviArrow.arrowSize = 100;
		naviArrow.mode = NaviArrow.Mode.To;
		naviArrow.far = 50;
		naviArrow.rotZ = 180;
		naviArrow.MarkObject(new Vector2(-380, -170), 180, 30);
		naviArrow.ShowArrow();
		yield return naviMessage.TalkMessageWaitTap(11931);
		
		// The used flag is cleared around enabling the button, set again while message 11937
		// plays, then cleared for good; the loop below ends only when onUseLeaderSkill fires.
		TDQuestManager.instance.userData.isLeaderSkillUsed = false;
		Tutorial_QuestBattle_UIRoot_Quest.instance.isEnabledLeaderSkill = true;
		Tutorial_QuestBattle_UIRoot_Quest.instance.SetLeaderSkillEnable(true);
		TDQuestManager.instance.userData.isLeaderSkillUsed = true;
		yield return naviMessage.TalkMessageWaitTap(11937);
		TDQuestManager.instance.userData.isLeaderSkillUsed = false;
		while (!_isLeaderSkillUsed) {
			yield return 0;
		}
		naviArrow.HideArrow(false);
		yield return naviMessage.Move(NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
	}

	private void OnPlay_UseLeaderSkill() {
		_isLeaderSkillUsed = true;
	}
	#endregion

	#region 終了
	public void OnUIButtonTap() {
	}

	private void OnShowResultWindow() {
		StartCoroutine(CoDescription5());
	}

	private void OnShowResult() {
	}

	private IEnumerator CoDescription5() {
		// StepTransition stays locked until the result message is tapped.
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.StepTransition);
		naviMessage.ClearMessae();
		yield return naviMessage.Move(NaviCharacter.Position.Center, NaviCharacter.Position.BottomOut);
		yield return naviMessage.TalkMessageWaitTap(11932);
		questPhase003.playingLocker.Unlock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.StepTransition);
		yield return naviMessage.Move(NaviCharacter.Position.BottomOut, NaviCharacter.Position.None);
	}

	private void OnShowLevelUp() {
		StartCoroutine(CoDescription6());
	}

	private IEnumerator CoDescription6() {
		naviMessage.ClearMessae();
		yield return naviMessage.Move(NaviCharacter.Position.Bottom, NaviCharacter.Position.BottomOut);
		yield return naviMessage.TalkMessageWaitTap(11934);
	}

	private void OnPlay_HideLevelUp() {
		// Locked in the handler itself, before the coroutine's first frame, so the transition is
		// held at once.
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.StepTransition);
		StartCoroutine(CoDescription7());
	}

	private IEnumerator CoDescription7() {
		yield return naviMessage.Move(NaviCharacter.Position.Center, NaviCharacter.Position.None);
		yield return naviMessage.TalkMessageWaitTap(11933);
		questPhase003.playingLocker.Unlock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.StepTransition);
	}

	private void OnPlay_ShowFriendWindow() {
		questPhase003.playingLocker.Lock(Tutorial_QuestBattle_P003_Playing.PlayingCommand.StepTransition);
		StartCoroutine(CoDescription8());
	}
	

	private IEnumerator CoDescription8() {
		// Both buttons are off during the message; only Yes is re-enabled and pointed at by the
		// arrow.
		questPhase003.friendWindow.noButton.isEnabled = false;
		questPhase003.friendWindow.yesButton.isEnabled = false;
		yield return naviMessage.Move(NaviCharacter.Position.Bottom, NaviCharacter.Position.None);
		yield return naviMessage.TalkMessageWaitTap(11935);
		questPhase003.friendWindow.yesButton.isEnabled = true;

		// The arrow is reset, then made to follow the Yes button's transform at a distance of 80
		// with a -90 rotation.
		naviArrow.ResetParamaters();
		naviArrow.chaseTarget = questPhase003.friendWindow.yesButton.transform;
		naviArrow.rotZ = -90;
		naviArrow.far = 80;
		naviArrow.offset = (Vector3)new Vector3(-10, 0, 0);
		naviArrow.ShowArrow();
	}

	private void OnCloseFriendWindow() {
		// Ends the friend-window guidance by hiding the message and the arrow.
		naviMessage.Hide();
		naviArrow.HideArrow(false);
	}
	#endregion
	#endregion
}
