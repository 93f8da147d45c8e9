/*
 * A dropdown list: the chosen option is shown as a clone (topContent), and all options sit stacked
 * in a grid. Tapping an option toggles the list. When it is closed, the options tween out into a
 * column and a full-screen deselect button catches taps outside them. When it is open, a choice
 * replaces the clone, fires onChangeValue and tweens the options back into a stack. isTweening
 * drops input until the 0.3 s tween on tween finishes; OnFinish then turns dragging back on or
 * returns the list to z 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropDownList : MonoBehaviour {
	public	UIGrid				grid;
	public	DropDownListContent	topContent;
	public	UIButton			deselectButton;
	public	TweenPosition			tween;
	public  GameObject 			dropObjects;

	/// <summary>
	/// Options in the order they were added, which sets their order in the column.
	/// </summary>
	public	List<DropDownListContent>	contents = new List<DropDownListContent>();

	/// <summary>
	/// Starts true, so until HideList has run, a tap on an option is treated as a choice rather
	/// than an open.
	/// </summary>
	public bool isShowList = true;
	private bool isTweening = false;
	
	public delegate void OnChangeValue(GameObject obj);
	
	public	UIPanel				dragPanel;
	public	UIScrollBar		scroller;
	
	/// <summary>
	/// デフォルトでのドラッグエリア
	/// </summary>
	private Vector3		_defaultDragPanelLocalPosition;
	
	/// <summary>
	/// デフォルトでのドラッグエリアクリッピング
	/// </summary>
	private Vector4		_defaultDragPanelClippingRange;
	
	/// <summary>
	/// Called with the list's own GameObject each time a clone replaces the shown option, except
	/// for the first clone made in AddContent.
	/// </summary>
	public	OnChangeValue			onChangeValue;
	
	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
		// The deselect button falls back to scaling itself, then is stretched to screen size with
		// a matching collider so it catches any tap outside the options.
		if (null == deselectButton.tweenTarget) {
			deselectButton.tweenTarget = deselectButton.gameObject;
		}
		//### ボタンが画面いっぱいに広がる
		deselectButton.tweenTarget.transform.localScale = new Vector3(Screen.width, Screen.height, 1.0f);
		((BoxCollider)deselectButton.collider).size = new Vector3(Screen.width, Screen.height, 1.0f);
		
		// The tween on tween ends every show and hide; its finish is the only place isTweening is
		// cleared.
		tween.onFinished += OnFinish;
		
		//ドラッグパネルの初期値
		_defaultDragPanelLocalPosition = dragPanel.transform.localPosition;
		// Saved so ShowList and HideList can put the drag panel back where it started after
		// scrolling.
		_defaultDragPanelClippingRange = dragPanel.clipRange;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// The options are hidden each time the list is enabled.
	/// </summary>
	void OnEnable() {
		//ドロップダウンリストをすべて隠す
		dropObjects.gameObject.SetActiveRecursively(false);
	}
	
	//コンテンツを追加
	public void AddContent(GameObject obj) {
		// Objects without a DropDownListContent are logged and skipped.
		DropDownListContent content = obj.GetComponent<DropDownListContent>();
		if (null == content) {
			Debug.Log("DropDownListContentでないアイテムを追加しようとしている");
			return;
		}
		contents.Add(content);
		//ここに入ってきた順に表示
		if (null == topContent) {
			// The first option added becomes the shown choice without firing onChangeValue.
			topContent = this.CreateContentClone(content, false);
			topContent.tag = content.tag;
		}
		
		content.gameObject.transform.parent = grid.gameObject.transform;
	}
	
	/// <summary>
	/// Picks an option from code: the shown clone is replaced and onChangeValue fires, but the list
	/// neither opens nor closes.
	/// </summary>
	public void SelectContent(DropDownListContent select) {
		foreach(DropDownListContent content in this.contents) {
			if (content == select && content != topContent) {
				if (null != topContent) {
					GameObject.Destroy(topContent.gameObject);
					topContent = null;
				}
				topContent = this.CreateContentClone(content, true);
			}
		}
	}
	
	private DropDownListContent CreateContentClone(DropDownListContent content, bool isSendEvent = true) {
		GameObject cloneSource = TDGameObjectUtility.CreateObjectFromPrefab(content.gameObject, this.transform);
		DropDownListContent newContent = cloneSource.gameObject.GetComponent<DropDownListContent>();
		// The clone is placed in front at z -50 with its from and to both set to that spot, so
		// playing its tween leaves it still.
		newContent.gameObject.transform.localPosition = new Vector3(0, 0, -50.0f);
		newContent.from = cloneSource.transform.localPosition;
		newContent.to = cloneSource.transform.localPosition;
		
		if (isSendEvent && null != onChangeValue) {
			onChangeValue(this.gameObject);
		}
		return newContent;
	}
	
	/// <summary>
	/// Reached by message from DropDownListContent; input that arrives during a tween is dropped.
	/// </summary>
	private void _SelectContent(DropDownListContent content) {
		if (this.isTweening) {
			return;
		}
		if (this.isShowList) {
			if (content != topContent) {
				if (null != topContent) {
					GameObject.Destroy(topContent.gameObject);
					topContent = null;
				}
				
				topContent = this.CreateContentClone(content);
			}
			
			dropObjects.gameObject.SetActiveRecursively(false);
			this.HideList();
		}
		else {
			// While the list is closed, a tap on an option only opens it.
			dropObjects.gameObject.SetActiveRecursively(true);
			this.ShowList();
		}
	}
	
	public void DeselectContent() {
		if (this.isTweening) {
			return;
		}
		Debug.Log("Deselect");
		dropObjects.gameObject.SetActiveRecursively(false);
		this.HideList();
	}
	
	private void ShowList() {
		isShowList = true;
		Vector3 baseLocalPosition = this.transform.localPosition;
		// Brought forward while open; OnFinish returns z to 0 after a hide.
		baseLocalPosition.z = -500.0f;	//数が少ないとき更新できないから
		this.transform.localPosition = baseLocalPosition;
		
		this.isTweening = true;
		
		// The scroll is reset and the spring stopped, so the options lay out from the default
		// position.
		dragPanel.transform.localPosition = this._defaultDragPanelLocalPosition;
		SpringPanel springPanel = dragPanel.gameObject.GetComponent<SpringPanel>();
		if (null != springPanel) {
			springPanel.enabled = false;
		}
		
		//各Contentを移動する
		int i = 0;
		foreach (DropDownListContent itemContent in this.contents) {
			itemContent.gameObject.name = string.Format("{0:D3}_ddlContent", i);
			// Each option tweens from the stack to row i. With cellHeight 40 and 3 options, the
			// targets are (0,0,-3), (0,-40,-2) and (0,-80,-1), so earlier options sit nearer the
			// camera; names like "000_ddlContent" keep this order.
			TDGameObjectUtility.SetAndPlayTween(itemContent, new Vector3(0.0f, 0.0f, (contents.Count - i) * -1.0f), new Vector3(0.0f, i * grid.cellHeight * -1.0f, (contents.Count - i) * -1.0f), 0.3f);
			i++;
		}
		
		//座標修正
		deselectButton.gameObject.transform.position = Vector3.zero;
		// Moves the button to the world origin, then shifts it half a screen left and up in local
		// units.
		deselectButton.gameObject.transform.localPosition = new Vector3(
		                                                                deselectButton.gameObject.transform.localPosition.x - Screen.width / 2, 
		                                                                deselectButton.gameObject.transform.localPosition.y + Screen.height / 2, 
		                                                                0.0f
																		);
		
		// This tween's finish ends the show.
		TDGameObjectUtility.SetAndPlayTween(tween, Vector3.zero, new Vector3(0, grid.cellHeight * -1.0f, 0), 0.3f);
		
	}
	
	private void HideList() {
		isShowList = false;
		
		// Dragging, the spring and the scroller are off while hidden; OnFinish turns dragging and
		// the scroller back on after the next show.
		UIDraggablePanel uiDraggable = dragPanel.gameObject.GetComponent<UIDraggablePanel>();
		if (null != uiDraggable) {
			uiDraggable.enabled = false;
		}
		SpringPanel springPanel = dragPanel.gameObject.GetComponent<SpringPanel>();
		if (null != springPanel) {
			springPanel.enabled = false;
		}
		if (null != scroller) {
			scroller.gameObject.SetActiveRecursively(false);
		}
		
		dragPanel.transform.localPosition = this._defaultDragPanelLocalPosition;
		dragPanel.clipRange = this._defaultDragPanelClippingRange;
		
		//各Contentを移動する
		this.isTweening = true;
		
		int i = 0;
		foreach (DropDownListContent itemContent in this.contents) {
			itemContent.gameObject.name = string.Format("{0:D3}_ddlContent", i);
			// Each option tweens from where it is back to its stack spot (0,0,-(count-i)).
			TDGameObjectUtility.SetAndPlayTween(itemContent, itemContent.gameObject.transform.localPosition, new Vector3(0.0f, 0.0f, (contents.Count - i) * -1.0f), 0.3f);
			i++;
		}
		TDGameObjectUtility.SetAndPlayTween(tween, tween.gameObject.transform.localPosition, Vector3.zero, 0.3f);
	}
	
	//トゥイーン終了時呼ばれる
	private void OnFinish(UITweener tweener) {
		this.isTweening = false;
		// After a show, dragging and the scrollbar come back; after a hide, the list returns to z
		// 0.
		if (isShowList) {
			UIDraggablePanel uiDraggable = dragPanel.gameObject.GetComponent<UIDraggablePanel>();
			if (null != uiDraggable) {
				uiDraggable.enabled = true;
			}
			if (null != scroller) {
				scroller.gameObject.SetActiveRecursively(true);
			}
		} else {
			Vector3 baseLocalPosition = this.transform.localPosition;
			baseLocalPosition.z = 0;
			this.transform.localPosition = baseLocalPosition;
		}
	}
}
