/*
 * Runs the third tutorial lesson, about the friend gacha window. After the hand is dealt,
 * CoDescription1 shows a message, enables the guest card while other card touches stay off, and
 * points the summon arrow from it. The first ally summon removes its listener, restores card
 * touches and clears the grid highlight. When the friend window opens, step transitions are locked
 * and CoDescription2 keeps the OK button disabled until the explanation is shown.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// チュートリアル戦闘ガイダンスその３. <br />
/// 友情ガチャウィンドウの説明.
/// </summary>
public class Tutorial_QuestBattle_Guidance_03 : Tutorial_QuestBattle_Guidance
{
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
		questPhase002.onFinishPhase
			+= new System.Action<Tutorial_QuestBattle_P002_PreStart.PrestartPhase>(OnPreStart_FinishPhase);
		
		// 友情ガチャウィンドウが開いたら.
		questPhase003.onShowFriendWindow += OnPlay_ShowFriendWindow;
		
		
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
		touchableCard = false;
		questPhase002.updateLocker.Lock();
		
		yield return naviMessage.Move(NaviCharacter.Position.Top, NaviCharacter.Position.TopOut);
		yield return naviMessage.TalkMessage(11906);
		
		// 友情カードをタッチ可能にする.
		guestCard.touchEnabled = true;
		guestCard.textureSprite.renderer.material.color = Color.white;
		
		// ユニットが召喚されたら.
		questPhase003.onSummonAlly += OnPlay_SummonAlly;
		
		questPhase002.updateLocker.Unlock();
		
		
		// The arrow is angled at 115 degrees and anchored at the guest card's position.
		questPhase003.firstSummonArrow.rotZ = 115.0f;
		questPhase003.firstSummonArrow.MarkFrom(guestCard.transform.position);
	}
	
	
	/// <summary>
	/// ユニットを召喚したら.
	/// </summary>
	void OnPlay_SummonAlly(BaseUnitBehaviour unit)
	{
		// This is a plain handler, so the move is not awaited and the remaining lines run in the
		// same frame.
		naviMessage.Move(NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
			
		// リスナーを解除.
		questPhase003.onSummonAlly -= OnPlay_SummonAlly;
		
		// Card touches, switched off in CoDescription1, return only here, after the listener has
		// removed itself.
		touchableCard = true;
		
		// マスのハイライト解除.
		questPhase003.ClearBlockGrids();
	}
		
	#endregion
	
	
	//===========================================================================
	#region -- プレイフェーズ --
	//===========================================================================
	/// <summary>
	/// 友情ガチャの画面が開いた.
	/// </summary>
	void OnPlay_ShowFriendWindow()
	{
		// 時間を止める.
		questPhase003.playingLocker.Lock(
			Tutorial_QuestBattle_P003_Playing.PlayingCommand.StepTransition, true
		);
		
		StartCoroutine(CoDescription2());
	}
	
	/// <summary>
	/// 説明２.
	/// </summary>
	IEnumerator CoDescription2()
	{
		// 「OK」ボタンをタッチ押下できないようにする.
		questPhase003.friendWindow.yesButton.isEnabled = false;
		
		// The OK button stays disabled through this half-second delay, the move and message 11907.
		yield return new WaitForSeconds(0.5f);
		naviMessage.ClearMessae();
		
		yield return naviMessage.Move(NaviCharacter.Position.Bottom, NaviCharacter.Position.BottomOut);
		yield return naviMessage.TalkMessage(11907);
		
		questPhase003.friendWindow.yesButton.isEnabled = true;
	}

	#endregion
}
