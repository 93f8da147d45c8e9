/*
 * Drives the stage selection screen. On scene start it registers itself with the owning
 * quest-stage component and picks a tab (story, limit or endless) from the scene event data. It
 * then either requests the stage list from the server or, for the endless tab, builds the view at
 * once. A successful reply replaces stagesMaster in reversed order, and UpdateStageList works out
 * which tabs have stages, rebuilds the items through CoCreateStageList and calls the Show method
 * that sets panels, buttons and tab tweens. Once a list has been fetched, tab clicks rebuild from
 * it without a new request, and scene removal destroys the items one per frame while scene changes
 * are locked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// UIRoot_S103_QuestStage_001_SelectStage class (ステージ選択画面).
/// </summary>
public class UIRoot_S103_QuestStage_001_SelectStage : MonoBehaviour
{
	/// <summary>
	/// Values line up with the stage map type: CoCreateStageList casts showType to int and keeps
	/// only stages whose map.type equals it, so Limit lists type 1 stages and Story lists type 2.
	/// </summary>
	private enum ShowType
	{
		Limit    = 1,
		Story  = 2,
		Endless = 99,
	}

	[SerializeField] GameObject _listItemPrefab = null;
	[SerializeField] UIDraggablePanel _draggablePanel = null;
	[SerializeField] UIGrid	_uiGrid = null;
	[SerializeField] Animation _slide = null;

	/// <summary> ボタン. </summary>
	[SerializeField] UIButton	_storyQuest = null;
	/// <summary> ボタン. </summary>
	[SerializeField] UIButton	_endlessQuest = null;
	/// <summary> ボタン. </summary>
	[SerializeField] UIButton	_limitQuest = null;
	/// <summary>無限パネル.</summary>
	[SerializeField] S103_EndlessRoot _endlessRoot = null;
	/// <summary>クエスト一覧の親.</summary>
	[SerializeField] GameObject _questRoot = null;
	[SerializeField] UILabel		 _endlesslabel = null;
	[SerializeField] private UITable _buttonTable;
	[SerializeField] TweenPosition _limitQuestTween = null;
	[SerializeField] TweenPosition _endlessQuestTween = null;
	[SerializeField] TweenPosition _storyQuestTween = null;
	/// <summary>
	/// Each Show method sends every tween in this list back to x 0 before sliding the chosen tab's
	/// own tween to x -20, so only the active tab stays offset.
	/// </summary>
	[SerializeField] System.Collections.Generic.List<TweenPosition> _tweends = null;

	/// <summary>スクロールバー(OFF時にそれに合わせてリストサイズ変更出来るように).</summary>
	[SerializeField] GameObject _scrollber = null;

	/// <summary>
	/// Set in OnStartScene and cleared in OnRemoveScene; the tap handlers pass choices to it with
	/// SendMessage, so they rely on OnStartScene having found the owner.
	/// </summary>
	UIRoot_S103_QuestStage _owner = null;
	/// <summary>
	/// Items for the current tab. Null until RequestStageInfo first runs, which UpdateStageList
	/// reads as no list built yet, and it then marks both the limit and story tabs as available.
	/// </summary>
	List<GameObject> stageObjects = null;
	/// <summary>[出現パターン制御用]limitステージが存在しているかどうか.</summary>
	bool hasLimitedStage = false;
	/// <summary>[出現パターン制御用]クエストが存在しているかどうか.</summary>
	bool hasStoryQuest = false;
	/// <summary>
	/// True only after a reply with status 0 has filled stagesMaster; tab clicks then rebuild
	/// locally instead of asking the server again. Reset on every scene start.
	/// </summary>
	bool isCreateList = false;
	private bool hasEndlessData = false;
	List<ProtocolStruct.StageInfo> stagesMaster = null;
	private ShowType showType = ShowType.Story;
	
	/// <summary>
	/// Static so it outlives the scene reload that CoCreateStageList starts for an unknown stage
	/// id: the first miss reloads the quest scene, and a second miss resets it to 0 and returns to
	/// the title.
	/// </summary>
	private static int _requestCount = 0;

	/// <summary>slideアニメーションキャッシュ</summary>
	public Animation slide
	{
		get { return _slide; }
	}

	/// <summary>
	/// Any ev.data other than "endless", "story" or "limit", including null or empty, leaves the
	/// story tab selected.
	/// </summary>
	private IEnumerator OnStartScene( TDSceneEvent ev )
	{
		UIRoot_S103_QuestStage owner = TDSceneManager.instance.GetSceneComponent<UIRoot_S103_QuestStage>( TDSceneId.S103_QuestStage );
		if (owner != null)
		{
			_owner = owner;
			_owner.stageSelecter = this;
		}
		else
		{
			TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage未發現", "錯誤");
			TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
			yield break;
		}
		
		// The endless panel starts hidden; within this class only ShowEndlessQuest turns it on.
		_endlessRoot.gameObject.SetActiveRecursively(false);
		
		if (_scrollber != null)
		{
			_scrollber.gameObject.SetActiveRecursively(true);
		}
		
		isCreateList = false;
		stagesMaster = TDDataManager.instance.stagesMaster;
		// ステージリスト用の画面切替.
		string data = ev.data as string;
		showType = ShowType.Story;
		if (!string.IsNullOrEmpty(data))
		{
			if (data.Equals("endless"))
			{
				showType = ShowType.Endless;
			}
			else if (data.Equals("story"))
			{
				showType = ShowType.Story;
			}
			else if (data.Equals("limit"))
			{
				showType = ShowType.Limit;
			}
			else
			{
				showType = ShowType.Story;
			}
		}

		// The label is set only for the two endless types handled here; for any other type it
		// keeps its previous text.
		hasEndlessData = TDDataManager.instance.numEndlessQuest > 0;
		if (hasEndlessData)
		{
			//アクティブ状態はUpdateStageList()でも操作している➞新規Stage制覇時に利用
			if( TDDataManager.instance.currentEndlessType == EndlessQuestType.Endless )
			{
				_endlesslabel.text = "無限任務";
			}
			else if( TDDataManager.instance.currentEndlessType == EndlessQuestType.Subjugation )
			{
				_endlesslabel.text = "討伐任務";
			}
		}

		if ( showType != ShowType.Endless )
		{
			RequestStageInfo();
		}
		else
		{
			// No request is made in this branch, so stagesMaster is what the data manager already
			// holds, and if stageObjects is still null UpdateStageList skips the rebuild and
			// enables both other tabs.
			TDGameObjectUtility.PlayAnimation( slide, "S103_Slide_Winodw", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable );
			StartCoroutine(UpdateStageList());//無限クエスト選択時はサーバー通信をしない.
		}

		Debug.Log("hasEndlessData:" + hasEndlessData);
	}

	private IEnumerator OnRemoveScene()
	{
		// Scene changes stay locked until every item has been destroyed, one per frame, and the
		// panel offset and clip range are back at their defaults (620 by 500).
		TDSceneManager.instance.LockSceneChange();

		if (_owner != null)
		{
			_owner.stageSelecter = null;
			_owner = null;
		}

		if (stageObjects != null)
		{
			foreach (GameObject stage in stageObjects)
			{
				GameObject.Destroy(stage);
				yield return 0;
			}
		}

		_draggablePanel.transform.localPosition = Vector3.zero;
		_draggablePanel.panel.clipRange = new Vector4(0f, 0f, 620f, 500f);

		TDSceneManager.instance.UnlockSceneChange();
	}

	public void OnTapReturn()
	{
		TDSceneManager.instance.ChangeScene( TDSceneId.S102_MyPage );
	}

	/// <summary> 区画数取得プロトコル. </summary>
	public void RequestStageInfo()
	{
		// The listener is added before the request goes out and removed in
		// OnReceiveStageListProtocol whatever the reply status.
		TDProtocolManager.AddProtocolListener( ProtocolId.GetQuestStageInfo, this.gameObject, "OnReceiveStageListProtocol", 0 );
		ProtocolService.GetQuestStageInfoService protocol = new ProtocolService.GetQuestStageInfoService ();
		// マスタマップファイルのバージョン情報を送る.
		protocol.request.maps = TDDataManager.instance.getMapTimestamps (StageMap.FileName);
		// ステージリスト初期化.
		if ( stageObjects != null )
		{
			foreach( var go in stageObjects )
			{
				Destroy( go );
			}
		}
		// Old items are destroyed and a fresh list assigned before the request, so the list built
		// from the reply starts empty.
		stageObjects = new List<GameObject>();

		TDProtocolManager.Request( protocol );
	}

	/// <summary> 区画数取得プロトコル一覧. </summary>
	public void OnReceiveStageListProtocol( CommonProtocolEvent prt_event )
	{
		ProtocolService.GetQuestStageInfoService protocol = prt_event.protocolService as ProtocolService.GetQuestStageInfoService;

		// On a non-zero status nothing is rebuilt and isCreateList stays false, so the next story
		// or limit click requests again.
		TDProtocolManager.RemoveProtocolListener( this.gameObject );

		if( protocol.response.status == 0 )
		{
			// ステージ情報のクリア.
			if ( stagesMaster != null )
			{
				stagesMaster.Clear();
			}
			else
			{
				stagesMaster = new List<ProtocolStruct.StageInfo>();
			}
			foreach( var stage in protocol.response.stages )
			{
				stagesMaster.Add( stage );
			}
			// Items are created in the opposite of the server order: stages arriving as A, B, C
			// are listed C, B, A.
			stagesMaster.Reverse();
			isCreateList = true;
			StartCoroutine(UpdateStageList());
		}
	}

	private void ResetAndMoveTweens()
	{
	}

	private void ShowLimitQuest()
	{
		_questRoot.gameObject.SetActiveRecursively(true);
		_endlessRoot.gameObject.SetActiveRecursively(false);
		if (_scrollber != null)
		{
			_scrollber.gameObject.SetActiveRecursively(true);
		}
		_endlessQuest.isEnabled = hasEndlessData;
		_limitQuest.isEnabled = false;
		_storyQuest.isEnabled = hasStoryQuest;
		foreach( var t in _tweends )
		{
			TDGameObjectUtility.SetAndPlayTween(t, t.transform.localPosition, new Vector3(0f, 0f, 0f), 0.3f);
		}
		TDGameObjectUtility.SetAndPlayTween(_limitQuestTween, _limitQuestTween.transform.localPosition, new Vector3(-20f, 0f, 0f), 0.3f);
	}

	private void ShowEndlessQuest()
	{
		showType = ShowType.Endless;
		
		_questRoot.gameObject.SetActiveRecursively(false);
		_endlessRoot.gameObject.SetActiveRecursively(true);
		if (_scrollber != null)
		{
			_scrollber.gameObject.SetActiveRecursively(false);
		}
		_endlessQuest.isEnabled = false;
		_limitQuest.isEnabled = hasLimitedStage;
		_storyQuest.isEnabled = hasStoryQuest;
		_endlessRoot.OnSelectQuestTab();
		foreach( var t in _tweends )
		{
			TDGameObjectUtility.SetAndPlayTween(t, t.transform.localPosition, new Vector3(0f, 0f, 0f), 0.3f);
		}
		TDGameObjectUtility.SetAndPlayTween(_endlessQuestTween, _endlessQuestTween.transform.localPosition, new Vector3(-20f, 0f, 0f), 0.3f);
	}
	private void ShowStoryQuest()
	{
		showType = ShowType.Story;
		
		_questRoot.gameObject.SetActiveRecursively(true);
		_endlessRoot.gameObject.SetActiveRecursively(false);
		if (_scrollber != null)
		{
			_scrollber.gameObject.SetActiveRecursively(true);
		}
		_endlessQuest.isEnabled = hasEndlessData;
		_limitQuest.isEnabled = hasLimitedStage;
		_storyQuest.isEnabled = false;
		foreach( var t in _tweends )
		{
			TDGameObjectUtility.SetAndPlayTween(t, t.transform.localPosition, new Vector3(0f, 0f, 0f), 0.3f);
		}
		TDGameObjectUtility.SetAndPlayTween(_storyQuestTween, _storyQuestTween.transform.localPosition, new Vector3(-20f, 0f, 0f), 0.3f);
	}

	private void OnClickEndlessQuest()
	{
		ShowEndlessQuest();
	}

	private void OnClickLimitQuest()
	{
		showType = ShowType.Limit;
		if( !isCreateList )
		{
			RequestStageInfo();
		}
		else
		{
			StartCoroutine(UpdateStageList());
		}
	}

	private void OnClickStoryQuest()
	{
		showType = ShowType.Story;

		if( !isCreateList )
		{
			RequestStageInfo();
		}
		else
		{
			StartCoroutine(UpdateStageList());
		}

	}
	
	/// <summary> ステージリスト作成. </summary>
	public IEnumerator UpdateStageList()
	{
		// Tab flags come from the whole stagesMaster, not only the current tab: a stage counts
		// when its map exists and its type is 1 for limit or 2 for story.
		if( stagesMaster != null && stageObjects != null )
		{
			hasLimitedStage = stagesMaster.Exists(o => { return StageMap.GetStage(o.stageId) != null && StageMap.GetStage(o.stageId).type == 1; });
			hasStoryQuest = stagesMaster.Exists(o => { return StageMap.GetStage(o.stageId) != null && StageMap.GetStage(o.stageId).type == 2; });

			if ( stageObjects.Count > 0 )
			{
				// Removing from the end keeps RemoveAt from shifting indexes still to be visited.
				for( int i = stageObjects.Count - 1; i >= 0; --i )
				{
					Destroy( stageObjects[i] );
					stageObjects.RemoveAt( i );
				}
			}

			//ステージリスト初期化.
			yield return StartCoroutine( CoCreateStageList() );
		}
		else if ( stageObjects == null )
		{
			hasLimitedStage = true;
			hasStoryQuest = true;
		}

		//ステージ処理の後にEndless表示状況を操作しているのはStageリストの中に新規クリアステージがあると新規マーク表示でリストサイズをはみ出して戦闘終了→スクロールが整理されてないことがあるのを回避するため
		bool isReposition = false;
		// Each button changes only when its active state differs from its flag, and the button
		// table repositions only if at least one changed.
		if ( _limitQuest.gameObject.active != hasLimitedStage )
		{
			_limitQuest.gameObject.SetActiveRecursively( hasLimitedStage );
			isReposition = true;
		}
		if ( _endlessQuest.gameObject.active != hasEndlessData )
		{
			_endlessQuest.gameObject.SetActiveRecursively( hasEndlessData );
			isReposition = true;
		}
		if ( _storyQuest.gameObject.active != hasStoryQuest )
		{
			_storyQuest.gameObject.SetActiveRecursively( hasStoryQuest );
			isReposition = true;
		}
		_buttonTable.repositionNow = isReposition;

		// Any other showType value falls back to the story tab.
		switch ( showType )
		{
		case ShowType.Story:
			ShowStoryQuest();
			break;
		case ShowType.Endless:
			ShowEndlessQuest();
			break;
		case ShowType.Limit:
			ShowLimitQuest();
			break;
		default:
			ShowStoryQuest();
			break;
		}

		// The grid is asked to reposition in this frame and again in the next one, and only then
		// are the footer buttons enabled.
		_uiGrid.repositionNow = true;
		yield return 0;
		_uiGrid.repositionNow = true;
		TDSceneManager.instance.rootFooter.SetEnableFooterButton(true);
	}

	/// <summary> ステージリスト描画. </summary>
	private IEnumerator CoCreateStageList()
	{
		// Scrolling resets to the start before any item is added.
		_draggablePanel.SetDragAmount( 0f, 0f, true );
		S103_StagePanel stagePanel = null;
		int index = 0;
		foreach( var stage in stagesMaster )
		{
			index++;
			// The key is both the item's object name and the PlayerPrefs flag that OnTapItem sets;
			// an item shows as new until that key exists.
			string key = "stage_" + stage.stageId.ToString();
			StageMap map = StageMap.GetStage( stage.stageId );
			// A stage id from the server with no local map stops the build, so no partial list is
			// shown.
			if ( map == null )
			{
				//ステージマスタに有ったらここにはこない。
				if( _requestCount >= 1 )
				{
					_requestCount = 0;
					TDSceneManager.instance.ShowErrorDialog("未發現關卡，重新啟動", "錯誤");
					TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
					yield break;
				}
				
				_requestCount++;		
				CommonDebug.Log( string.Format("ステージ\"{0}\"が存在しないためクエストマップの再読込を行います", key) );
				TDSceneManager.instance.ChangeScene( TDSceneId.S103_QuestStage );
				yield break;
			}

			// Stages whose enabled value is 3 are left out, as are stages of another tab's type.
			if (stage.enabled != 3 && map.type == (int)showType)
			{
				GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab( _listItemPrefab, _uiGrid.transform );
				UIDragPanelContents contents = obj.GetComponent<UIDragPanelContents>();
				contents.draggablePanel = _draggablePanel;
				stagePanel = obj.GetComponent<S103_StagePanel>();
				stagePanel.info = stage;
				stagePanel.root = base.gameObject.GetComponent<UIRoot>();
				// ステージリスト用の画面切替.
				if (showType == ShowType.Limit)
				{
					stagePanel.isTail = false;
				}
				else
				{
					stagePanel.isTail = false;
				}
				stageObjects.Add( obj );
				if (PlayerPrefs.HasKey(key))
				{
					stagePanel.isNew = false;
				}
				else
				{
					stagePanel.isNew = true;
				}
				stagePanel.gameObject.SetActiveRecursively(false);
				obj.name = key;
			}
		}

		// Only the last created item is marked as the tail; with no matching stages none is.
		if (stagePanel != null)
		{
			stagePanel.isTail = true;
		}

		_uiGrid.repositionNow = true;

		yield return 0;

		// After one frame the panel's y returns to its reset position and the clip range's y
		// offset to 0, keeping x and the clip size.
		Vector3 pos = _draggablePanel.transform.localPosition;
		pos.y = _draggablePanel.relativePositionOnReset.y;
		_draggablePanel.transform.localPosition = pos;
		Vector4 range = _draggablePanel.panel.clipRange;
		range.y = 0;
		_draggablePanel.panel.clipRange = range;
	}

	/// <summary> ステージボタン選択. </summary>
	/// <param name="obj">選択したステージ情報.</param>
	public void OnTapItem( object obj )
	{
		// obj must be a StageInfo, since info is read without a null check. Writing its key to
		// PlayerPrefs clears the new mark on the next build, and the slide animation plays
		// backward as the owner receives SelectStage.
		ProtocolStruct.StageInfo info = obj as ProtocolStruct.StageInfo;
		string key = "stage_" + info.stageId.ToString();
		PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.Save();
		TDGameObjectUtility.PlayAnimation( _slide, "S103_Slide_Winodw", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable );
		_owner.SendMessage( "SelectStage", obj );
	}
	
	/// <summary>無限ボタン選択.</summary>
	public void OnSelectEndlessQuest()
	{
		TDGameObjectUtility.PlayAnimation( slide, "S103_Slide_Winodw", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable );
		_owner.SendMessage( "SelectEndlessQuest", null );
	}

	/// <summary> 戻るボタン選択. </summary>
	public void OnTapBack()
	{
		_owner.SendMessage("BackSelectCategory");
	}
}
