/*
 * Runs the fourth tutorial lesson, which introduces skills. After the hand is dealt,
 * CoDescription1 marks square 7,2 and lets the player summon only the leader card. That summon
 * starts CoDescription2, which forces the leader skill ready, freezes combat until it is used, and
 * then lets play run until four enemies have been counted. Then units are frozen again, the game
 * is paused, the leader-skill gauge is enabled, and play resumes once the leader skill has been
 * used. OnSummonEnemy supplies the enemy count, and OnPlay_UseLeaderSkill hides the arrow and
 * message.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// チュートリアル戦闘ガイダンスその４. <br />
/// スキルゲージの説明.
/// </summary>
public class Tutorial_QuestBattle_Guidance_04 : Tutorial_QuestBattle_Guidance
{
	/// <summary>
	/// 初期化処理. <br />
	/// オーバーライドして初期化処理を実装して下さい.
	/// </summary>
	protected override void OnInitializeGuidance ()
	{
		// マス指定
		questPhase003.SetBlockGrids(new int[]{
			0,4,	1,4,	2,4,	3,4,	4,4,	5,4,	6,4,	7,4,	8,4,
			0,3,	1,3,	2,3,	3,3,	4,3,	5,3,	6,3,	7,3,	8,3,
			0,2,	1,2,	2,2,	3,2,	4,2,	5,2,	6,2,			8,2,
			0,1,	1,1,	2,1,	3,1,	4,1,	5,1,	6,1,	7,1,	8,1,
			0,0,	1,0,	2,0,	3,0,	4,0,	5,0,	6,0,	7,0,	8,0,
		});
		
		
		// 準備フェーズの終了.
		questPhase002.onFinishPhase
			+= new System.Action<Tutorial_QuestBattle_P002_PreStart.PrestartPhase>(OnPreStart_FinishPhase);
		
		
		// ★一時的設定.
		questPhase003.isEnableNormalSkill = true;
	}
	
	
	
	//===========================================================================
	#region -- 準備フェーズ --
	//===========================================================================
	/// <summary>
	/// 準備フェーズが終了.
	/// </summary>
	void OnPreStart_FinishPhase(Tutorial_QuestBattle_P002_PreStart.PrestartPhase phase)
	{
		switch (phase) {
		// 手札が配られ終わったら
		case Tutorial_QuestBattle_P002_PreStart.PrestartPhase.DealCard:
			StartCoroutine(CoDescription1());
			break;
		}
	}
	
	
	
	/// <summary>
	/// 説明１
	/// </summary>
	IEnumerator CoDescription1()
	{
		touchableCard = false;
		questPhase002.updateLocker.Lock();
		
		yield return naviMessage.Move(NaviCharacter.Position.Top, NaviCharacter.Position.TopOut);
		yield return naviMessage.TalkMessage(10204);
		yield return naviMessage.TalkMessage(10205);
		yield return naviMessage.TalkMessage(10206);
		// The exit move is not awaited. The notice square set next, 7,2, is the one cell left out
		// of the blocked grid list in OnInitializeGuidance.
		naviMessage.Move(NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
		
		// マスを指定する.
		questPhase003.SetNoticeGrids(new int[]{
			7,2,
		});
		
		// 矢印の準備.
		TDQuestManager.instance.userData.isLeaderSkillUsed = true;
		// isLeaderSkillUsed is set true before the arrow appears; CoDescription2 later sets it
		// false and waits for it to become true again.
		naviArrow.ShowArrow();
		
		naviArrow.arrowSize = 50.0f;
		naviArrow.mode = NaviArrow.Mode.To;
		naviArrow.MarkObject(new UnityEngine.Vector2(248.0f, 30.0f), 0.0f, 30.0f);
		
		yield return new WaitForSeconds(1.0f);
		
		questPhase002.updateLocker.Unlock();
		
		// ユニットが召喚されたら.
		questPhase003.onSummonAlly += OnSummonAlly;
		
		questPhase003.firstSummonArrow.rotZ = 32.0f;
		questPhase003.firstSummonArrow.MarkFrom(leaderCard.transform.position);
		
		// Only the leader card is enabled here; touchableCard stays false from the start of this
		// coroutine.
		leaderCard.touchEnabled = true;
		leaderCard.textureSprite.renderer.material.color = UnityEngine.Color.white;
	}
	
	
	
	/// <summary>
	/// ユニットを召喚したら.
	/// </summary>
	void OnSummonAlly(BaseUnitBehaviour unit)
	{
		// マスのハイライト解除.
		questPhase003.ClearNoticeGrids();
		
		// リスナーを解除.
		questPhase003.onSummonAlly -= OnSummonAlly;
		
		naviArrow.HideArrow(false);
		questPhase003.time = 1.0f;
		
		// These listeners are attached before CoDescription2 starts, so OnSummonEnemy counts enemy
		// summons from this point.
		questPhase003.onUseLeaderSkill += OnPlay_UseLeaderSkill;
		questPhase003.onSummonEnemy += OnSummonEnemy;
		
		touchableCard = false;
		
		StartCoroutine(CoDescription2());
	}
	
	/// <summary>
	/// リーダーゲージを使用したら.
	/// </summary>
	void OnPlay_UseLeaderSkill()
	{
		// The handler runs once because it unsubscribes itself before hiding the arrow and the
		// navigator message.
		questPhase003.onUseLeaderSkill -= OnPlay_UseLeaderSkill;
		
		naviArrow.HideArrow(false);
		naviMessage.Hide();
	}
	
	#endregion
	
	
	//===========================================================================
	#region -- プレイフェーズ --
	//===========================================================================
	/// <summary>
	/// 敵召喚数.
	/// </summary>
	int _numSummonedEnemies = 0;
	
	// 説明２はスキルが使えるようになるまで続ける.
	static int ProgressNumEnemies	= 4;
	
	
	/// <summary>
	/// 説明２.
	/// </summary>
	IEnumerator CoDescription2()
	{
		// リーダーユニットを取得.
		BaseUnitBehaviour leaderUnit = null;
		// Takes the first unit in unitPlayerList whose data is flagged as leader.
		foreach (BaseUnitBehaviour unit in questPhase003.unitPlayerList) {
			if (unit.unitData.IsLeader) {
				leaderUnit = unit;
				break;
			}
		}
		
		naviMessage.ClearMessae();
		
		// ★一時的 リーダースキルを遠隔攻撃に.
		questPhase003.isEnableNormalSkill = true;
		// skCount is set one above skSpeed, and the loop below polls IsSkillReady each frame until
		// the leader skill reports ready.
		leaderUnit.unitData.skCount = leaderUnit.unitData.skSpeed + 1.0f;
		leaderUnit.enabled = true;
		
		// リーダースキルが使用できるようになるまで待つ.
		while (!leaderUnit.IsSkillReady()) {
			yield return 0;
		}
		
		// 時間を止める.
		questPhase003.playingLocker.Lock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.AllyAttack, true
		);
		questPhase003.playingLocker.Lock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyAttack, true
		);
		questPhase003.playingLocker.Lock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime, true
		);
		touchableCard = false;
		
		naviMessage.ClearMessae();
		yield return naviMessage.Move(NaviCharacter.Position.Top, NaviCharacter.Position.None);
		yield return naviMessage.TalkMessage(10701);
		yield return naviMessage.TalkMessage(10702);
		yield return naviMessage.TalkMessage(10703);
		
		naviArrow.ShowArrow();	// 指差し棒を出す.
		
		// 敵を召喚する.
		BaseUnitBehaviour enemy = questPhase003.SummonEnemy(1, 9, 2);
		
		// リーダースキルを使用するまで待つ.
		while (leaderUnit.IsSkillReady()) {
			// This second loop waits the other way round, until IsSkillReady turns false after the
			// skill has been used.
			yield return 0;
		}
		
		questPhase003.ClearBlockGrids();
		leaderUnit.enabled = true;
		
		// 時間、行動許可.
		touchableCard = true;
		questPhase003.playingLocker.Unlock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.AllyAttack, false
		);
		questPhase003.playingLocker.Unlock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyAttack, false
		);
		questPhase003.playingLocker.Unlock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime, false
		);
		questPhase003.playingLocker.Unlock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyMove, false
		);
		
		naviArrow.HideArrow(false);	// 指差し棒をしまう.
		
		yield return naviMessage.Move(NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
		
		questPhase003.updateLocker.Unlock();
		
		// 説明終了条件の人数まで待つ.
		while (_numSummonedEnemies < ProgressNumEnemies) {
			// Waits until OnSummonEnemy has counted ProgressNumEnemies (4) summons.
			yield return 0;
		}
		
		// 敵を攻撃できなくする.
		touchableCard = false;
		questPhase003.playingLocker.Lock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.AllyAttack, true
		);
		questPhase003.playingLocker.Lock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyAttack, true
		);
		questPhase003.playingLocker.Lock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyMove, true
		);
			
		// Every player unit is disabled and made undraggable for the leader-skill explanation; the
		// loop after the wait below restores both.
		foreach (BaseUnitBehaviour unit in questPhase003.unitPlayerList) {
			unit.enabled = false;
			unit.card.dragable = false;
		}
		
		
		naviMessage.ClearMessae();
		yield return naviMessage.Move(NaviCharacter.Position.Top, NaviCharacter.Position.TopOut);
		yield return naviMessage.TalkMessage(10601);
		
		
		// リーダースキル説明
{
		// 指差し棒を準備.
		naviArrow.ResetParamaters();
		naviArrow.arrowSize		= 100.0f;
		naviArrow.mode			= NaviArrow.Mode.To;
		naviArrow.far			= 50.0f;
		naviArrow.rotZ			= 180.0f;
		// The arrow parameters are reset first, so the earlier size and mode do not carry over
		// into the new size, distance and 180-degree rotation.
		naviArrow.MarkObject(new UnityEngine.Vector2(-380.0f, -170.0f), 180.0f, 30.0f);
		
		naviArrow.ShowArrow();
		
		// The flag is cleared and the game paused; after SetLeaderSkillEnable opens the gauge, the
		// loop waits until the flag is true again.
		TDQuestManager.instance.userData.isLeaderSkillUsed = false;
		S201_QuestUtil.PauseGame();
			
		yield return naviMessage.TalkMessage(10602);
		yield return naviMessage.TalkMessage(10605);
		
		// リーダースキル発動ゲージを使えるようにする.
		Tutorial_QuestBattle_UIRoot_Quest.instance.SetLeaderSkillEnable(true);
		
		// リーダースキルを発動するまで待つ.
		while (!TDQuestManager.instance.userData.isLeaderSkillUsed) {
			yield return 0;
		}
		
		touchableCard = true;
		foreach (BaseUnitBehaviour unit in questPhase003.unitPlayerList) {
			unit.enabled = true;
			unit.card.dragable = true;
		}
		
		
		// 時間、行動許可.
		questPhase003.playingLocker.Unlock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.AllyAttack, false
		);
		questPhase003.playingLocker.Unlock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyAttack, false
		);
		questPhase003.playingLocker.Unlock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.EnemyMove, false
		);
}
	}
	
	
	/// <summary>
	/// 敵を召喚したら.
	/// </summary>
	void OnSummonEnemy(BaseUnitBehaviour unit)
	{
		// Counts each enemy summon; the first-summon branch does nothing. Example: counts 1 to 3
		// keep listening; at 4 the handler unsubscribes, so the count stays at ProgressNumEnemies
		// and the wait in CoDescription2 ends.
		_numSummonedEnemies++;
		
		if (_numSummonedEnemies == 1) {
		}
		
		// 最後に召喚した.
		else if (_numSummonedEnemies == ProgressNumEnemies) {
			// リスナーを解除.
			questPhase003.onSummonEnemy -= OnSummonEnemy;
		}
	}
	
	
	#endregion
}
