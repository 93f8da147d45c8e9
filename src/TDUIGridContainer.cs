/*
 * Shows a long list with a fixed pool of reusable widgets. SetContents creates one TDUITableItem
 * under the grid for each content entry, but only poolNum widget objects exist, and they are
 * attached to the items in the window _startIndex.._endIndex. Each frame CoroutineUpdate turns the
 * panel's scroll position into the first visible index and moves widgets from items leaving the
 * window to items entering it, using _baseIndex as a ring offset into the pool. Grid repositions
 * call back into OnReposition, which redistributes widgets around _startIndex. The flags
 * _isUpdating, _isAwakeCoUpdate and _isAwakeCoLateUpdate stop the update pass and the late destroy
 * pass from running over each other or over a rebuild.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// モデルであるcontentsを、どのように表示させるか指定する為のスクリプト
/// </summary>
public class TDUIGridContainer : MonoBehaviour {

	public int updateOrder;
	public UIDraggablePanel drag;
	public TDUIGrid grid;
	public bool isAttachDraggablePanel;
	public List<TDUITableItem> items = new List<TDUITableItem>();
	private List<GameObject> itemWidgets = new List<GameObject>();
	public GameObject itemWidgetPrefab;
	public GameObject itemPrefab;
	/// <summary>
	/// Size of the widget pool built in Awake and again in Clear, and also the window width, so
	/// _endIndex is kept at _startIndex + poolNum - 1.
	/// </summary>
	public int poolNum;
	
	private object[] _contents;
	private bool _isUpdating;
	private float _lastPos;
	/// <summary>
	/// Pool slot holding the widget of the item at _startIndex. Example: poolNum 5, _startIndex 0,
	/// _baseIndex 0, scrolling to page 2 gives items 5 and 6 slots 0 and 1, and _baseIndex becomes
	/// 2.
	/// </summary>
	private int _baseIndex;
	private int _startIndex;
	//終端のデータが挿入されていない領域の要素の参照
	private int _endIndex = -1;
	/// <summary>
	/// Offset subtracted from the scroll position before it is divided by _itemScale, set in
	/// SetContents to -0.5 or 1.5 cells.
	/// </summary>
	private double _adjust;
	/// <summary>
	/// Cell size along the scroll axis; it stays 0 unless the first grid child contains a
	/// UIDummyWidget.
	/// </summary>
	private double _itemScale;
	private bool _init;
	
	//破棄対象の管理用
	private List<GameObject> _destroyTarget = new List<GameObject>();
	private bool _isDetectCoUpdate;
	private bool _isAwakeCoUpdate;
	private bool _isAwakeCoLateUpdate;
	
	private Vector3 _defaultDraggablePanelPositon;
	public Vector3 offset = new Vector3(40, 0, 0);	
	/// <summary>
	/// The base item index.
	/// </summary>
	public int baseIndex
	{
		get {return _baseIndex;}
	}
	
	/// <summary>
	/// The start index.
	/// </summary>
	public int startIndex
	{
		get {return _startIndex;}
	}
	
	public int endIndex
	{
		get {return _endIndex;}
	}

	public bool init
	{
		get { return _init; }
	}
	
	public object[] contentDatas
	{
		get {return _contents;}
	}

	/// <summary>
	/// Setting true registers CoroutineUpdate with UpdateManager, but only while this component is
	/// enabled. Setting false raises _isDetectCoUpdate so CoroutineUpdate returns at once.
	/// </summary>
	private bool autoUpdateEnabled
	{
		set
		{
			if(value)
			{
				if(enabled)
				{
					_isDetectCoUpdate = false;
					UpdateManager.AddUpdate(
						this ,
						updateOrder ,
						new UpdateManager.OnUpdate(CoroutineUpdate)
					);
				}
			}else{
				_isDetectCoUpdate = true;
				StopCoroutine("CoroutineUpdate");
			}
		}
	}

	public bool restrictWithinPanel
	{
		get
		{
			return drag.restrictWithinPanel;
		}
		set
		{
			drag.restrictWithinPanel = value;
		}
	}

	/// <summary>
	/// Builds the inactive widget pool and hooks the grid's reposition callback, so this must run
	/// before SetContents.
	/// </summary>
	void Awake()
	{
		for(int i=0;i<poolNum;i++)
		{
			GameObject obj = AddChild(gameObject, itemWidgetPrefab);
			obj.SetActiveRecursively(false);
			itemWidgets.Add(obj);
		}
		grid.onReposition = OnReposition;
		_defaultDraggablePanelPositon = drag.transform.localPosition;
		_init = true;
	}
	
	/// <summary>
	/// Returns null for a null prefab. After parenting it restores the instance's own local
	/// position, rotation and scale and copies the parent's layer. Any UIPanel on the instance is
	/// removed.
	/// </summary>
	public GameObject AddChild(GameObject parent, GameObject prefab)
	{		
		if (prefab == null) { return null; }
		
		GameObject go = GameObject.Instantiate(prefab) as GameObject;
		
		if(go != null && parent != null)
		{
			Transform t = go.transform;
			Vector3 pos = t.localPosition;
			Quaternion rot = t.localRotation;
			Vector3 scale = t.localScale;
			t.parent = parent.transform;
			t.localPosition = pos;
			t.localRotation = rot;
			t.localScale = scale;
			go.layer = parent.layer;
			
			// ＵＩのコライダーが干渉するようなら、ガイドにより子のPanelを削除
			UIPanel p = go.GetComponent<UIPanel>();
			if(p != null)
			{
				Debug.Log("I Have Panel");
				Destroy(p);
			}
		}
		return go;
	}

	/// <summary>
	/// The teardown runs only when the grid has children. _contents is nulled and auto update is
	/// turned back on in every case.
	/// </summary>
	public void Clear()
	{
		_isUpdating = true;
		autoUpdateEnabled = false;
		
		// _contentsをクリアして、表示物を全部消す
		if (grid.children.Count > 0)
		{
			drag.SetDragAmount(0, 0, true);
			items.Clear();
			_lastPos = 0;
			_baseIndex = 0;
			_startIndex = 0;
			_endIndex = -1;
			_adjust = 0;
			_itemScale = 0;
			
			// 描画物をすべて消す準備
			foreach(var obj in itemWidgets)
			{
				if(_destroyTarget.IndexOf(obj) < 0)
				{
					_destroyTarget.Add(obj);
				}
			}
			
			// 描画群をクリア
			itemWidgets.Clear();
			
			// リパーサブル管理化にある物体を区別する
			List<Transform> list = grid.children;
			foreach(var t in list)
			{
				if(_destroyTarget.IndexOf(t.gameObject) < 0)
				{
					_destroyTarget.Add(t.gameObject);
				}
			}
			
			// リストをクリア
			list.Clear();
			
			// Destroys the old widgets and items now, not through the deferred pass in
			// _CoroutineLateUpdate, before the fresh pool is created below.
			while(_destroyTarget.Count > 0)
			{
				GameObject obj = _destroyTarget[0];
				_destroyTarget.RemoveAt(0);
				DestroyImmediate(obj);
			}
			
			_destroyTarget.Clear();

			// このライブラリにおいて変な制限が加えられている為、位置情報をリセットする
			drag.transform.localPosition = _defaultDraggablePanelPositon;
			Vector4 baseClipRange = drag.panel.clipRange;
			baseClipRange.x = drag.relativePositionOnReset.x;
			baseClipRange.y = drag.relativePositionOnReset.y;
			drag.panel.clipRange = baseClipRange;
			
			for (int i=0;i<poolNum;i++)
			{
				GameObject obj = AddChild(gameObject, itemWidgetPrefab);
				obj.SetActiveRecursively(false);
				itemWidgets.Add(obj);
			}
			grid.Reposition();
 		}
		
		_contents = null;
		
		autoUpdateEnabled = true;
		_isUpdating = false;
	}

	/// <summary>
	/// Springs the panel so that cell position is at the front. Example: Vertical arrangement,
	/// cellWidth 100, position 3 gives a target of default - (300,0,0) + (40,0,0). A SpringPanel is
	/// added if the panel has none.
	/// </summary>
	public void SetPosition(int position)
	{
		Vector3 delta;
		UIGrid.Arrangement arrangement = grid.arrangement;
		if (arrangement == UIGrid.Arrangement.Vertical)
			delta = new Vector3(grid.cellWidth,0);
		else
			delta = new Vector3(0, grid.cellHeight);
		Vector3 newPos = delta * position;

		SpringPanel panel = drag.GetComponent<SpringPanel>();
		if (panel == null) panel = drag.gameObject.AddComponent<SpringPanel>();
		panel.target = _defaultDraggablePanelPositon - newPos + offset;
		panel.enabled = true;
	}
	
	/// <summary>
	/// Item objects without a TDUITableItem are skipped and not added to items. Each name is the
	/// zero-padded index, so 7 becomes "00007".
	/// </summary>
	public void SetContents(object[] contents)
	{
		Clear();
		
		_isUpdating = true;
		autoUpdateEnabled = false;
		
		Vector3 scale = Vector3.zero;
		
		_contents = contents;
		if(contents != null)
		{
			for (int i=0;i<_contents.Length;i++)
			{
				GameObject go = AddChild(grid.gameObject, itemPrefab);
				TDUITableItem item = go.GetComponent<TDUITableItem>();
				if (item == null) continue;
				
				item.content = _contents[i];
				item.seqId = i;
				go.name = string.Format("{0:D5}",i);
				
				// Only the first poolNum items get widgets. _endIndex counts them, so 3 contents
				// with poolNum 5 leave _endIndex at 2.
				if (i < poolNum)
				{
					if( 0 <= i && i < itemWidgets.Count )
					{
						// Widgetを作る
						TDUITableItemWidget widget = itemWidgets[i].GetComponent<TDUITableItemWidget>();
						if(isAttachDraggablePanel)
						{
							widget.GetComponent<UIDragPanelContents>().draggablePanel = drag;
						}
						widget.gameObject.SetActiveRecursively(false);
						item.AddWidget(widget);
						scale = widget.transform.localScale;
					}
					_endIndex++;
				}
				
				items.Add(item);
			}
		}
		
		if (grid.children.Count > 0)
		{
			UIDummyWidget dummy = grid.children[0].GetComponentInChildren<UIDummyWidget>();
			if (dummy != null)
			{
				if (grid.arrangement == UIGrid.Arrangement.Vertical)
				{
					_itemScale = grid.cellWidth;
				}else{
					_itemScale = grid.cellHeight;
				}
			}
		}
		
		// Item Adjust if under very large item list.
		_adjust = _itemScale;
		if (grid.arrangement == UIGrid.Arrangement.Vertical)
		{
			_adjust *= -0.5;
		}else{
			_adjust *= 1.5;
		}
		
		// Asks the grid to reposition on its next update, which then calls OnReposition.
		grid.repositionNow = true;
		
		autoUpdateEnabled = true;
		_isUpdating = false;
	}
	
	/// <summary>
	/// Hides pool widgets still parented to the container, meaning widgets not attached to any
	/// item.
	/// </summary>
	void OnEnable()
	{
		autoUpdateEnabled = true;

		foreach(var obj in itemWidgets)
		{
			if( obj.transform.parent == gameObject.transform )
				obj.SetActiveRecursively(false);
		}
	}

	void OnDisable()
	{
		autoUpdateEnabled = false;
	}

	public List<TDUITableItem> GetContents()
	{
		return items;
	}
	
	/// <summary>
	/// Skipped during rebuilds, during the late destroy pass, and while auto update is off. The
	/// window logic runs only when the scroll position changed and more than one item holds a
	/// widget.
	/// </summary>
	void CoroutineUpdate(float delta)
	{
		if (_isUpdating || _isAwakeCoLateUpdate || _isDetectCoUpdate)
			return;

		_isAwakeCoUpdate = true;

		float pos = grid.arrangement == UIGrid.Arrangement.Vertical ? drag.transform.localPosition.x : drag.transform.localPosition.y;
		
		if (_lastPos != pos && _endIndex > 0)
		{
			List<Transform> list = grid.children;
			
			if (list.Count <= 0)
			{
				_isAwakeCoUpdate = false;
				return;
			}
			
			//イベントで遠くに持って行ってあるオブジェクトのコピー
			List<GameObject> prefabs = new List<GameObject>((GameObject[])itemWidgets.ToArray());

			_lastPos = pos;
			
			//(ドラッグされた量-調整分)/アイテムのサイズ。
			double nextPos = _lastPos - _adjust;
			// Example: Horizontal, _itemScale 80, _adjust 120, maxPerLine 1, pos 440 gives
			// (440-120)/80 = 4, then 3 after the decrement. Example: Vertical, _itemScale 100,
			// _adjust -50, pos -250 gives -200/100 = -2, flipped to 2.
			int page = (int) (nextPos / _itemScale) * grid.maxPerLine;
			if (grid.arrangement == UIGrid.Arrangement.Vertical)
			{
				page *= -1;
			}else{
				page--;
			} 
			
			if (page < 0) page = 0;
			if (page > list.Count - poolNum) page = list.Count - poolNum;

			// A forward jump past the whole window hands out every slot in order and resets
			// _baseIndex. A smaller step hands out only the slots of the items that left view,
			// starting at _baseIndex, to the items after _endIndex.
			if (page > _startIndex)
			{
				if (page > _endIndex)
				{
					for (int i=0;i<poolNum;i++)
					{
						TDUITableItem item = list[page + i].gameObject.GetComponent<TDUITableItem>();
						TDUITableItemWidget prefab = prefabs[i].GetComponent<TDUITableItemWidget>();
						if(isAttachDraggablePanel)
						{
							prefab.GetComponent<UIDragPanelContents>().draggablePanel = drag;
						}
						item.AddWidget(prefab);
					}
					_baseIndex = 0;
				}else{
					for (int i=0;i<page-_startIndex;i++)
					{
						TDUITableItem item = list[_endIndex + i + 1].gameObject.GetComponent<TDUITableItem>();
						int index = (_baseIndex + i) % poolNum;
						GameObject prefab = prefabs[index];

						if(prefab != null)
						{
							TDUITableItemWidget itemWidget = prefab.GetComponent<TDUITableItemWidget>();
							if(itemWidget != null)
							{
								if(isAttachDraggablePanel)
								{
									itemWidget.GetComponent<UIDragPanelContents>().draggablePanel = drag;
								}
								item.AddWidget(itemWidget);
							}
						}
					}
					_baseIndex = (_baseIndex + page - _startIndex) % poolNum;
				}
				
				_startIndex = page;
				_endIndex = page + poolNum - 1;
			}else if (page < _startIndex)
			{
				if (page + poolNum - 1 < _startIndex)
				{
					for (int i=0;i<poolNum;i++)
					{
						TDUITableItem item = list[page + i].gameObject.GetComponent<TDUITableItem>();
						TDUITableItemWidget prefab = prefabs[i].GetComponent<TDUITableItemWidget>();
						if(isAttachDraggablePanel)
						{
							prefab.GetComponent<UIDragPanelContents>().draggablePanel = drag;
						}
						item.AddWidget(prefab);
					}
					_baseIndex = 0;
				}else{
					for (int i=_startIndex-page;i>0;i--)
					{
						if( 0 <= _startIndex - i && _startIndex - i < list.Count )
						{
							TDUITableItem item = list[_startIndex - i].gameObject.GetComponent<TDUITableItem>();
							int index = (_baseIndex + poolNum - i) % poolNum;

							TDUITableItemWidget prefab = prefabs[index].GetComponent<TDUITableItemWidget>();
							if(isAttachDraggablePanel)
							{
								prefab.GetComponent<UIDragPanelContents>().draggablePanel = drag;
							}
							item.AddWidget(prefab);
						}
					}
					
					_baseIndex = (_baseIndex + poolNum - (_startIndex - page)) % poolNum;
				}

				_startIndex = page;
				_endIndex = page + poolNum - 1;
			}
		}

		// Redraws the panel on every call, even when nothing moved.
		drag.panel.UpdateDrawcalls();
		drag.panel.Refresh();

		_isAwakeCoUpdate = false;
	}
	
	/// <summary>
	/// Clamps _startIndex into the list and gives item i pool slot i across the window, for i below
	/// the pool size. Slots with no item are reparented to the container and hidden. Exceptions are
	/// logged, not rethrown.
	/// </summary>
	void OnReposition()
	{
		try
		{
			List<Transform> list = grid.children;
			if (list.Count > 0)
			{
				if (_startIndex > list.Count - poolNum) _startIndex = list.Count - poolNum;
				if (_startIndex < 0) _startIndex = 0;
				_endIndex = _startIndex + poolNum - 1;
				List<GameObject> prefabs = new List<GameObject>((GameObject[])itemWidgets.ToArray());
				
				for (int i=0;i<_startIndex;i++)	
				{
					if(i < itemWidgets.Count && i < list.Count)
						prefabs[i].SetActiveRecursively(false);
				}
				
				for (int i=_startIndex;i<=_endIndex;i++)
				{
					if(i < itemWidgets.Count)
					{
						if (i < list.Count)
						{
							TDUITableItem item = list[i].gameObject.GetComponent<TDUITableItem>();
							TDUITableItemWidget prefab = prefabs[i].GetComponent<TDUITableItemWidget>();
							if(isAttachDraggablePanel)
							{
								prefab.GetComponent<UIDragPanelContents>().draggablePanel = drag;
							}
							item.AddWidget(prefab);
						}else{
							prefabs[i].transform.parent = transform;
							prefabs[i].SetActiveRecursively(false);
						}
					}
				}
				
				for (int i=_endIndex+1;i<itemWidgets.Count;i++)
				{
					prefabs[i].SetActiveRecursively(false);
				}
			}else{
				foreach(var obj in itemWidgets)
				{
					obj.transform.parent = transform;
					obj.SetActiveRecursively(false);
				}
			}
		}catch(System.Exception e){
			Debug.Log(e);
		}
	}
	
	/// <summary>
	/// Starts one destroy-pass coroutine every frame.
	/// </summary>
	void LateUpdate()
	{
		StartCoroutine(_CoroutineLateUpdate());
	}
		
	/// <summary>
	/// 配置の修正を行う。
	/// </summary>
	/// <returns>
	/// IEnumerator
	/// </returns>
	IEnumerator _CoroutineLateUpdate()
	{
		// 修正待ち
		while(_isAwakeCoUpdate)
		{
			yield return 0;
		}

		_isAwakeCoLateUpdate = true;
		
		while(_destroyTarget.Count > 0)
		{
			GameObject obj = _destroyTarget[0];
			_destroyTarget.RemoveAt(0);
			GameObject.Destroy(obj);
		}
		_destroyTarget.Clear();
		
		_isAwakeCoLateUpdate = false;
	}
}
