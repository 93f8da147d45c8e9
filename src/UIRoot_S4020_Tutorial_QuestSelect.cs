/*
 * Acts as the parent scene of tutorial quest selection. Starting hides the header, footer and
 * navi, shows background 4 and adds the stage-list scene. The stage and area child scenes register
 * themselves in the public selecter fields and call SelectStage or SelectArea to add the next
 * scene. Choosing a guest, or none, runs CoStartQuest, which hands the guest to the quest manager
 * and adds the battle scene.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// UIRoot_S4020_Tutorial_QuestSelect
/// </summary>
public class UIRoot_S4020_Tutorial_QuestSelect : MonoBehaviour
{
	[SerializeField]private NaviMessage _naviMessage;
	public UIRoot_S4021_Tutorial_QuestSelect_Stage	stageSelecter;
	public UIRoot_S4022_Tutorial_QuestSelect_Area	areaSelecter;
	
	public ProtocolStruct.AreaInfo			areaInfo;
	public ProtocolStruct.OtherPlayerInfo	guestInfo;
	

	public NaviMessage naviMessage
	{
		get { return _naviMessage; }
	}
	
	private IEnumerator OnStartScene()
	{
		// Footerを消す
		TDSceneManager.instance.HideFooter();
		TDSceneManager.instance.HideHeader();
		
		// ナビゲーターを消す
		NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		NaviCharacter.main.HideBalloon(true);
		
		// 背景
		yield return TDSceneManager.instance.ShowCustomBackground(4);
		
		// ナビゲーターあり
 			TDSceneManager.instance.AddScene(TDSceneId.S4021_Tutorial_QuestSelect_Stage);
	}

	//將來同様に呼ばれたときの挙動が違うようであればここで分岐
	public void SelectStage()
	{
		TDSceneManager.instance.AddScene(TDSceneId.S4022_Tutorial_QuestSelect_Area);
	}

	/// <summary>
	/// Removes the area and stage scenes, then adds the stage scene back, so the stage list is
	/// rebuilt from scratch.
	/// </summary>
	public void BackSelectStage()
	{
		TDSceneManager.instance.RemoveScene(TDSceneId.S4022_Tutorial_QuestSelect_Area);
		TDSceneManager.instance.RemoveScene(TDSceneId.S4021_Tutorial_QuestSelect_Stage);
		TDSceneManager.instance.AddScene(TDSceneId.S4021_Tutorial_QuestSelect_Stage);
	}

	//	ステージ選択時の挙動を分ける場合はここに入れる
	public void SelectArea()
	{
		TDTutorialStep	step = TDDataManager.instance.userData.tutorialStep;
		// Adds the guest-selection scene on top of the area scene.
		TDSceneManager.instance.AddScene(TDSceneId.S4023_Tutorial_QuestSelect_Guest);
	}
	
	public void BackSelectArea()
	{
		areaInfo = null;
	}

	public void SelectGuest(object obj = null)
	{
		// Any obj that is not an OtherPlayerInfo leaves guestInfo null, the same as NoGuest.
		guestInfo = obj as ProtocolStruct.OtherPlayerInfo;
		StartQuest();
	}

	public void NoGuest()
	{
		SelectGuest(null);
	}
	
	public void CompleteQuest()
	{
		// Removing and re-adding the area scene reloads it after a quest with the area choice
		// cleared.
		areaInfo = null;
			TDSceneManager.instance.RemoveScene(TDSceneId.S4022_Tutorial_QuestSelect_Area);
			//PlayerInfoUpdateは挟まないように注意
			TDSceneManager.instance.AddScene(TDSceneId.S4022_Tutorial_QuestSelect_Area);
	}
	
	public void StartQuest()
	{
		StartCoroutine(CoStartQuest());
	}
	
	private IEnumerator CoStartQuest()
	{
		// Input is blocked while the navi message hides and both selecters' slide windows are
		// turned off.
		TDSceneManager.instance.BlockControl(true);	
		NaviCharacter.main.HideBalloon(true);
		yield return naviMessage.Hide();
		naviMessage.ClearMessae();
		stageSelecter.slide.gameObject.SetActiveRecursively(false);
		areaSelecter.slide.gameObject.SetActiveRecursively(false);
		
		TDQuestManager.instance.guestInfo = this.guestInfo;
		TDSceneManager.instance.BlockControl(false);
		// The background is hidden before the battle scene is added.
		yield return TDSceneManager.instance.HideCustomBackground(true);
		TDSceneManager.instance.AddScene(TDSceneId.S4030_Tutorial_QuestBattle);
	}
}
