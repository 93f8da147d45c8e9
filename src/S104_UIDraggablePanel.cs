/*
 * Links a vertically scrolling card list to a detail view. Each tick from UpdateManager, the
 * panel's y position divided by widgetHeight picks a child. That child's card widget is zoomed to
 * 1.5x, the previously zoomed one is shrunk back, and its card data is sent to detail.
 * SelectTarget scrolls the panel and its clip range to a card matched by seqId, or to the first
 * item when given null. updateEnable gates the per-tick work and is cleared on disable or scene
 * removal. OnReposition resets _lastIndex so the next tick reselects after the table rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

public class S104_UIDraggablePanel : UIDraggablePanel
{
	public int updateOrder;
	public UITable table;
	public S104_CardDetail				detail;
	public TDUITableContainer container;
	public float						widgetHeight = 180f;
	UICenterOnChild						center;
	TDUITableItem						_prevItem;
	/// <summary>
	/// Index of the last selected child; -1 forces the next tick to select again.
	/// </summary>
	int									_lastIndex = -1;
	public bool							updateEnable;
	TDCardData							_currentData;
	#region MonoBehaviour

	private void Start ()
	{
		table.onReposition		= OnReposition;
		// Registered once in Start; whether the callback does any work is decided by updateEnable.
		UpdateManager.AddCoroutine(this, updateOrder, CoroutineUpdate);
	}

	private void OnEnable()
	{
		updateEnable = true;
	}

    void OnRemoveScene ()
    {
        updateEnable = false;
    }

	void OnDisable ()
	{
		updateEnable = false;
	}

	private void CoroutineUpdate(float delta)
	{
		if (updateEnable) {
			List<Transform> childs = table.children; //Transformリスト取得
			if (childs.Count == 0)
				return;

			// For example, y = 400 with widgetHeight 180 gives index 2. The cast truncates and the
			// clamp keeps the index inside the child list.
			int index = (int)(transform.localPosition.y / widgetHeight);//セルの高さで割ってIndex算出

			index = Mathf.Clamp (index, 0, childs.Count - 1);
			// An unchanged index skips the component lookups below.
			if (_lastIndex == index)
				return;

			if (childs.Count > index) {
				Transform obj = childs [index];
				if (obj) {
					TDUITableItem item = obj.GetComponentInChildren<TDUITableItem> ();
					if (item != null) {
						if (item != _prevItem) {
							ResetPrevItem ();
						}
						S104_TableItemWidget item_small =
								item.gameObject.GetComponentInChildren<S104_TableItemWidget> ();
						if (item_small != null) {
							TweenScale tween = item_small.gameObject.GetComponentInChildren<TweenScale> ();
							tweenZoom (tween);
							_prevItem = item;
							_currentData = item_small.cardData;
							detail.SetCardData (_currentData);
							// _lastIndex is updated only when a card widget is found, so a child
							// without one is retried on the next tick.
							_lastIndex = index;
						}
					}
				}
			} else {
				_lastIndex = index;
				detail.SetCardData (null);
				ResetPrevItem ();
			}
		}
	}

	/// <summary>
	/// Both tween helpers set the target scale, reset the tween and play it forward: one back to
	/// scale one, the other to 1.5 in x and y.
	/// </summary>
	public void tweenReset(TweenScale tweenScale)
	{
		if (tweenScale != null) {
			tweenScale.to = Vector3.one;

			tweenScale.Reset ();
			tweenScale.Play (true);
		}
	}

	public void tweenZoom(TweenScale tweenScale)
	{
		if (tweenScale != null) {
			tweenScale.to = new Vector3 (1.5f, 1.5f, 1f);

			tweenScale.Reset ();
			tweenScale.Play (true);
		}
	}

	public void SelectTarget(TDCardData carddata)
	{
		List<Transform> childs = table.children; //Transformリスト取得
		if (childs.Count == 0)
			return;

		TDUITableItem item = null;
		if (null != carddata) {
			for (int i = 0; i < childs.Count; ++i) {
				Transform obj = childs [i];
				item = obj.GetComponentInChildren<TDUITableItem> ();
				if (item != null && item.content != null) {
					TDCardData cardData = item.content as TDCardData;
					if (cardData != null && cardData.seqId == carddata.seqId) {

						UIPanel mPanel = gameObject.GetComponent<UIPanel> ();
						if (mPanel != null) {
							// プレハブの初期設定では中心が0なので、スクロールバーの表示がおかしくなるので修正
							Vector3 p = transform.localPosition;
							// Centers row i. For example, i = 3 with widgetHeight 180 gives y =
							// 630, and the clip center moves by the same amount in the opposite
							// direction so the visible area stays aligned.
							p.y = i * widgetHeight + widgetHeight / 2f;
							transform.localPosition = p;
							Vector4 clip = mPanel.clipRange;
							clip.y = i * -widgetHeight - widgetHeight / 2f;
							mPanel.clipRange = clip;
						}
						
						break;
					}
				}
			}
		} else {
			// Null selects the first child and scrolls by half a cell.
			Transform obj = childs [0];
			item = obj.GetComponentInChildren<TDUITableItem> ();

			UIPanel mPanel = gameObject.GetComponent<UIPanel> ();
			if (mPanel != null) {
				// プレハブの初期設定では中心が0なので、スクロールバーの表示がおかしくなるので修正
				Vector3 p = transform.localPosition;
				p.y =  widgetHeight / 2f;
				transform.localPosition = p;
				Vector4 clip = mPanel.clipRange;
				clip.y = -widgetHeight / 2f;
				mPanel.clipRange = clip;
			}
		}

		if (item != null) {
			if (item != _prevItem) {
				ResetPrevItem ();
			}
			S104_TableItemWidget item_small =
					item.gameObject.GetComponentInChildren<S104_TableItemWidget> ();
			Debug.Log (item_small != null);
			if (item_small != null) {
				TweenScale tween = item_small.gameObject.GetComponentInChildren<TweenScale> ();
				Debug.Log (tween != null);
				tweenZoom (tween);
				// Unlike the update loop, this path does not change _currentData, detail or
				// _lastIndex.
				_prevItem = item;
			}
		}
	}

	/// <summary>
	/// Returns the previously zoomed widget to scale one and forgets it.
	/// </summary>
	private void ResetPrevItem()
	{
		if (_prevItem != null) {
			S104_TableItemWidget item_small =
					_prevItem.gameObject.GetComponentInChildren<S104_TableItemWidget> ();
			if (item_small != null) {
				TweenScale tween = item_small.gameObject.GetComponentInChildren<TweenScale> ();
				tweenReset (tween);
			}
			_prevItem = null;
		}
	}

	private void OnReposition()
	{
		// テーブル内リポジション完了待ち
		_lastIndex = -1;
		ResetPrevItem ();
	}
	#endregion
}
