/*
 * Shows the territory-war ranking as a paged list of 10 ranks per line, fetched from the server in
 * windows and cached in _rankers by rank number. OnStartScene settles the week type and requests
 * ranks 1 to 50, and each reply replaces the cache and redraws the current line. Flicks and the
 * Top and Me tabs ask TryGetRange whether their 10 ranks are cached. If they are, the line is
 * redrawn; otherwise the cells are cleared and a new window is requested around the first missing
 * rank. Back returns to the menu or to the weekly results, depending on the boot parameter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>S107_Dominion_002 領土戦_ランキング画面 用パラメータ</summary>
public class DominionRankingBootParam
{
	public enum WeekType
	{
		ThisWeek = 0 ,
		LastWeek = 1 ,
	}
	
	/// <summary>表示週</summary>
	public WeekType weekType;
	/// <summary>戻り先が「戦果」だった場合は必要なパラメータ</summary>
	public DominionWarResultBootParam resultBootParam;
}

/// <summary>TDシーン 「シーン107_02: 領土戦_ランキング画面」のUIの制御を行います。</summary>
public class UIRoot_S107_Dominion_002_Ranking : MonoBehaviour
{	
	[SerializeField] private S107_002_RankingDraggablePanel _draggablePanel;
	[SerializeField] private MultipleAssetLoader _loader;
	[SerializeField] private UIButton _btn_MyRank;
	[SerializeField] private GameObject _blank;

	/// <summary>
	/// _listCellCount is the number of ranks per line; _maxRequestRankRange sets how far a
	/// requested window reaches on each side of its center.
	/// </summary>
	private int _listCellCount = 10;
	private int _maxRequestRankRange = 50;

	private int _listPageIndex;
	private int _maxRankCount;
	private int _myRank;
	private DominionRankingBootParam _bootParam;
	/// <summary>
	/// Keyed by rank number and rebuilt on each reply, so it holds only the latest window; null
	/// until the first reply arrives.
	/// </summary>
	private Dictionary<int,ProtocolService.DominionRankingList.Ranker> _rankers;

	IEnumerator OnStartScene(TDSceneEvent ev)
	{
		yield return TDSceneManager.instance.ShowCustomBackground(2);
		_bootParam = ev.data as DominionRankingBootParam;
		// Without a boot parameter the screen shows this week, and Back goes to the menu.
		if( _bootParam == null )
		{
			_bootParam = new DominionRankingBootParam();
			_bootParam.weekType = DominionRankingBootParam.WeekType.ThisWeek;
		}

		ClearRankingCellParamaters();
		
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();

		if( NaviCharacter.main!=null )
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}

		_draggablePanel.onFlickStart += OnFrick;



		RequestGetRankingProtocol( 1, _maxRequestRankRange );
	}

	void OnRemoveScene()
	{
		_bootParam = null;
		TDProtocolManager.RemoveProtocolListener(gameObject);
	}

	void OnStatusError()
	{
		OnTapButtonBack();
	}

	void OnFrick()
	{
		Debug.Log(_draggablePanel.currentLine);

		int fromIndex = 1+ _draggablePanel.currentLine * 10;
		int toLack =  fromIndex + 9;

		if( TryGetRange( fromIndex, toLack, out fromIndex, out toLack ) )
		{
			StartCoroutine(CoResetRankingCellParamaters(delay:0,recenter:false));
		}
		else
		{
			ClearRankingCellParamaters();
			RequestGetRankingProtocol( fromIndex, fromIndex+_maxRequestRankRange-1);
		}


	}

	//みえなくしたパネルのプレイヤー情報を削除
	IEnumerator CoClearHideLine()
	{
		yield return new WaitForSeconds(0.5f);

		var cells = _draggablePanel.hideGrid.gameObject.GetComponent<S107_002_RankingLine>().cells;

		int line = _draggablePanel.currentLine;
		int rank = line * _listCellCount;
		foreach( var cell in cells )
		{
			cell.ClearRankerData();
		}
	}

	#region ランキング取得
	/// <summary>領土戦ランキング画面データ</summary>
	private void RequestGetRankingProtocol( int center , int to = 0 )
	{
		// The window is built from center alone: from is center minus 50 when center is above 50,
		// else 1, and to is center plus 49. Example: center 61 asks for ranks 11 to 110; center 1
		// asks for 1 to 50.
		int from = center > _maxRequestRankRange ? center-_maxRequestRankRange : 1;
		to = center + _maxRequestRankRange -1;

		var service = new ProtocolService.DominionRankingList();
		service.request.minRankNo = from;
		service.request.maxRankNo = to;
		service.messageReceiver = gameObject;
		service.onClosedStatusErrorDialog = "OnStatusError";
		
		switch( _bootParam.weekType )
		{
		case DominionRankingBootParam.WeekType.ThisWeek:
			// weekFlag 1 requests this week's ranking and 2 last week's.
			service.request.weekFlag = 1;
			break;
		case DominionRankingBootParam.WeekType.LastWeek:
			service.request.weekFlag = 2;
			break;
		}

		TDProtocolManager.AddProtocolListener(
			ProtocolId.DominionRankingList,
			gameObject,
			"OnReceiveGetRankingProtocol" );
		TDProtocolManager.Request(service, IndicatorPosition.Center );
	}

	/// <summary>領土戦_ランキング画面 受信</summary>
	void OnReceiveGetRankingProtocol( CommonProtocolEvent prt_ev )
	{
		TDProtocolManager.RemoveProtocolListener(ProtocolId.DominionRankingList, gameObject, "OnReceiveGetRankingProtocol");
		
		var service = prt_ev.protocolService as ProtocolService.DominionRankingList;
		var response = service.response;
		
		// A non-zero status shows the status dialog and leaves the cache and cells as they were;
		// closing that dialog is routed to OnStatusError, which leaves the screen.
		if( response.status != 0 )
		{
			TDSceneManager.instance.ShowProtocolStatusDialog((int)service.resultCode, response.status );
			
			return;
		}

		// Totals and my rank are taken from the first reply only. maxLines uses integer division,
		// e.g. 95 ranks gives 9 lines. The Me button is greyed out and its collider disabled when
		// myRank is 0 or less.
		if( _rankers == null )
		{
			_myRank = response.myRank;
			_maxRankCount = response.maxRankCnt;
			_draggablePanel.maxLines = response.maxRankCnt / _listCellCount;
			bool availableMe = _myRank > 0;
			_btn_MyRank.UpdateColor( availableMe );
			_btn_MyRank.collider.enabled = availableMe;
		}

		var count = response.ranks.Length;
		_rankers = new Dictionary<int, ProtocolService.DominionRankingList.Ranker>();
		// Rank 0 maps to null, so a range starting at 0 finds key 0 present.
		_rankers.Add(0,null);
		// Pairs ranks[i] with rank minRankNo + i, stopping at maxRankNo or at the end of the
		// array, whichever comes first.
		for(int i=0, rank = response.minRankNo ; rank <= response.maxRankNo && i < count ; i++,rank++ )
		{
			_rankers[rank] = response.ranks[i];
		}

		StartCoroutine(CoResetRankingCellParamaters(0,false));
	}

	void ClearRankingCellParamaters()
	{
		var cells = _draggablePanel.currentGrid.gameObject.GetComponent<S107_002_RankingLine>().cells;

		int line = _draggablePanel.currentLine;
		int rank = line * _listCellCount;
		foreach( var cell in cells )
		{
			cell.ClearRankerData();
		}
	}

	IEnumerator CoResetRankingCellParamaters(float delay,bool recenter=false)
	{
		if(delay>0)
		yield return new WaitForSeconds(delay);

		var rankers = new List<ProtocolService.DominionRankingList.Ranker>();
		// Cells are sorted by GameObject name, so ranks are handed out in name order.
		var cells = new List<S107_002_RankingCell>(_draggablePanel.currentGrid.gameObject.GetComponent<S107_002_RankingLine>().cells);
		cells.Sort(delegate(S107_002_RankingCell x, S107_002_RankingCell y) {
			return x.name.CompareTo(y.name);
		});

		int line = _draggablePanel.currentLine;
		int rindex = 1 + line * _listCellCount;

		int count = 0;
		// Collects up to 10 consecutive cached rankers from the line's first rank, stopping at the
		// first rank not in the cache.
		while(count < _listCellCount && _rankers.ContainsKey(rindex))
		{
			rankers.Add( _rankers[rindex] );
			rindex ++;
			count ++;
		}

		int cellIndex = 0;
		while(cellIndex < rankers.Count)
		{
			cells[cellIndex].rankerData = rankers[cellIndex];
			if( !cells[cellIndex].gameObject.active )
			{
				cells[cellIndex].gameObject.SetActiveRecursively(true);
			}
			cellIndex ++;
		}

		// Cells left without a ranker are deactivated, so a short last line shows only its filled
		// cells.
		while(cellIndex < cells.Count)
		{
			if(cells[cellIndex].gameObject.active)
			{
				cells[cellIndex].gameObject.SetActiveRecursively(false);
			}
			cellIndex ++;
		}


		if( recenter )
		{
			_draggablePanel.Recenter();
		}
		
		_loader.RunReservations();
	}


	/// <summary>
	/// Returns true only when every rank from from to min(to, _maxRankCount) is cached; otherwise
	/// fromLack is the first missing rank and toLack the last. Example: with ranks 0 to 50 cached,
	/// 41 to 50 gives true with both outputs 0, and 51 to 60 gives false with fromLack 51. With no
	/// cache it returns false and passes the range through.
	/// </summary>
	bool TryGetRange( int from, int to, out int fromLack, out int toLack )
	{
		if(from < 0) from = 0;
		if(from > to ) to = from;
		if( _rankers == null )
		{
			fromLack = from;
			toLack = to;
			return false;
		}

		if(to > _maxRankCount ) to = _maxRankCount;

		fromLack = from;
		while( fromLack <= to )
		{
			if( !_rankers.ContainsKey(fromLack) )
				break;
			fromLack += 1;
		}
		toLack = to;
		while( toLack >= from )
		{
			if( !_rankers.ContainsKey(toLack) )
				break;
			toLack -= 1;
		}

		// A walk that crossed the whole range found no gap, which is reported as 0.
		if(fromLack > to) fromLack = 0;
		if(toLack < from) toLack = 0;

		return fromLack == 0 && toLack == 0;
	}
	#endregion

	
	/// <summary>領土戦_ランキング画面 上部タブ先頭へ押下</summary>
	void OnTapButtonRankingTop()
	{
		_draggablePanel.RecenterIndex(0);

		int fromIndex;
		int toLack;
		if( TryGetRange( 1, 10, out fromIndex, out toLack ) )
		{
			StartCoroutine(CoResetRankingCellParamaters(0,false));
		}
		else
		{
			ClearRankingCellParamaters();
			RequestGetRankingProtocol( 1, _maxRequestRankRange);
		}
	}
	
	/// <summary>領土戦_ランキング画面 上部タブ自分へ押下</summary>
	void OnTapButtonRankingMe()
	{
		if( _myRank > 0 )
		{
			_draggablePanel.RecenterIndex(_myRank-1);

			// Integer division happens before FloorToInt: myRank 37 gives (36/10)*10+1 = 31, so
			// ranks 31 to 40 are checked.
			int fromIndex = Mathf.FloorToInt((_myRank-1)/_listCellCount)*10+1;
			int toLack =  fromIndex+9;

			if( TryGetRange( fromIndex, toLack, out fromIndex, out toLack ) )
			{
				StartCoroutine(CoResetRankingCellParamaters(0,false));
			}
			else
			{
				ClearRankingCellParamaters();
				RequestGetRankingProtocol( fromIndex, fromIndex+_maxRequestRankRange-1);
			}
		}
	}
	
	/// <summary>戻るのタップ時に呼ばれます</summary>
	void OnTapButtonBack()
	{
		// Back goes to the weekly result scene, carrying its boot parameter, only when one was
		// passed in with a view type other than Menu.
		if( _bootParam.resultBootParam == null
		   || _bootParam.resultBootParam.viewType == DominionWarResultBootParam.ViewType.Menu )
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_001_Menu);
		}
		else
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_004_Weekly,_bootParam.resultBootParam);
		}
	}
}
