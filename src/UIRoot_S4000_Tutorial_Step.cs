/*
 * Runs a short scene between tutorial steps. It advances the tutorial first, then picks the banner
 * text for the user's current step. The banner is sized to fit the text, slid in from off-screen
 * left, held for a second and slid out to the right. The step then decides the next scene, which
 * can be the quest select scene, the synthesis navigator sequence or the tutorial my page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// チュートリアルのステップ消化だけするムービー中継シーン
/// </summary>
public class UIRoot_S4000_Tutorial_Step : MonoBehaviour
{
	[SerializeField] private GameObject		_messageRoot;
	[SerializeField] private UISlicedSprite	_messageImage;
	[SerializeField] private UILabel		_messageLabel;
	[SerializeField] private NaviCharacter	_naviCharacter;

	private IEnumerator OnStartScene()
	{
		yield return TDTutorialUtility.StepTutorial( this, TDTutorialStep.None );
		
		Dictionary<TDTutorialStep,string> messages = new Dictionary<TDTutorialStep, string>()
		{
			{TDTutorialStep.T03_QuestBattle_02,"新任務OPEN！"},
			{TDTutorialStep.T04_QuestBattle_03,"好友參戰解除！"},
			{TDTutorialStep.T05_QuestBattle_04,"隊長技能＆\n招喚士兵技能解除！"},
			{TDTutorialStep.T06_CardSynthesis,"合成解除！"},
			{TDTutorialStep.T07_QuestBattle_05,"新任務OPEN！"},
			{TDTutorialStep.T08_DominionBattle,"自治領土戰解除！"}
		};
		 
		// The Dictionary indexer throws KeyNotFoundException for a step not listed above.
		_messageLabel.text = messages[ TDDataManager.instance.userData.tutorialStep ];
		
		// Example: a label 200×40 in size at scale 1 gives a sprite scale of 250×140.
		var size = Vector2.Scale(_messageLabel.relativeSize, (Vector2)_messageLabel.transform.localScale);		
		size.x += 50f;
		size.y += 100f;
		// そのラベルの大きさにスプライトを合わせて
		_messageImage.transform.localScale = size;
		// 画面外の場所へ飛ばしておく
		_messageRoot.transform.localPosition = new Vector3(-480 - size.x,0,0);
		var tw = TweenPosition.Begin(_messageRoot.gameObject,1.0f,Vector3.zero);
		tw.method = UITweener.Method.EaseInOut;
		while(tw.enabled == true)
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(1.0f);
		
		// やっぱり出てくるのと同じ要領2回めは
		tw = TweenPosition.Begin(_messageRoot.gameObject,1.0f,new Vector3(480 + size.x,0,0));
		tw.method = UITweener.Method.EaseInOut;
		while(tw.enabled == true)
		{
			yield return 0;
		}
		
		// T07 has a message but no branch here, so no scene change follows it.
		switch(TDDataManager.instance.userData.tutorialStep)
		{
		case TDTutorialStep.T03_QuestBattle_02:
		case TDTutorialStep.T04_QuestBattle_03:
		case TDTutorialStep.T05_QuestBattle_04:
			TDSceneManager.instance
							.GetSceneComponent<UIRoot_S4020_Tutorial_QuestSelect>(TDSceneId.S4020_Tutorial_QuestSelect)
								.CompleteQuest();
			// Marks the quest complete in the quest select scene, then removes only this overlay
			// scene.
			TDSceneManager.instance.RemoveScene(TDSceneId.S4000_Tutorial_Step);
			break;
		case TDTutorialStep.T06_CardSynthesis:
			StartCoroutine(CoGotoSynthesis());
			break;
		case TDTutorialStep.T08_DominionBattle:
			TDSceneManager.instance.ChangeScene(TDSceneId.S4011_Tutorial_Mypage);
			break;
		}
	}
	
	
	
	private IEnumerator CoGotoSynthesis()
	{
		// ナビ
		
		_naviCharacter.characterNo = (int)TDCharacterNo.Fairy;

		// Starts below the view; it rises to -160, settles at -320, and leaves again after the
		// voice ends.
		_naviCharacter.transform.localPosition = new Vector3(0,-1000,0);
		
		while(_naviCharacter.isLoadingImage){ yield return 0; } // ロード中は何もしない(演出上加える)
		
		TweenPosition tweenPos = null;
		
		tweenPos = TweenPosition.Begin(_naviCharacter.gameObject, 0.5f, new Vector3(0,-160f,0));
		while( tweenPos.enabled == true )
		{
			yield return 0;
		}

		tweenPos = TweenPosition.Begin(_naviCharacter.gameObject, 0.2f, new Vector3(0,-320f,0));
		while( tweenPos.enabled == true )
		{
			yield return 0;
		}

		_naviCharacter.PlayVoice( new int[]{ 10801 } );
		
		// Waits for the voice to finish before the navigator slides out and the scene changes.
		while(_naviCharacter.isTalkingReservedVoide == true){ yield return 0; }

		tweenPos = TweenPosition.Begin(_naviCharacter.gameObject, 0.5f, new Vector3(0,-1000,0));
		while( tweenPos.enabled == true )
		{
			yield return 0;
		}		
		
		TDSceneManager.instance.ChangeScene(TDSceneId.S4011_Tutorial_Mypage);

	}
}
