/*
 * Tutorial quest-select screen that lists the areas open at the current tutorial step.
 * OnStartScene shows the background, locks the back button on the first battle step, registers
 * itself with the owning S4020 scene, builds the list and plays the slide animation. OnRemoveScene
 * tears the list down one child per frame. Tapping an item opens the S4024 detail scene, while
 * OnCloseAreaDetail and OnTapBack forward to the owner by message. The owner must therefore have
 * been found in OnStartScene before either of those runs.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using P31RestKit;

public class UIRoot_S4022_Tutorial_QuestSelect_Area : MonoBehaviour
{
	[SerializeField]
	public Animation	slide;
	[SerializeField] private GameObject				_listItemPrefab;				///	リストアイテムのプレハブ

	[SerializeField] private UIDraggablePanel		_draggablePanel;
	[SerializeField] private UIGrid					_uiGrid;						///	メッセージテーブル

	[SerializeField] private UIButton				_buttonBack;					///	戻るボタン
	[SerializeField] private NaviArrow				_naviArrow;

	UIRoot_S4020_Tutorial_QuestSelect	_owner;

	private int					_stageId;
	/// <summary>
	/// Set from the stage table's type for _stageId when that stage exists; otherwise it keeps its
	/// last value.
	/// </summary>
	private int					_selectCategory;

	// リストの生成物
	private List<GameObject> areaObjects = new List<GameObject>();

	private void OnEnable(){
		_naviArrow.HideArrow( true );
	}

	private IEnumerator OnStartScene()
	{
		/// 背景
		yield return TDSceneManager.instance.ShowCustomBackground(4);

		TDTutorialStep tutorialStep = TDDataManager.instance.userData.tutorialStep;

		// On the first tutorial battle step the back button is greyed and its collider disabled,
		// so it can't be tapped.
		if (tutorialStep == TDTutorialStep.T02_QuestBattle_01) {
			_buttonBack.UpdateColor(false, true);
			_buttonBack.collider.enabled = false;
		}

		// 自分のscene
		UIRoot_S4020_Tutorial_QuestSelect owner = TDSceneManager.instance.GetSceneComponent<UIRoot_S4020_Tutorial_QuestSelect>(TDSceneId.S4020_Tutorial_QuestSelect);

		if (owner != null)
		{
			_owner			= owner;
			// areaSelecter on the owner points back to this screen.
			_owner.areaSelecter	= this;

			StageMap map = StageMap.GetStage(_stageId);
			if(map != null)
			{
				_selectCategory = map.type;
			}
		}
		else
		{
			// Without the owner there is nothing to report selections to, so the screen shows an
			// error and returns to the title scene.
			TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage未發現", "錯誤");
			TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
			yield break;
		}

		yield return StartCoroutine(CoCreateTutorialAreaList());

		TDGameObjectUtility.PlayAnimation( slide, "S103_Slide_Winodw", true,
										   AnimationOrTween.Direction.Forward,
										   AnimationOrTween.DisableCondition.DoNotDisable );

		yield break;
	}

	private IEnumerator OnRemoveScene()
	{
		TDSceneManager.instance.LockSceneChange();

		// One child is destroyed per frame, after a yield. Unparenting before Destroy makes
		// childCount drop at once, because Destroy only takes effect later in the frame.
		while( _uiGrid.gameObject.transform.childCount > 0 ) {
			yield return 0;

			Transform child = _uiGrid.gameObject.transform.GetChild( 0 );
			child.transform.parent = null;
			Destroy( child.gameObject );
		}

		_draggablePanel.transform.localPosition = Vector3.zero;
		// Resets the scroll offset and clip area, so the next list starts unscrolled.
		_draggablePanel.panel.clipRange = new Vector4(0f, 0f, 620f, 640f);

		_uiGrid.Reposition();
		
		TDSceneManager.instance.UnlockSceneChange();

		yield break;
	}

	///------------------------------------------------------------------------------------------------
	/// エリアの表示アイテムの作成
	///------------------------------------------------------------------------------------------------
	private IEnumerator CoCreateTutorialAreaList()
	{
		// 生成したエリアのアイテムを削除
		if (areaObjects.Count > 0) {
			for (int i = areaObjects.Count - 1; i >= 0; i--) {
				Destroy(areaObjects[i]);
				areaObjects.RemoveAt(i);
			}
		}

		_uiGrid.repositionNow = true;
		// The grid is asked to reposition, and the half-second wait lets the destroyed items go
		// before new ones are added.
		yield return new WaitForSeconds(0.5f);

		// エリアの生成
		S4023_AreaPanel	areaPanel = null;

		int areaCount = 0;
		// Steps other than these four leave areaCount at 0, so there are no items, no arrow and no
		// tail mark.
		switch (TDDataManager.instance.userData.tutorialStep) {
		case TDTutorialStep.T02_QuestBattle_01:
			areaCount = 1;
			break;
		case TDTutorialStep.T03_QuestBattle_02:
			areaCount = 2;
			break;
		case TDTutorialStep.T04_QuestBattle_03:
			areaCount = 3;
			break;
		case TDTutorialStep.T05_QuestBattle_04:
			areaCount = 4;
			break;
		}

		// Items are created from the highest area number down. Example: at T04, three items are
		// made, numbered 3, 2 and 1. Area 3 is isNew and gets the arrow, and area 1, created last,
		// becomes the tail.
		for( int i = areaCount - 1; i >= 0; i-- ) {
			GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab( _listItemPrefab, _uiGrid.gameObject.transform );

			UIDragPanelContents contents = obj.GetComponent<UIDragPanelContents>();
			contents.draggablePanel		 = _draggablePanel;

			areaPanel = obj.GetComponent<S4023_AreaPanel>();
			areaPanel.stageId  = _stageId;
			areaPanel.root     = gameObject.GetComponent<UIRoot>( );
			areaPanel.isTail   = false;

			areaPanel.isNew = (i + 1 == areaCount);
			areaPanel.areaNumberValue = i + 1;

			areaObjects.Add(obj);

			if( areaPanel.isNew ) {
				_naviArrow.chaseTarget = obj.transform;
				_naviArrow.far = 100;
				_naviArrow.ShowArrow();
			}
		}

		// リストユーソの最後
		if( areaPanel != null ) {
			areaPanel.isTail = true;
		}

		_uiGrid.repositionNow = true;

		yield return 0;
	}

	///------------------------------------------------------------------------------------------------
	/// ボタンコールバック
	///------------------------------------------------------------------------------------------------
	public void OnTapItem( int areNumber )
	{
		_naviArrow.HideArrow( 	false );

		// The tapped area number is passed as the scene data.
		TDSceneManager.instance.AddScene( TDSceneId.S4024_Tutorial_QuestSelect_Detail, areNumber );
	}

	//EV_BUG54-273（FPX3507）選択したエリア番号の情報を消して次画面へ遷移する//
	public void OnCloseAreaDetail()
	{
		// SendMessage calls SelectArea on whichever component of the owner's object has it.
		_owner.SendMessage("SelectArea");
	}

	//EV_BUG54-273（FPX3507）エリア番号を削除して戻る用//
	public void OnTapBack(){
		_owner.SendMessage("BackSelectStage");
	}
}
