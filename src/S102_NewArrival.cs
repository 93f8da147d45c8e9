/*
 * Drives the new-arrivals screen, which has a tab-filtered list of event items and a detail view
 * that opens over it. OnStartScene fetches data through GetMyPageInfo when no events are cached
 * and rebuilds the list with UpdateList. If the scene was opened with an eventId, it also switches
 * to that event's tab and opens its detail. Tapping an item creates a copy of it above the detail
 * panel, fills the detail labels and runs CoShowDetail, which reveals the panel by growing its
 * clip height. CoCloseDetail reverses this and destroys the copy. _isInitialized keeps the tab
 * handlers from rebuilding the list before start-up ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S102_NewArrival : MonoBehaviour 
{
	// detail
	public UIWidget				tabWindow;
	public GameObject			tabMainInside;	
	public UIPanel				detailPanel;
	public S102_LinkText		detailLink;
	public UILabel				detailSubTitle;
	public UIDraggablePanel		detailLabelDragPanel;
	public UILabel				detailLabel;
	public UILabel				detailDummyLabel;	// dragPanel用のレンダリング

	AnimationOrTween.Direction	direction;
	/// <summary>
	/// The detail-view copy of a tapped item; while it is non-null the detail is open, and
	/// OnRemoveScene closes it before leaving.
	/// </summary>
	GameObject					cloneObject;
	
	// event panel
	public GameObject		prefab_event;
	public UITable			eventRoot;
	
	public UIDraggablePanel	eventPanel;
	
	public UICheckbox		tabEvent;
	public UICheckbox		tabManagement;
	
	private bool 			_isInitialized = false;
	/// <summary>
	/// 1:イベント表示 2:管理表示
	/// </summary>
	int showType = 1;
	/// <summary>
	/// Event to open on start; OnStartScene acts on it only when it is greater than zero, so -1
	/// means none.
	/// </summary>
	private int _firstShowEventId = -1;
	
	/// <summary>
	/// Resets start-up state, so a re-entered scene neither reopens an earlier event nor accepts
	/// tab changes too early.
	/// </summary>
	private void OnAwakeScene(TDSceneEvent ev){
		_firstShowEventId = -1;
		_isInitialized = false;
	}
	
	IEnumerator OnStartScene( TDSceneEvent ev )
	{
		if (ev.data != null) {
			// Only a Dictionary<string, int> is read, and its eventId key must be present or the
			// indexer throws.
			Dictionary<string, int> param = ev.data as Dictionary<string, int>;
			if (param != null) {
				_firstShowEventId = param["eventId"];
			}
		}
		yield return TDSceneManager.instance.HideCustomBackground();
		showType = 1;
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		NaviCharacter.main.HideCharacter( NaviCharacter.Position.None, true );
		
		TDDataManager dm = TDDataManager.instance;
		if( dm.eventData.Count == 0 )
		{
			// Data is requested only when no events are cached yet.
			yield return StartCoroutine( "GetMyPageInfo" );
		}
		
		if (_firstShowEventId > 0) {
			int tabType = showType;
			// The tab comes from the last event whose id matches; if none matches, the current
			// showType of 1 is kept.
			foreach (TDEventData evdt in dm.eventData) {
				if (evdt.id == _firstShowEventId) {
					tabType = evdt.type;
				}
			}
			showType = tabType;
			tabEvent.isChecked = showType == 1;
			tabManagement.isChecked = showType == 2;
			yield return StartCoroutine( "UpdateList" );
			yield return 0;
			foreach (Transform eventTrans in eventRoot.children) {
				S102_EventListItem evItem = eventTrans.gameObject.GetComponent<S102_EventListItem>();
				if (evItem != null && evItem.data.id == _firstShowEventId) {
					yield return 0;
					OnTapItem(evItem);
					break;
				}
			}
		}
		else {
			yield return StartCoroutine( "UpdateList" );
		}
		_isInitialized = true;
	}
	
	IEnumerator OnRemoveScene()
	{
		TDSceneManager.instance.LockSceneChange();
		// Stops any list rebuild, and keeps scene changes locked until an open detail has finished
		// closing.
		StopCoroutine( "UpdateList" );
		if( cloneObject != null )
		{
			yield return StartCoroutine( CoCloseDetail() );
		}
		TDSceneManager.instance.UnlockSceneChange(false);
	}
	
	/// <summary>
	/// Builds the detail view for item. A new prefab instance is moved under tabMainInside, given
	/// the same data and snapped to tabWindow, and the list is hidden. The tab colliders stay off
	/// until CoCloseDetail destroys the copy.
	/// </summary>
	public void OnTapItem( S102_EventListItem item )
	{
		SetEnabledCheckBoxes(false);
		GameObject eventClone = TDGameObjectUtility.CreateObjectFromPrefab( prefab_event, eventRoot.transform );
		S102_EventListItem eventCloneItem = eventClone.GetComponent<S102_EventListItem>();
		cloneObject = eventCloneItem.gameObject;	// クローンをクローン化する
		cloneObject.transform.parent = tabMainInside.gameObject.transform;
		cloneObject.transform.localScale = Vector3.one;
		eventCloneItem.enabledBannerTap = true;
		eventCloneItem.SetData(item.data);
		// A missing or empty link disables the banner tap and empties the link label, which makes
		// S102_LinkText hide its underline.
		if ( item.data.link == null || item.data.link == string.Empty) {
			eventCloneItem.enabledBannerTap = false;
			detailLink.labelText = string.Empty;
		}
		else {
			eventCloneItem.enabledBannerTap = true;
			// An empty linkTitle falls back to a fixed default title.
			detailLink.labelText = ((item.data.linkTitle == null || item.data.linkTitle == string.Empty) ? "[33aaff]>>連結[ffffff]" : item.data.linkTitle);
		}
		detailLink.targetUrl = item.data.link;
		detailLabel.text = item.data.text;
		detailDummyLabel.text = item.data.text;	// drag panel
		detailSubTitle.text = 	(item.data.subTitle == string.Empty) ? "詳細" : item.data.subTitle;
		
		// event item snap on
		var snap = cloneObject.AddComponent<SnapTarget>();
		// Places the copy at half of tabWindow's x scale and 215 units down, matching the -215
		// clip y that CoShowDetail gives the detail drag panel.
		snap._offset = new Vector3( tabWindow.transform.localScale.x * 0.5f, -215f, 0 );
		snap._target = tabWindow;
		detailLabelDragPanel.SetDragAmount( 0, 0, true );
		detailLabelDragPanel.Drag( Vector2.zero );
		eventRoot.gameObject.SetActiveRecursively( false );
		StartCoroutine( CoShowDetail() );	// background has panel
	}
	
	/// <summary>
	/// Before start-up ends this does nothing. Afterwards it restarts UpdateList, so only one
	/// rebuild runs at a time.
	/// </summary>
	public void OnShowEvent()
	{
		if (_isInitialized) {
			showType = 1;
			StopCoroutine("UpdateList");
			StartCoroutine("UpdateList");
		}
			
	}
	
	public void OnShowManagement()
	{
		if (_isInitialized) {
			showType = 2;
			StopCoroutine("UpdateList");
			StartCoroutine("UpdateList");
		}
	}
	
	/// <summary>
	/// Resets the scroll position, destroys every existing row and creates one row for each event
	/// whose type equals showType. Each row gets target set so its taps reach OnTapItem, and its
	/// banner tap is turned off. After one frame, the SpringPanel target is set back to the reset
	/// position, so a running spring does not carry the panel away.
	/// </summary>
	IEnumerator UpdateList()
	{
		eventPanel.SetDragAmount( 0, 0, true );
		Vector3 pos = eventPanel.transform.localPosition;
		pos.x = eventPanel.relativePositionOnReset.x;
		pos.y = eventPanel.relativePositionOnReset.y;
		eventPanel.transform.localPosition = pos;
		
		TDDataManager dm = TDDataManager.instance;
		S102_EventListItem[] objs = eventRoot.GetComponentsInChildren<S102_EventListItem>();
		for( int i = objs.Length - 1; i >= 0; --i )
		{
			Destroy( objs[i].gameObject );
			objs[i] = null;
		}
		
		foreach( TDEventData ed in dm.eventData )
		{
			if(ed.type == showType){
				GameObject	ev = TDGameObjectUtility.CreateObjectFromPrefab( prefab_event, eventRoot.transform );
				S102_EventListItem item = ev.GetComponent<S102_EventListItem>();
				item.target = this;
				item.enabledBannerTap = false;
				item.SetData( ed );
			}
		}	
		eventRoot.repositionNow = true;
		
		yield return 0;
		
		SpringPanel sp = eventPanel.GetComponent<SpringPanel>();
		if ( sp != null )
		{
			sp.target = (Vector3)eventPanel.relativePositionOnReset;
		}
	}
	
	/// <summary>
	/// Input stays blocked while the detail opens. The tabs move to y 400. Then the detail clip
	/// height grows from 0 to 400 over one second on a cubic curve, and the clip y is kept at minus
	/// half the height. At 0.5 s the rate is 0.125, giving a height of 50 and a y of -25.
	/// </summary>
	public IEnumerator CoShowDetail()
	{
		TDSceneManager.instance.BlockControl(true);
		Vector3 pos;
		
		// wait company tween
		pos = tabEvent.transform.localPosition;
		pos.y = 400.0f;
		tabEvent.transform.localPosition = pos;
		pos = tabManagement.transform.localPosition;
		pos.y = 400.0f;
		tabManagement.transform.localPosition = pos;
		// tween range
		float currentTime = 0;
		float duration = 1.0f;
		float targetRange = 400f;
		Vector4 range = new Vector4( 0, 0, 820, 0 );
		detailPanel.clipRange = range;
		Vector4 detailDragRange = detailLabelDragPanel.panel.clipRange;
		detailDragRange.y = -215.0f;
		detailLabelDragPanel.panel.clipRange = detailDragRange;
		detailPanel.UpdateDrawcalls();
		detailPanel.gameObject.SetActiveRecursively( true );
		// The drag panel stays hidden during the reveal and is shown only after the final clip is
		// set.
		detailLabelDragPanel.gameObject.SetActiveRecursively( false );
		while( currentTime < duration )
		{
			currentTime += Time.deltaTime;
			float rate = Mathf.Clamp01( currentTime / duration );
			float newRate = Mathf.Clamp01(rate * rate * rate);	
			range.w = targetRange * newRate;
			range.y = range.w / 2 * -1;
			detailPanel.clipRange = range;
			
			yield return 0;
		}
		range.w = targetRange;
		range.y = range.w / 2 * -1;
		detailPanel.clipRange = range;	// 誤差調整
		
		pos = detailLabel.transform.localPosition;
		pos.y = -71.0f;
		detailLabel.transform.localPosition = pos;
		detailLabelDragPanel.transform.localPosition = Vector3.zero;
		detailLabelDragPanel.gameObject.SetActiveRecursively( true );
		yield return 0;

		// ドラッグ反映(Start)のタイミング
		detailDummyLabel.gameObject.SetActiveRecursively( false );	// ドラッグ反映用
		TDSceneManager.instance.BlockControl(false);
	}
	
	public void OnTapClose()
	{
		StartCoroutine( CoCloseDetail() );
	}
	
	/// <summary>
	/// Moves the tabs back to y 0 and shrinks the detail clip over half a second, ending at zero.
	/// It then hides the panel, destroys the copy, re-enables the tabs and shows the list again
	/// before unblocking input.
	/// </summary>
	public IEnumerator CoCloseDetail()
	{
		TDSceneManager.instance.BlockControl(true);
		
		// event tween
		Vector3 pos = tabEvent.transform.localPosition;
		pos.y = 0.0f;
		tabEvent.transform.localPosition = pos;
		pos = tabManagement.transform.localPosition;
		pos.y = 0.0f;
		tabManagement.transform.localPosition = pos;
		float currentTime = 0;
		float duration = 0.5f;
		float targetRange = detailPanel.clipRange.w;
		Vector4 range = new Vector4( 0, targetRange / 2 * -1, 820, targetRange );
		detailPanel.clipRange = range;
		while( currentTime < duration )
		{
			currentTime += Time.deltaTime;
			float rate = Mathf.Clamp01( currentTime / duration );
			float newRate = 1 - Mathf.Clamp01(rate * rate * rate);	
			range.w = targetRange * newRate;
			range.y = range.w / 2 * -1;
			if (range.w < 0) {
				break;
			}
			if (range.y < 0) {
				break;
			}
			detailPanel.clipRange = range;
			yield return 0;
		}
		range.w = 0;
		range.y = 0;
		detailPanel.clipRange = range;
		yield return 0;
		
		detailPanel.gameObject.SetActiveRecursively( false );
		if( cloneObject != null )
		{
			Destroy( cloneObject );
			cloneObject = null;
			SetEnabledCheckBoxes(true);
		}
		
		eventRoot.gameObject.SetActiveRecursively( true );
		while( cloneObject != null )
		{
			yield return 0;
		}
		tabEvent.transform.localPosition.Set(0, 0, 0);
		tabManagement.transform.localPosition.Set(0, 0, 0);
		TDSceneManager.instance.BlockControl(false);
	}
	
	public void OnTapReturnMyPage()
	{
		TDSceneManager.instance.ChangeScene( TDSceneId.S102_MyPage );
		TDSceneManager.instance.ShowHeader();
		TDSceneManager.instance.ShowFooter();
		NaviCharacter.main.ShowCharacter( NaviCharacter.Position.Right );
	}
	
	private void SetEnabledCheckBoxes(bool enabled) {
		tabEvent.collider.enabled = enabled;
		tabManagement.collider.enabled = enabled;
	}
	
	/// <summary>
	/// Registers OnReceiveMyPageInfo as the listener before sending the request with every map
	/// timestamp, then waits for the request to finish.
	/// </summary>
	private IEnumerator GetMyPageInfo()
	{
		var prt_myPageInfo = new ProtocolService.GetMyPageInfo();
		prt_myPageInfo.request.maps = TDDataManager.instance.getAllMapTimestamps();
		TDProtocolManager.AddProtocolListener(prt_myPageInfo.protocolId, gameObject, "OnReceiveMyPageInfo", 0, false);

		yield return TDProtocolManager.Request(prt_myPageInfo, IndicatorPosition.Center);
	}
	
	private void OnReceiveMyPageInfo(CommonProtocolEvent prt_event)
	{
		// Removes every protocol listener this object registered before handling the reply.
		TDProtocolManager.RemoveProtocolListener(gameObject);

		var prt_myPageInfo = prt_event.protocolService as ProtocolService.GetMyPageInfo;
		TDDataManager.instance.UpdateMapFiles(prt_myPageInfo.response.maps);
		// マップチェック
		TDDataManager.instance.SetMyPageInfoResponse( prt_myPageInfo );
	}
}
