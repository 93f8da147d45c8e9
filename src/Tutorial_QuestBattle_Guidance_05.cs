/*
 * Runs the fifth tutorial lesson, which only subscribes to the end of the pre-start phase. Once
 * the hand is dealt, CoDescription1 turns card touches off and back on within the same frame, then
 * yields one frame.
 */
using System.Collections;

/// <summary>
/// チュートリアル戦闘ガイダンスその５. <br />
/// スキルゲージを使えるようになってから.
/// </summary>
public class Tutorial_QuestBattle_Guidance_05 : Tutorial_QuestBattle_Guidance
{
	/// <summary>
	/// 初期化処理. <br />
	/// オーバーライドして初期化処理を実装して下さい.
	/// </summary>
	protected override void OnInitializeGuidance ()
	{
		// 準備フェーズの終了.
		questPhase002.onFinishPhase
			+= new System.Action<Tutorial_QuestBattle_P002_PreStart.PrestartPhase>(OnPreStart_FinishPhase);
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
		
		touchableCard = true;
		yield return 0;
	}
	#endregion
}
