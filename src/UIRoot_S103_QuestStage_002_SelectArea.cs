/*
 * Builds and handles the area list for the stage chosen in the owning quest-stage component. On
 * scene start it takes the stage id from the owner, stores that stage's map type for the back
 * button and requests the area list. The reply updates the area map files and starts
 * CreateAreaList, which checks every area against the area map, reverses the order and creates one
 * panel per enabled area. Tapping a type 1 area asks for confirmation before the owner receives
 * SelectArea; any other tap opens the detail dialog, whose close result is forwarded the same way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRoot_S103_QuestStage_002_SelectArea : MonoBehaviour
{
	/// <summary>
	/// Static so it outlives the quest scene reload started for an unknown area id; a second miss
	/// resets it to 0 and returns to the title.
	/// </summary>
	private static int _requestCount = 0;

	[SerializeField] public Animation slide;
	[SerializeField] GameObject _listItemPrefab = null;
	[SerializeField] GameObject _storyItemPrefab = null;
	[SerializeField] UIDraggablePanel _draggablePanel = null;
	[SerializeField] UITable _uiTable = null;
	UIRoot_S103_QuestStage _owner = null;
	int _stageId = 0;
	/// <summary>
	/// Stage map type, left at 0 if the map is missing; OnTapBack uses it to pick the tab to return
	/// to.
	/// </summary>
	int _selectCategory = 0;
	List<GameObject> areaObjects = new List<GameObject>();

	/// <summary>
	/// The type 1 area waiting on the confirmation dialog; cleared whatever the answer.
	/// </summary>
	ProtocolStruct.AreaInfo currentInfo = null;

	private IEnumerator OnStartScene()
	{
		UIRoot_S103_QuestStage owner = TDSceneManager.instance.GetSceneComponent<UIRoot_S103_QuestStage>( TDSceneId.S103_QuestStage );
		if (owner != null)
		{
			_owner = owner;
			_owner.areaSelecter = this;
			_stageId = _owner.stageInfo.stageId;
			var map = StageMap.GetStage(_stageId);
			if (map != null)
			{
				_selectCategory = map.type;
			}
		}
		else
		{
			TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage未發現", "錯誤");
			TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
			yield break;
		}
		currentInfo = null;
		RequestAreaList();
	}


	/// <summary>
	/// Destroy only takes effect at the end of a frame, so each child is detached first to make
	/// childCount drop; without that the loop would never end. One child goes per frame while scene
	/// changes are locked.
	/// </summary>
	private IEnumerator OnRemoveScene()
	{
		TDSceneManager.instance.LockSceneChange();
		Transform trans = _uiTable.transform;
		while ( trans.childCount > 0 )
		{
			yield return 0;
			Transform child = trans.GetChild(0);
			child.transform.parent = null;
			Object.Destroy( child.gameObject );
		}

		_draggablePanel.transform.localPosition = Vector3.zero;
		_draggablePanel.panel.clipRange = new Vector4(0f, 0f, 620f, 500f);

		_uiTable.Reposition();
		TDSceneManager.instance.UnlockSceneChange();
	}

	/// <summary> エリア情報取得プロトコル. </summary>
	public void RequestAreaList()
	{
		// Sends the chosen stage id and the area map file timestamps; the reply's maps are passed
		// to UpdateMapFiles.
		TDProtocolManager.AddProtocolListener( ProtocolId.GetGameStageInfo, this.gameObject, "OnReceiveAreaListProtocol", 0 );
		ProtocolService.GetGameStageInfoService protocol = new ProtocolService.GetGameStageInfoService();
		protocol.request.stageId = _owner.stageInfo.stageId;
		protocol.request.maps = TDDataManager.instance.getMapTimestamps(AreaMap.FileName);
		TDProtocolManager.Request( protocol );
	}

	/// <summary> エリア情報取得プロトコル一覧. </summary>
	public void OnReceiveAreaListProtocol( CommonProtocolEvent prt_event )
	{
		TDProtocolManager.RemoveProtocolListener( this.gameObject );

		ProtocolService.GetGameStageInfoService protocol = prt_event.protocolService as ProtocolService.GetGameStageInfoService;

		// エリアマスタファイル更新.
		TDDataManager.instance.UpdateMapFiles( protocol.response.maps );

		// Map files are updated before the list is built, so the AreaMap lookups in CreateAreaList
		// see the new data.
		StartCoroutine( CreateAreaList( protocol ) );
	}

	/// <summary> エリアリスト描画. </summary>
	private IEnumerator CreateAreaList( ProtocolService.GetGameStageInfoService service )
	{
		_draggablePanel.SetDragAmount( 0, 0, true );

		// Old panels are destroyed and the table repositioned, then the list waits half a second
		// before reading the reply.
		if ( areaObjects.Count > 0 )
		{
			for( int i = areaObjects.Count - 1; i >= 0; --i )
			{
				Destroy( areaObjects[i] );
				areaObjects.RemoveAt( i );
			}
		}

		_uiTable.repositionNow = true;
		yield return new WaitForSeconds( 0.5f );

		// On a non-zero status no panels are made; only the scroll position is reset below.
		if (service.response.status == 0)
		{
			List<ProtocolStruct.AreaInfo> areas = new List<ProtocolStruct.AreaInfo>();
			// Every area is checked before any panel is made, so one unknown id drops the whole
			// list and reloads the scene.
			foreach( var area in service.response.areas )
			{
				AreaMap map = AreaMap.GetArea(_stageId, area.areaId);
				if (map == null)
				{
					if( _requestCount >= 1 )
					{
						_requestCount = 0;
						TDSceneManager.instance.ShowErrorDialog("未發現區域，重新啟動", "錯誤");
						TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
						yield break;
					}
					
					_requestCount++;
					
					CommonDebug.Log( string.Format("エリア\"{0}\"が存在しないためエリアマップの再読込を行います", area.areaId) );
					TDSceneManager.instance.ChangeScene( TDSceneId.S103_QuestStage );
					yield break;
				}
				areas.Add( area );
			}
			areas.Reverse();
			S103_AreaPanelBase areaPanel = null;
			int index = 0;
			foreach( var area in areas )
			{
				index++;
				// This key is the PlayerPrefs flag that decides the new mark; no code in this
				// class writes it.
				string key = "area_" + _stageId.ToString() + "_" + area.areaId;

				// Areas with enabled at 0 or below get no panel but still advance index, so object
				// names can skip numbers.
				if ( area.enabled > 0 )
				{
					AreaMap map = AreaMap.GetArea(_stageId, area.areaId);
					GameObject obj = null;
					if (map != null && map.type == 1)
					{
						// タイプで分岐.
						obj = TDGameObjectUtility.CreateObjectFromPrefab( _storyItemPrefab, _uiTable.transform );
					}
					else
					{
						obj = TDGameObjectUtility.CreateObjectFromPrefab( _listItemPrefab, _uiTable.transform );
					}
					
					// Names are the 1-based position padded to six digits, so position 7 becomes
					// 000007.
					obj.name = string.Format( "{0:D6}" , index );
					
					UIDragPanelContents contents = obj.GetComponent<UIDragPanelContents>();
					contents.draggablePanel = _draggablePanel;
					areaPanel = obj.GetComponent<S103_AreaPanelBase>();
					areaPanel.stageId = _stageId;
					areaPanel.info = area;
					areaPanel.root = base.gameObject.GetComponent<UIRoot>();
					areaPanel.isTail = false;
					if (PlayerPrefs.HasKey(key))
					{
						areaPanel.isNew = false;
					}
					else
					{
						areaPanel.isNew = true;
					}
					areaObjects.Add( obj );
				}
			}

			// Only the last created panel is marked as the tail; with no enabled areas none is.
			if (areaPanel != null)
			{
				areaPanel.isTail = true;
			}
		}

		_uiTable.repositionNow = true;

		Vector3 pos = _draggablePanel.transform.localPosition;
		pos.y = _draggablePanel.relativePositionOnReset.y;
		_draggablePanel.transform.localPosition = pos;
		Vector4 range = _draggablePanel.panel.clipRange;
		range.y = 0;
		_draggablePanel.panel.clipRange = range;

		yield return 0;
	}

	/// <summary> エリアボタン選択. </summary>
	/// <param name="obj">選択したエリア情報.</param>
	public void OnTapItem( object obj )
	{
		// Only a type 1 area is held for confirmation; anything else, null included, goes straight
		// to the detail dialog.
		if (obj != null && obj is ProtocolStruct.AreaInfo)
		{
			ProtocolStruct.AreaInfo info = obj as ProtocolStruct.AreaInfo;
			AreaMap map = AreaMap.GetArea(_stageId, info.areaId);
			if( map != null && map.type == 1 )
			{
				currentInfo = info;
				TDSceneManager.instance.ShowAlertDialog( DialogStyle.YesNoDialog, "OnCloseScenarioPlayAlert", this.gameObject, "開啟故事章節嗎？", "故事", true );
				return;
			}
		}

		TDSceneManager.instance.AddScene( TDSceneId.S103_QuestDetailDialog, obj );
	}

	/// <summary>シナリオ開始ダイアログを閉じる.</summary>
	public void OnCloseScenarioPlayAlert( Dialog result )
	{
		// The owner receives currentInfo only on YES, and it is cleared on every answer.
		if( result == Dialog.YES )
		{
			_owner.SendMessage( "SelectArea", currentInfo );
		}
		currentInfo = null;
	}

	/// <summary> エリア詳細画面を閉じる. </summary>
	/// <param name="result">エリア詳細画面で選択したエリア情報.</param>
	public void OnCloseAreaDetail( object result )
	{
		if ( result != null && result is ProtocolStruct.AreaInfo )
		{
			_owner.SendMessage( "SelectArea", result );
		}
	}

	/// <summary> マイページボタン選択. </summary>
	public void OnTapMyPage()
	{
		_owner.SendMessage( "BackMypage" );
	}

	/// <summary> 戻るボタン選択. </summary>
	public void OnTapBack()
	{
		// Category 1 returns to the limit tab; 0 and every other value return to the story tab.
		if (_selectCategory == 0)
		{
			_owner.BackSelectStage("story");
		}
		else if (_selectCategory == 1)
		{
			_owner.BackSelectStage("limit");
		}
		else
		{
			_owner.BackSelectStage("story");
		}
	}
}
