/*
 * Shows a long list in a scrollable NGUI table while creating only poolNum display widgets. Every
 * content entry gets a TDUITableItem row under the table, and the pooled widgets are moved onto
 * whichever rows are in view. SetContents or Clear resets state and builds the rows. The per-frame
 * CoroutineUpdate, registered with UpdateManager, turns the panel's y position into a start row
 * and rebinds widgets as a ring buffer, and OnReposition rebinds them after the table lays out.
 * Replaced pool widgets are queued and destroyed by the LateUpdate coroutine once no update pass
 * is running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TDUITableContainer : MonoBehaviour
{
	public int updateOrder = 0;
	public UIDraggablePanel drag = null;
	public UITable table = null;
	private object[] _contens = null;
	private bool _isUpdating = false;
	private float _lastPos = 0f;
	/// <summary>
	/// Rows _startIndex to _endIndex hold pool widgets, and _endIndex -1 means none do; _baseIndex
	/// is the pool slot bound to row _startIndex, so row _startIndex + k uses slot (_baseIndex + k)
	/// % poolNum.
	/// </summary>
	private int _baseIndex = 0;
	private int _startIndex = 0;
	private int _endIndex = -1;
	/// <summary>
	/// _adjustY shifts the scroll position by half the rows the pool has beyond what the clip area
	/// shows; _itemHeight is one row's height including padding.
	/// </summary>
	private double _adjustY = 0;
	private double _itemHeight = 0;
	public bool isAttachDraggablePanel = false;

	[SerializeField]
	public GameObject itemWidgetPrefab = null;
	[SerializeField]
	public GameObject itemPrefab = null;
	public int poolNum = 0;

	private bool _init = false;
	/// <summary>
	/// _isDetectCoUpdate blocks CoroutineUpdate while auto update is off, _isAwakeCoUpdate makes
	/// the late coroutine wait during an update pass, and _isAwakeCoLateUpdate blocks updates while
	/// queued widgets are destroyed.
	/// </summary>
	private bool _isDetectCoUpdate = false;
	private bool _isAwakeCoUpdate = false;
	private bool _isAwakeCoLateUpdate = false;
	public bool destroyPanelFlg = false;

	private List<GameObject> itemWidgets = new List<GameObject>();
	public  List<TDUITableItem> items = new List<TDUITableItem>();
	private List<GameObject> _destroyTarget = new List<GameObject>();

	// Use this for initialization
	private void Awake() {
		// The pool starts as inactive children of this container and is activated only when
		// AddWidget attaches a widget to a row.
		for(int i = 0; i < poolNum; i++) {
			GameObject obj = AddChild(gameObject, itemWidgetPrefab);
			obj.SetActiveRecursively(false);
			itemWidgets.Add(obj);
		}
		table.onReposition = OnReposition;
		_init = true;
	}

	/// <summary>
	/// On, it registers CoroutineUpdate at updateOrder, but only while this component is enabled;
	/// off, it sets _isDetectCoUpdate so later CoroutineUpdate calls return at once.
	/// </summary>
	private bool autoUpdateEnabled
	{
		set
		{
			if (value) {
				if (enabled == true) {
					_isDetectCoUpdate = false;
					UpdateManager.AddUpdate(this, updateOrder, CoroutineUpdate);
				}
			} else {
				_isDetectCoUpdate = true;
				StopCoroutine("CoroutineUpdate");
			}
		}
	}

	public int baseIndex
	{
		get { return _baseIndex; }
	}

	public int startIndex
	{
		get { return _startIndex; }
	}

	public int endIndex
	{
		get { return _endIndex; }
	}

	public bool init
	{
		get { return _init; }
	}

	public object[] contentDatas
	{
		get { return _contens; }
	}

	/// <summary>
	/// Setting Transform.parent keeps world values, so the prefab's local position, rotation and
	/// scale are restored after reparenting, and the parent's layer is copied. With destroyPanelFlg
	/// set, a UIPanel on the new object is removed.
	/// </summary>
	public GameObject AddChild(GameObject parent, GameObject prefab) {
		if (prefab == null)
			return null;
		GameObject go = Instantiate(prefab) as GameObject;
		if (go != null && parent != null) {
			Transform t = go.transform;
			Vector3 pos = t.localPosition;
			Quaternion rot = t.localRotation;
			Vector3 scale = t.localScale;
			t.parent = parent.transform;
			t.localPosition = pos;
			t.localRotation = rot;
			t.localScale = scale;
			go.layer = parent.layer;
			if (destroyPanelFlg) {
				UIPanel panel = go.GetComponent<UIPanel>();
				if (panel != null) {
					Debug.Log("I Have Panel");
					Destroy(panel);
				}
			}
		}
		return go;
	}
	
	public void Clear() {
		// _isUpdating and the disabled auto update keep CoroutineUpdate out while state is
		// rebuilt.
		drag.SetDragAmount(0, 0, true);
		_isUpdating = true;
		
		autoUpdateEnabled = false;
		
		// With no rows nothing is reset here, though _contens is still cleared below.
		if (table.children.Count > 0) {
			
			items.Clear();
			
			_lastPos = 0f;
			_baseIndex = 0;
			_startIndex = 0;
			_endIndex = -1;
			_adjustY = 0;
			_itemHeight = 0;
			
			// Old pool widgets may sit under rows about to be destroyed, so each is queued once
			// for deferred destruction and a fresh pool is built.
			foreach (var item in itemWidgets) {
				if (_destroyTarget.IndexOf(item) < 0) {
					_destroyTarget.Add(item);
				}
			}

			itemWidgets.Clear();

			List<Transform> children = table.children;
			foreach (Transform child in children) {
				Destroy(child.gameObject);
			}
			children.Clear();

			table.repositionNow = true;
			Vector3 vTransform = drag.transform.localPosition;
			vTransform.x = drag.relativePositionOnReset.x;
			vTransform.y = drag.relativePositionOnReset.y;
			drag.transform.localPosition = vTransform;
			
			for(int i = 0; i < poolNum; i++) {
				GameObject obj = AddChild(gameObject, itemWidgetPrefab);
				obj.SetActiveRecursively(false);
				itemWidgets.Add(obj);
			}
		}
		
		_contens = null;
		
		autoUpdateEnabled = true;
		_isUpdating = false;
	}
	
	public void SetContents(object[] contents) {
		drag.SetDragAmount(0, 0, true);
		_isUpdating = true;
		
		autoUpdateEnabled = false;

		table.Reposition();
		
		if (table.children.Count > 0) {
		
			items.Clear();
			
			_lastPos = 0f;
			_baseIndex = 0;
			_startIndex = 0;
			_endIndex = -1;
			_adjustY = 0;
			_itemHeight = 0;
			
			foreach (var item in itemWidgets) {
				if (_destroyTarget.IndexOf(item) < 0) {
					_destroyTarget.Add(item);
				}
			}

			itemWidgets.Clear();
			
			List<Transform> children = table.children;
			foreach (Transform child in children) {
				Destroy(child.gameObject);
			}
			children.Clear();

			Vector3 vTransform = drag.transform.localPosition;
			vTransform.x = drag.relativePositionOnReset.x;
			vTransform.y = drag.relativePositionOnReset.y;
			drag.transform.localPosition = vTransform;
	
			Vector4 clipRange = drag.panel.clipRange;
			// The clip centre moves opposite to the panel offset so the clipped area matches the
			// reset position.
			clipRange.y = drag.relativePositionOnReset.y * -1;
			drag.panel.clipRange = clipRange;

			table.Reposition();

			for(int i = 0; i < poolNum; i++) {
				GameObject obj = AddChild(gameObject, itemWidgetPrefab);
				obj.SetActiveRecursively(false);
				itemWidgets.Add(obj);
			}
		}
		
		Vector3 defaultScale = Vector3.zero;
		_contens = contents;
		if (contents != null) {
		
			// Only the first poolNum rows get a widget now, and _endIndex counts them: 10 entries
			// with poolNum 6 leave it at 5. A row whose prefab lacks TDUITableItem is left out of
			// items but stays under the table.
			for(int i = 0; i < _contens.Length; i++) {
				GameObject itemObj = AddChild(table.gameObject, itemPrefab);
				TDUITableItem listItem = itemObj.GetComponent<TDUITableItem>();
				if (listItem == null) {
					continue;
				}
				listItem.content = _contens[i];
				if (i < poolNum) {
					TDUITableItemWidget widget = itemWidgets[i].GetComponent<TDUITableItemWidget>();
					if (isAttachDraggablePanel) {
						widget.GetComponent<UIDragPanelContents>().draggablePanel = drag;
					}
					widget.gameObject.SetActiveRecursively(false);
					listItem.AddWidget(widget);
					defaultScale = widget.transform.localScale;
					_endIndex++;
				}
				items.Add(listItem);
			}
		}

		if (table.children.Count > 0) {
			// Row height is the first row's UIDummyWidget y scale plus top and bottom padding,
			// e.g. 100 + 2 * 5 = 110.
			UIDummyWidget dummy = table.children[0].GetComponentInChildren<UIDummyWidget>();
			if (dummy != null) {
				_itemHeight = (dummy.gameObject.transform.localScale.y + table.padding.y * 2);
			}
		}

		float height = drag.panel.clipRange.w;
		// Clip height 400 with _itemHeight 110 gives 3 + 1 = 4 visible rows; poolNum 6 in one
		// column covers 6, so blankNum 2 and _adjustY = 2 * 0.5 * 110 = 110.
		int itemDrawNum = (int)(height / _itemHeight) + (Convert.ToInt32((height % _itemHeight) > 0));
		int drawWidgetNum = (poolNum / table.columns) + (Convert.ToInt32((poolNum % table.columns) > 0));
		int blankNum = drawWidgetNum - itemDrawNum;
		if (blankNum > 0) {
			_adjustY = blankNum * 0.5f * _itemHeight;
		}
		table.repositionNow = true;

		autoUpdateEnabled = true;
		_isUpdating = false;
	}

	private void OnEnable() {
		autoUpdateEnabled = true;
	}

	private void OnDisable() {
		autoUpdateEnabled = false;
	}

	public List<TDUITableItem> GetContents() {
		return items;
	}
	
	private void CoroutineUpdate(float delta) {
		if (_isUpdating || _isAwakeCoLateUpdate || _isDetectCoUpdate) {
			return;
		}
		
		_isAwakeCoUpdate = true;
		
		// Work is skipped unless the y position moved and at least two rows hold widgets.
		if (_lastPos != drag.transform.localPosition.y && _endIndex > 0) {
			//	高さを気にしない動的リスト
			List<Transform> children = table.children;
			
			if (children.Count <= 0) {
				_isAwakeCoUpdate = false;
				return;
			}

			List<GameObject> widgetPool = new List<GameObject>(itemWidgets.ToArray());

			_lastPos = drag.transform.localPosition.y;

			double nextPos = _lastPos - _adjustY;
			
			// Whole rows scrolled past, times columns to index the flat child list: y 550 with
			// _adjustY 110 and _itemHeight 110 gives (440 / 110) * 1 = 4, then clamped to the
			// range 0 to children.Count - poolNum.
			int _nextStartIndex =  (int)(nextPos / _itemHeight) * table.columns;
			
			if (_nextStartIndex < 0) {
				_nextStartIndex = 0;
			}
			
			if (_nextStartIndex > (children.Count - poolNum)) {
				_nextStartIndex = children.Count - poolNum;
			}

			//	上にずれ続けた時
			if (_nextStartIndex > _startIndex) {
				//	シフトインデックスが表示しているインデックスの大きさを超えるか
				if (_nextStartIndex > _endIndex) {
					
					// No overlap with the old window, so every slot is rebound in order from slot
					// 0.
					for (int i = 0; i < poolNum; i++) {
						TDUITableItem newItem = children[_nextStartIndex + i].gameObject.GetComponent<TDUITableItem>();
						TDUITableItemWidget newWidget = widgetPool[i].GetComponent<TDUITableItemWidget>();
							
						if (isAttachDraggablePanel) {
							newWidget.GetComponent<UIDragPanelContents>().draggablePanel = drag;
						}
						
						newItem.AddWidget(newWidget);
					}
					
					//	リングバッファのインデックスを元に戻す
					_baseIndex = 0;
				} else {
					// Overlapping forward move: only rows past the old _endIndex need widgets,
					// taking slots freed at the ring's front. With poolNum 6, window 0-5 and base
					// 0, a new start of 2 gives rows 6 and 7 slots 0 and 1, base 2 and window 2-7.
					for (int i = 0; i < _nextStartIndex - _startIndex; i++) {
						TDUITableItem newItem = children[_endIndex + i + 1].gameObject.GetComponent<TDUITableItem>();

						int widgetIndex = (_baseIndex + i) % poolNum;
						GameObject obj = widgetPool[widgetIndex];
						if (obj != null) {
							TDUITableItemWidget newWidget = obj.GetComponent<TDUITableItemWidget>();
							if (newWidget != null) {

								if (isAttachDraggablePanel) {
									newWidget.GetComponent<UIDragPanelContents>().draggablePanel = drag;
								}
								
								newItem.AddWidget(newWidget);
							}
						}
					}
					
					_baseIndex = (_baseIndex + (_nextStartIndex - _startIndex)) % poolNum;
				}
				
				_startIndex = _nextStartIndex;
				_endIndex = _nextStartIndex + poolNum - 1;
				
			//	下にずれ続けた時
			} else if (_nextStartIndex < _startIndex) {
				//	シフトしたインデックスがこのインデックスの大きさ以下か
				if ((_nextStartIndex + poolNum - 1) < _startIndex) {
					for (int i = 0; i < poolNum; i++) {
						TDUITableItem newItem = children[_nextStartIndex + i].gameObject.GetComponent<TDUITableItem>();
						TDUITableItemWidget newWidget = widgetPool[i].GetComponent<TDUITableItemWidget>();
						
						if (isAttachDraggablePanel) {
							newWidget.GetComponent<UIDragPanelContents>().draggablePanel = drag;
						}
						
						newItem.AddWidget(newWidget);
					}
					
					//	リングバッファのインデックスを元に戻す
					_baseIndex = 0;
				} else {
					// Overlapping backward move: rows before the old start take slots behind the
					// base. From window 2-7 with base 2 to start 0, row 0 takes slot (2 + 6 - 2) %
					// 6 = 0, row 1 slot 1, and base returns to 0.
					for (int i = _startIndex - _nextStartIndex; i > 0; i--) {
						if (0 <= (_startIndex - i) && (_startIndex - i) < children.Count) {
							TDUITableItem newItem = children[_startIndex - i].gameObject.GetComponent<TDUITableItem>();
							
							int widgetIndex = (_baseIndex + poolNum - i) % poolNum;
							TDUITableItemWidget newWidget = widgetPool[widgetIndex].GetComponent<TDUITableItemWidget>();

							if (isAttachDraggablePanel) {
								newWidget.GetComponent<UIDragPanelContents>().draggablePanel = drag;
							}

							newItem.AddWidget(newWidget);
						}
					}
					
					_baseIndex = (_baseIndex + poolNum - (_startIndex - _nextStartIndex)) % poolNum;
				}
				
				_startIndex = _nextStartIndex;
				_endIndex = _nextStartIndex + poolNum - 1;
			}
		}

		// The panel is refreshed on every pass that gets this far, whether or not the window
		// moved.
		drag.panel.UpdateDrawcalls();
		drag.panel.Refresh();
		_isAwakeCoUpdate = false;
	}
	
	/// <summary>
	/// Clamps the window to the row count and binds pool widget k to row _startIndex + k; exceptions
	/// are only logged.
	/// </summary>
	void OnReposition() {
		try {
			List<Transform> children = table.children;
	
			if (children.Count > 0) {
				if (_startIndex > children.Count - poolNum) {
					_startIndex = children.Count - poolNum;
				}
				
				if (_startIndex < 0) {
					_startIndex = 0;
				}
				
				_endIndex = _startIndex + poolNum - 1;
				_baseIndex = 0;
				
				List<GameObject> widgetPool = new List<GameObject>(itemWidgets.ToArray());
				
				// Slots numbered below _startIndex are hidden; those the next loop binds are shown
				// again by AddWidget.
				for (int i = 0; i < _startIndex; i++) {
					if (i < itemWidgets.Count && i < children.Count) {
						widgetPool[i].SetActiveRecursively(false);
					}
				}

				for (int i = _startIndex; i <= _endIndex; i++) {
					if (i - _startIndex < itemWidgets.Count) {
						if (i < children.Count) {
							TDUITableItem newItem = children[i].gameObject.GetComponent<TDUITableItem>();
							TDUITableItemWidget newWidget = widgetPool[i - _startIndex].GetComponent<TDUITableItemWidget>();
						
							if (isAttachDraggablePanel) {
								newWidget.GetComponent<UIDragPanelContents>().draggablePanel = drag;
							}
						
							newItem.AddWidget(newWidget);
						} else {
							// A slot whose row number is past the last row goes back under the
							// container, hidden.
							widgetPool[i - _startIndex].transform.parent = transform;
							widgetPool[i - _startIndex].SetActiveRecursively(false);
						}
					}
				}

				for (int i = _endIndex + 1 - _startIndex; i < itemWidgets.Count; i++) {
					widgetPool[i].SetActiveRecursively(false);
				}
			} else {
				foreach (GameObject item in itemWidgets) {
					item.transform.parent = transform;
					item.SetActiveRecursively(false);
				}
			}
		} catch (Exception e) {
			Debug.Log(e);
		}
	}

	void LateUpdate() {
		// A new coroutine starts every frame; each waits out a running update pass, then empties
		// _destroyTarget.
		StartCoroutine(_CoroutineLateUpdate());
	}

	private IEnumerator _CoroutineLateUpdate() {
		while (_isAwakeCoUpdate) {
			yield return 0;
		}

		_isAwakeCoLateUpdate = true;
		while (_destroyTarget.Count > 0) {
			var obj = _destroyTarget[0];
			_destroyTarget.RemoveAt(0);
			Destroy(obj);
		}
		_destroyTarget.Clear();

		_isAwakeCoLateUpdate = false;
	}
}
