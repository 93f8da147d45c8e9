/*
 * Drives the second tutorial battle lesson by hooking events on the pre-start phase
 * (questPhase002) and the playing phase (questPhase003). After the hand is dealt, CoDescription1
 * stops game time and lets the player drag and summon cards. Dragging a new attack type plays an
 * explanation, and each summon records its type. Five distinct types remove the listeners, and
 * CoStartBattle releases time and starts the summon flow. Separately, closing the level-up window
 * runs CoDescription2, which holds step transitions while a fairy slides in, speaks and slides
 * out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// チュートリアル戦闘ガイダンスその２. <br />
/// カード移動と召喚画面の説明.
/// </summary>
public class Tutorial_QuestBattle_Guidance_02 : Tutorial_QuestBattle_Guidance
{
	//---------------------------------------------------------------------------
	/// <summary>
	/// 現在説明中のアタック種別.
	/// </summary>
	AtkType _currentDescriptingType;
	/// <summary>
	/// いままで召喚してきたユニットのアタック種別.
	/// </summary>
	List<AtkType> _summonedType = new List<AtkType>();
	
	
	/// <summary>
	/// 初期化処理. <br />
	/// オーバーライドして初期化処理を実装して下さい.
	/// </summary>
	override protected void OnInitializeGuidance()
	{
		// マス指定
		questPhase003.SetBlockGrids(new int[]{
			0,4,	1,4,	2,4,	3,4,	4,4,	5,4,	6,4,	7,4,	8,4,
			0,3,	1,3,	2,3,	3,3,	4,3,	5,3,	6,3,	7,3,	8,3,
		});
		
		// 準備フェーズの終了.
		controller.questPhase002.onFinishPhase
			+= new System.Action<Tutorial_QuestBattle_P002_PreStart.PrestartPhase>(OnPreStart_FinishPhase);
		
		// レベルアップを閉じたら.
		controller.questPhase003.onHideLevelUp
			+= new System.Action(OnPlay_HideLevelUp);
		
		
		// ★一時的設定.
		questPhase003.isEnableNormalSkill = false;
		Tutorial_QuestBattle_UIRoot_Quest.instance.isEnabledLeaderSkill = false;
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
		// Card touches and the pre-start update loop are both held while the navigator talks, so
		// the player cannot act before the opening messages end.
		touchableCard = false;
		questPhase002.updateLocker.Lock();
		
		yield return naviMessage.Move(NaviCharacter.Position.Top, NaviCharacter.Position.TopOut);
		yield return naviMessage.TalkMessage(10301);
		yield return naviMessage.TalkMessage(10302);
		yield return naviMessage.TalkMessage(11904);
		// The last message is not awaited, so it keeps playing while the rest of the setup runs.
		naviMessage.TalkMessage(10204);
		
		// 召喚ボタンを非表示にする.
		questPhase003.autoHideSummonArrow = false;
		// Automatic summon-battle initialization is turned off here; CoStartBattle later starts
		// InitializeSummonButtle by hand once enough types have been summoned.
		questPhase003.autoInitializeSummonBattle = false;
		
		// カードを移動するのを待つ.
		questPhase003.onDragCard += OnPlay_DragCard;
		// ユニットが召喚されたら.
		questPhase003.onSummonAlly += OnPlay_SummonAlly;
		
		touchableCard = true;
		
		questPhase002.updateLocker.Unlock();
		
		// 時間を止める.
		questPhase003.playingLocker.Lock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime, true
		);
		
		
		questPhase003.firstSummonArrow.rotZ = 30.0f;
	}
	
	
	/// <summary>
	/// カードをドラッグしたら.
	/// </summary>
	void OnPlay_DragCard(Card card)
	{
		// A type is explained only if it has not been summoned and is not already being explained.
		// Example: dragging a Near-category card sets _currentDescriptingType and plays 10305;
		// dragging it again is ignored until CoAfterSummonAlly resets the field to AtkType.None.
		if (!(_summonedType.Contains(card.unitData.atkType) || _currentDescriptingType == card.unitData.atkType)) {
			_currentDescriptingType = card.unitData.atkType;
			
			// 説明文を読ませる.
			int voiceNo = 0;
			// The voice follows the type's category rather than the type itself, so types in the
			// same category share one explanation.
			AtkTypeDetail atkTypeDetail = TDCardUtility.GetAtkTypeDetail(card.unitData.atkType);
			switch (atkTypeDetail.category) {
			case AtkTypeCategory.Near:	voiceNo = 10305;	break;
			case AtkTypeCategory.Pierce:	voiceNo = 10306;	break;
			case AtkTypeCategory.Wide:	voiceNo = 10307;	break;
			case AtkTypeCategory.Range:	voiceNo = 10308;	break;
			case AtkTypeCategory.Heal:	voiceNo = 10309;	break;
			}
			
			// A category outside the five listed leaves voiceNo at 0, so nothing is spoken even
			// though _currentDescriptingType was already set.
			if (voiceNo > 0) {
				StartCoroutine(CoAfterDragCard(voiceNo));
			}
		}
	}
	
	
	/// <summary>
	/// ドラッグしたあと.
	/// </summary>
	IEnumerator CoAfterDragCard(int voiceNo)
	{
		yield return naviMessage.TalkMessage(voiceNo);
	}
	
	
	/// <summary>
	/// ユニットを召喚したら.
	/// </summary>
	void OnPlay_SummonAlly(BaseUnitBehaviour unit)
	{
		// 召喚ゲージを回復する.
		Tutorial_QuestBattle_UIRoot_Quest.instance.UpdateSliderToSetStatus(TDQuestManager.instance.userData, false, 99.0f);
		
		StartCoroutine(CoAfterSummonAlly(unit));
	}
	
	/// <summary>
	/// ユニットを召喚したあと.
	/// </summary>
	IEnumerator CoAfterSummonAlly(BaseUnitBehaviour unit)
	{
		yield return 0;
		// The type is recorded one frame after the summon event, and duplicates are skipped, so
		// _summonedType holds distinct attack types.
		if (!_summonedType.Contains(unit.unitData.atkType)) {
			_summonedType.Add(unit.unitData.atkType);
		}
		
		// ５種全部召喚したら次へ移行する.
		if (_summonedType.Count >= 5) {
			// Reaching five distinct types locks cards, hides the arrow, dismisses the navigator
			// after its current talk and removes both listeners before CoStartBattle runs.
			touchableCard = false;
			
			questPhase003.firstSummonArrow.gameObject.SetActiveRecursively(false);
			
			// 会話が終わるのを待つ.
			while (naviMessage.isTalking) {
				yield return 0;
			}
			
			yield return naviMessage.Move(NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
			
			// リスナーを解除.
			questPhase003.onDragCard -= OnPlay_DragCard;
			questPhase003.onSummonAlly -= OnPlay_SummonAlly;
			
			touchableCard = true;
			StartCoroutine(CoStartBattle());
		}
		// まだ足りていなかったら続ける.
		else {
			// With fewer than five types, cards stay locked and the arrow hidden until both the
			// text and any voice finish; after 0.2 seconds the arrow returns at 30 degrees.
			touchableCard = false;
			
			questPhase003.firstSummonArrow.gameObject.SetActiveRecursively(false);
			
			// 会話が終わるのを待つ.
			while (naviMessage.isTalking || TDSoundManager.Instance.isVoicePlaying) {
				yield return 0;
			}
			yield return new WaitForSeconds(0.2f);
			
			questPhase003.firstSummonArrow.gameObject.SetActiveRecursively(true);
			questPhase003.firstSummonArrow.rotZ = 30.0f;
			
			touchableCard = true;
			
			// タッチ可能種類更新.
			SetTouchableAtkType(_summonedType, false);
			// Clearing the current type lets a type that was dragged but not summoned be explained
			// again on its next drag.
			_currentDescriptingType = AtkType.None;
			
			// ナビゲーション.
			naviMessage.TalkMessage(10204);
		}
	}
	
	
	/// <summary>
	/// 戦闘開始処理.
	/// </summary>
	IEnumerator CoStartBattle()
	{
		// マスのハイライト解除.
		questPhase003.ClearBlockGrids();
		questPhase003.firstSummonArrow.gameObject.SetActiveRecursively(false);
		
		// 時間を進められるようにする.
		questPhase003.playingLocker.Unlock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.UpdateTime, false
		);
		
		// きりの良いところで召喚の初期化をかける.
		questPhase003.StartCoroutine( questPhase003.InitializeSummonButtle() );
		
		// The summon initialization runs as a coroutine owned by questPhase003, not by this
		// object; one frame then passes before Unpause.
		yield return 0;
		
		// 再開する.
		questPhase003.Unpause();
		questPhase003.isEnergyFlux = false;
		
		// 会話が終わるのを待つ.
		yield return naviMessage.WaitTalking();
		
		yield return naviMessage.Move(NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
	}
	
	#endregion
	
	
	//===========================================================================
	#region -- プレイフェーズ --
	//===========================================================================
	/// <summary>
	/// レベルアップウィンドウを閉じた.
	/// </summary>
	void OnPlay_HideLevelUp()
	{
		StartCoroutine(CoDescription2());
	}
	
	
	
	/// <summary>
	/// 説明２.
	/// </summary>
	IEnumerator CoDescription2()
	{
		questPhase003.playingLocker.Lock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.StepTransition, true	// 一時的にフラグ上書き
		);
		
		// The fairy is parked at y = -1000, out of view, and the coroutine waits for its image to
		// load before sliding it in.
		naviCharacter.characterNo = (int)TDCharacterNo.Fairy;
		naviCharacter.transform.localPosition = new Vector3(0.0f, -1000.0f, 0.0f);
		while (naviCharacter.isLoadingImage) {
			yield return 0;
		}
		
		TweenPosition tweenPos = null;
		// The fairy moves up to y = -160 over 0.5 s, then down to -320 over 0.2 s, and after the
		// voices back to -1000 over 0.5 s. Each move is waited on by polling the tween's enabled
		// flag until it turns off.
		tweenPos = TweenPosition.Begin(
			naviCharacter.gameObject,
			0.5f,
			new Vector3(0.0f, -160.0f, 0.0f)
		);
		while (tweenPos.enabled) {
			yield return 0;
		}
		
		tweenPos = TweenPosition.Begin(
			naviCharacter.gameObject,
			0.2f,
			new Vector3(0.0f, -320.0f, 0.0f)
		);
		while (tweenPos.enabled) {
			yield return 0;
		}
		yield return new WaitForSeconds(0.2f);
		
		naviCharacter.PlayVoice(new int[]{ 10401, 10402, 10403 }, false);
		while (naviCharacter.isTalkingReservedVoide) {
			yield return 0;
		}
		
		tweenPos = TweenPosition.Begin(
			naviCharacter.gameObject,
			0.5f,
			new Vector3(0.0f, -1000.0f, 0.0f)
		);
		while (tweenPos.enabled) {
			yield return 0;
		}
		yield return new WaitForSeconds(0.5f);
		
		questPhase003.playingLocker.Unlock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.StepTransition, false
		);
	}
	
	#endregion
}
