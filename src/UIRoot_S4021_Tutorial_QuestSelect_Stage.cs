/*
 * Builds the stage list for tutorial quest selection. OnStartScene disables the category and back
 * buttons and registers with the parent scene, or shows an error and returns to title if there is
 * none. It then builds a single tutorial stage, creates list items through UpdateStageList and
 * CoCreateStageList, and slides the window in. Tapping an item slides the window out and asks the
 * parent to SelectStage. OnRemoveScene locks scene changes while it destroys the items one per
 * frame and resets the panel.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;




/// <summary>
/// UIRoot_S4021_Tutorial_QuestSelect_Stage
/// </summary>
public class UIRoot_S4021_Tutorial_QuestSelect_Stage : MonoBehaviour
{
	[SerializeField]private GameObject		_listItemPrefab;
	[SerializeField]private UIDraggablePanel	_draggablePanel;
	[SerializeField]private UIGrid			_uiGrid;

	[SerializeField]private Animation	_slide;
	[SerializeField]private UIButton	_normalQuest;
	[SerializeField]private UIButton	_limitQuest;
	[SerializeField]private UIButton	_buttonBack;
	[SerializeField]private NaviArrow	_naviArrow;
	
	private UIRoot_S4020_Tutorial_QuestSelect	_owner;
	/// <summary>
	/// After Reverse, the newest stage comes first.
	/// </summary>
	private List<ProtocolStruct.StageInfo>	stagesMaster;
	/// <summary>
	/// Created only in CreateTutorialStageList; UpdateStageList reads its Count, so that method
	/// must run first.
	/// </summary>
	private List<GameObject>				stageObjects;
	/// <summary>
	/// Only stages whose map type equals this value get list items.
	/// </summary>
	private int showType = 0;

	public Animation slide
	{
		get { return _slide; }
	}
	
	private IEnumerator OnStartScene()
	{
		_normalQuest.isEnabled = false;
		_limitQuest.isEnabled = false;
		_buttonBack.isEnabled = false;
		
		UIRoot_S4020_Tutorial_QuestSelect owner = TDSceneManager.instance.GetSceneComponent<UIRoot_S4020_Tutorial_QuestSelect>(TDSceneId.S4020_Tutorial_QuestSelect);
		if (owner != null)
		{
			_owner = owner;
			// Registering here lets the parent reach this scene's slide window when a quest
			// starts.
			_owner.stageSelecter = this;
		}
		else
		{
			//エラー
			TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage未發現","錯誤");
			TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title, null);
			yield break;
		}
		
		CreateTutorialStageList();
		
		// One frame passes before the slide-in animation plays.
		yield return 0;
		TDGameObjectUtility.PlayAnimation(_slide, "S103_Slide_Winodw", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable);
	}

	private IEnumerator OnRemoveScene()
	{
		// Scene changes stay locked until every item is destroyed, one per frame, so removal spans
		// as many frames as there are items.
		TDSceneManager.instance.LockSceneChange();
		if(_owner != null)
		{
			_owner.stageSelecter = null;
			_owner = null;
		}

		if (stageObjects != null)
		{
			foreach (GameObject stage in stageObjects)
			{
				Destroy(stage);
				yield return 0;
			}
		}
		_draggablePanel.transform.localPosition = Vector3.zero;
		// Restores the panel position and a 620 by 640 clip area centered at the origin.
		_draggablePanel.panel.clipRange = new Vector4(0.0f, 0.0f, 620.0f, 640.0f);

		if(stagesMaster != null)
		{
			stagesMaster.Clear();
			stagesMaster = null;
		}

		TDSceneManager.instance.UnlockSceneChange();
	}
	
	public void OnTapReturn()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
	}
	
	#region ボタンイベント
	private void OnClickNormalQuest()
	{
		showType = 0;
		StartCoroutine(UpdateStageList());
	}
	
	private void OnClickLimitQuest()
	{
		showType = 1;
		StartCoroutine(UpdateStageList());
	}
	
	#endregion

	private void CreateStageList(ProtocolService.GetQuestStageInfoService service)
	{
		// A non-zero status returns without touching the current list.
		if(service.response.status != 0)
			return;
		
		// ステージリストへ変換
		if (stagesMaster != null)
		{
			stagesMaster.Clear();
		}
		stagesMaster = new List<ProtocolStruct.StageInfo>();
		
		foreach (ProtocolStruct.StageInfo item in service.response.stages)
		{
			stagesMaster.Add(item);
		}
		//新しいものから順に表示するために。
		stagesMaster.Reverse();
		StartCoroutine(UpdateStageList());
	}

	private void CreateTutorialStageList()
	{
		// ステージリストへ変換
		if (stagesMaster != null)
		{
			stagesMaster.Clear();
		}
		stagesMaster = new List<ProtocolStruct.StageInfo>();
		
		ProtocolStruct.StageInfo stage	= new ProtocolStruct.StageInfo()
			{enabled = 1, stageId = 1, numComp = (TDDataManager.instance.userData.tutorialStep < TDTutorialStep.T02_QuestBattle_01) ? 1 : 0};
		ProtocolStruct.StageInfo[] stages	=
		{
			stage
		};
		foreach (ProtocolStruct.StageInfo item in stages)
		{
			stagesMaster.Add(item);
		}
		//新しいものから順に表示するために。
		stagesMaster.Reverse();
		
		stageObjects = new List<GameObject>();
		showType = 0;
		StartCoroutine(UpdateStageList());
	}
	
	public IEnumerator UpdateStageList()
	{
		if (stagesMaster != null)
		{
			if(stageObjects.Count > 0)
			{
				// Destroying from the end keeps RemoveAt from shifting the indexes still to visit.
				for (int i = stageObjects.Count - 1; i >= 0; i--)
				{
					Destroy(stageObjects[i]);
					stageObjects.RemoveAt(i);
				}
			}

			// Creation runs as its own coroutine without being awaited, which is why the grid is
			// flagged for repositioning again when it ends.
			StartCoroutine(CoCreateStageList());
		}
		this._uiGrid.repositionNow = true;
		yield return 0;
	}

	private IEnumerator CoCreateStageList()
	{
		S4022_StagePanel	stagePanel	= null;
		foreach (ProtocolStruct.StageInfo stage in stagesMaster)
		{
			string key = "stage_" + stage.stageId.ToString();
			// The map is built locally with 4 areas. The name format has no placeholder, so the
			// stage id does not appear in it.
			StageMap map = new StageMap();
			map.areaNum = 4;
			map.stageId = stage.stageId;
			map.stageName = string.Format("召喚士的心得",stage.stageId);
			// Stages with enabled 3 are skipped. The navi arrow moves to each created item, so it
			// ends on the last one.
			if(stage.enabled != 3 && map.type == showType)
			{
				GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(_listItemPrefab, this._uiGrid.gameObject.transform);
				_naviArrow.chaseTarget = obj.transform;
				_naviArrow.far = 50.0f;
				_naviArrow.ShowArrow();
				
				UIDragPanelContents contents = obj.GetComponent<UIDragPanelContents>();
				contents.draggablePanel = this._draggablePanel;
				
				stagePanel = obj.GetComponent<S4022_StagePanel>();
				// Panels send OnTapItem to this object's UIRoot, which reaches the OnTapItem on
				// this GameObject.
				stagePanel.root = this.GetComponent<UIRoot>();
				stageObjects.Add(obj);
				
				obj.name = key;
			}
		}

		if (stagePanel != null)
		{
			// Only the final panel is marked as tail, which hides its down connector.
			stagePanel.isTail = true;
		}
		this._uiGrid.repositionNow = true;
		yield return 0;
	}

	public void OnTapItem()
	{
		TDGameObjectUtility.PlayAnimation(_slide, "S103_Slide_Winodw", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
		// Plays the slide in reverse to close the window, then asks the parent to add the area
		// scene.
		_owner.SendMessage("SelectStage");
	}
	
	public void OnTapBack()
	{
		_owner.SendMessage("BackSelectCategory");
	}
}
