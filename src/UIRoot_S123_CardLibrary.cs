/*
 * Runs a card-library screen. It requests the player's library from the server, builds one entry
 * for every card in CardMap tagged with the server's state for that card, and shows the entries in
 * a table container. The sort and filter panels only set a pending flag; when a panel is hidden,
 * the list is rebuilt by merge-sorting all entries and keeping those that pass the state and
 * attack-type checkboxes. _isUpdating guards the load and rebuild coroutines, so sort changes and
 * rebuilds are skipped and the return transition waits while data is being set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRoot_S123_CardLibrary : MonoBehaviour
{
	[SerializeField]
	private TDUITableContainer _container;
	
	[SerializeField]
	private UILabel _currentCount;
	
	[SerializeField]
	private UIPanel _detailRoot;
	
	[SerializeField]
	private S123_CardDetail _detail;
	
	[SerializeField]
	private GameObject _sortRoot;
	
	[SerializeField]
	private UITable _sortTable;
	
	[SerializeField]
	private GameObject _sortPrefab;
	
	[SerializeField]
	private UILabel _currentSortLabel;
	
	[SerializeField]
	private UIPanel _filtersRoot;
	
	[SerializeField]
	private UICheckbox _checkGotten;
	
	[SerializeField]
	private UICheckbox _checkFound;
	
	public UITable atktypeCheckboxsRoot = null;
	
	public GameObject atktypeCheckboxsPrefab = null;
	
	private List<S104_UICheckbox> _atktypeCheckboxs = new List<S104_UICheckbox> ();
	
	private List<S123_LibraryListItemWidget.LibraryData> _libraryDatas;
	
	private LibrarySortType _currentSortType;
	
	private bool _isUpdating;
	
	void Start()
	{	
		// Creates one sort option for each LibrarySortType value, each given its sort value and
		// this object as owner, and starts each one inactive.
		if (_sortTable != null)
		{
			foreach (LibrarySortType sortType in System.Enum.GetValues(typeof(LibrarySortType)))
			{
				GameObject child = NGUITools.AddChild(_sortTable.gameObject, _sortPrefab);
				S123_SortListContent content = child.transform.GetComponentInChildren<S123_SortListContent>();
				if (content != null)
				{
					content.sortType = sortType;
					content.owner = gameObject;
				}
				child.SetActiveRecursively(false);
			}
			
			_sortTable.repositionNow = true;
		}
		
		_sortRoot.gameObject.SetActiveRecursively(false);
		_filtersRoot.gameObject.SetActiveRecursively(false);
		
		// Creates one filter checkbox for each attack-type category. Each checkbox calls
		// OnActivateFilters and follows the root's current active state; for example, category
		// value 3 is named "Type_0003_Checkbox".
		var types = TDCardUtility.GetAtkTypeCategorys();
		foreach(var type in types)
		{
			var checkbox = TDGameObjectUtility.CreateObjectFromPrefab(atktypeCheckboxsPrefab, atktypeCheckboxsRoot.gameObject.transform);
			var item = checkbox.GetComponent<S104_UICheckbox>() ;
			item.atkTypeCategory = type;
			item.eventReceiver = gameObject;
			item.functionName = "OnActivateFilters";
			checkbox.name = "Type_" + string.Format("{0:D4}", (int)type) + "_Checkbox";
			this._atktypeCheckboxs.Add(item);
			item.gameObject.SetActiveRecursively(atktypeCheckboxsRoot.gameObject.active);
		}
		atktypeCheckboxsRoot.repositionNow = true;
	}
	
	private void OnAwakeScene()
	{
		NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		TDSceneManager.instance.HideFooter();

		_detailRoot.gameObject.SetActiveRecursively(false);
		_sortRoot.gameObject.SetActiveRecursively(false);
		_filtersRoot.gameObject.SetActiveRecursively(false);
	}
	
	private IEnumerator OnStartScene()
	{	
		// Everything is hidden until the library reply arrives and fills the table.
		_sortRoot.gameObject.SetActiveRecursively(false);
		_filtersRoot.gameObject.SetActiveRecursively(false);
		_detailRoot.gameObject.SetActiveRecursively(false);
		_container.table.gameObject.SetActiveRecursively(false);
		_container.gameObject.SetActiveRecursively(false);
		
		var service = new ProtocolService.GetCardLibrary();
		TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnReceive_GetCardLibrary", 0, false);
		// Yields on the request so the scene start waits for it.
		yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
	}
	
	void OnRemoveScene()
	{
		// Resets every filter to checked when leaving, so the next visit starts unfiltered; the
		// current sort type is kept.
		_checkGotten.isChecked = true;
		_checkFound.isChecked = true;
		foreach (var item in this._atktypeCheckboxs)
		{
			item.isChecked = true;
		}
	}
	
	private IEnumerator OnReceive_GetCardLibrary(CommonProtocolEvent ev)
	{
		// Stays true for the whole reply, so sort changes and rebuilds are ignored and the return
		// waits until the table is filled.
		_isUpdating = true;
		// Removes this object's listeners so the reply is handled once.
		TDProtocolManager.RemoveProtocolListener(gameObject);
		
		var response = ev.protocolService as ProtocolService.GetCardLibrary;
		var map = CardMap._dictionary;
		var cards = new List<ProtocolService.GetCardLibrary.Card>(response.response.cardIds);
		_libraryDatas = new List<S123_LibraryListItemWidget.LibraryData>(map.Count);
		
		// Iterates every card in CardMap, not just the returned ones, so a card the server does
		// not list becomes an entry with type None and an empty createTime.
		var keys = new int[map.Count];
		var numGotten = 0;
		map.Keys.CopyTo(keys, 0);
		
		for (var i = 0; i < map.Count; i++)
		{
			var id = keys[i];
			// Find is a linear scan, so this loop costs the map size times the number of returned
			// cards.
			var data = cards.Find(o => o.cardId == id);
			_libraryDatas.Add(
				new S123_LibraryListItemWidget.LibraryData(
					id,
					data != null ? data.type : CardLibraryType.None,
					data != null ? data.createTime : string.Empty
				)
			);
			if (data != null && data.type == CardLibraryType.Gotten) numGotten ++;
		}
		
		// The first line shows returned cards over all cards, and the second shows Gotten cards
		// over all cards; for example, 80 returned of 200 with 50 gotten shows "80/200" above
		// "50/200".
		_currentCount.text = string.Format("{0}/{1}\n{2}/{1}", cards.Count, map.Count, numGotten);
		
		// The container must finish initialising before contents can be set, so this waits frame
		// by frame.
		if (!_container.init)
			while (!_container.init) yield return 0;

		_container.gameObject.SetActiveRecursively(true);
		_container.table.gameObject.SetActiveRecursively(true);

		_container.SetContents(_libraryDatas.ToArray());
		
		_isUpdating = false;
	}
	
	private void OnTapCard(object tapItemData)
	{
		if ((tapItemData != null) && (tapItemData is S123_LibraryListItemWidget.LibraryData))
		{
			Debug.Log(tapItemData);
			var data = (S123_LibraryListItemWidget.LibraryData)tapItemData;
			// Cards of type None, meaning cards absent from the server's list, open no detail.
			if (data.type != CardLibraryType.None)
			{
				_detailRoot.gameObject.SetActiveRecursively(true);
				_detail.data = data;
			}
		}
	}
	
	private void OnReturn()
	{
		StartCoroutine(CoReturn());
	}
	
	/// <summary>
	/// Waits out any running load or rebuild before clearing the table and changing scene.
	/// </summary>
	private IEnumerator CoReturn()
	{
		while (_isUpdating) yield return 0;
		
		_container.Clear();
		TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
	}
	
	private void OnCloseDetail()
	{
		_detail.Unload();
		_detailRoot.gameObject.SetActiveRecursively(false);
	}
	
	private void OnSelectSort(LibrarySortType sortType)
	{
		// The label updates even when the change is ignored during an update or repeats the
		// current type; only a real change marks the list for rebuild.
		_currentSortLabel.text = sortType.SortButtonName();
		if (!_isUpdating && _currentSortType != sortType)
		{
			_currentSortType = sortType;
			this.isUpdateFilterOrSort = true;
		}
	}
	
	/// <summary>
	/// Set by sort or filter changes and consumed by UpdateList, so the rebuild happens once when a
	/// panel closes rather than once per click.
	/// </summary>
	private bool	isUpdateFilterOrSort = false;
	private void OnActivateFilters()
	{
		this.isUpdateFilterOrSort = true;
	}
	
	private void OnShowSort()
	{
		_sortRoot.gameObject.SetActiveRecursively(true);
	}
	
	private void OnHideSort()
	{
		_sortRoot.gameObject.SetActiveRecursively(false);
		if (!_isUpdating && this.isUpdateFilterOrSort)
		{
			UpdateList();
		}
	}
	
	private void OnShowFilters()
	{
		_filtersRoot.gameObject.SetActiveRecursively(true);
	}
	
	private void OnHideFilters()
	{
		_filtersRoot.gameObject.SetActiveRecursively(false);
		if (!_isUpdating && this.isUpdateFilterOrSort)
		{
			UpdateList();
		}
	}
	
	private void UpdateList()
	{	
		// Does nothing while updating or before any library data exists, and in that case the
		// pending flag is kept, so a later panel close tries again.
		if (_isUpdating || _libraryDatas == null || _libraryDatas.Count == 0) return;

		this.isUpdateFilterOrSort = false;
		StartCoroutine(CoUpdateList());
	}

	private IEnumerator CoUpdateList()
	{
		_isUpdating = true;
		
		// Input stays blocked during the rebuild and for 0.3 seconds after the new contents are
		// set.
		TDSceneManager.instance.BlockControl(true);
		
		var contents = new List<S123_LibraryListItemWidget.LibraryData>();
		
		// Always sorts the full data and then filters it, so a filter never removes entries from
		// _libraryDatas itself.
		var sortResult = TDAlgorithm.MergeSort(_libraryDatas, GetSortFunction(_currentSortType));
		for (var i = 0; i < sortResult.Length; i ++)			
			if (this.IsShowable(sortResult[i]))
				contents.Add(sortResult[i]);

		_container.SetContents(contents.ToArray());
		yield return new WaitForSeconds(0.3f);
		
		TDSceneManager.instance.BlockControl(false);
		_isUpdating = false;
	}
	
	private bool IsShowable(S123_LibraryListItemWidget.LibraryData data)
	{
		var map = data.map;
		var bShowType = false;
		var bStateShowable = false;
		// With both state boxes checked, every state passes, None included; otherwise only Gotten
		// or Encounted entries whose own box is checked pass.
		if (this._checkGotten.isChecked && this._checkFound.isChecked)
		{
			bStateShowable = true;
		}
		else
		{
			bStateShowable |= this._checkGotten.isChecked && data.type == CardLibraryType.Gotten;
			bStateShowable |= this._checkFound.isChecked && data.type == CardLibraryType.Encounted;
		}
		
		// A card must also match at least one checked attack-type category, so with no category
		// checked nothing is shown.
		if (bStateShowable)
		{
			foreach(var item in _atktypeCheckboxs)
			{
				if (item.isChecked)
				{
					bShowType |= TDCardUtility.GetAtkTypeCategory((AtkType)map.atkType) == item.atkTypeCategory;
				}
			}
			return bShowType;
		}
		
		return false;
	}
	
	private TDAlgorithm.CompareFunction<S123_LibraryListItemWidget.LibraryData> GetSortFunction(LibrarySortType sortType)
	{
		switch (sortType)
		{
		case LibrarySortType.CardId:
			// A comparer returns a negative value when a goes first, and every mode breaks ties by
			// ascending cardId.
			return (a, b) => a.map.cardId - b.map.cardId;
			
		case LibrarySortType.CreatedTimeDesc:
			return 	(a, b) =>
			{
				// Orders first by type with the larger CardLibraryType value first, then by
				// createTime compared as plain strings, so the order is right only when the time
				// format sorts correctly as text.
				var typeComparer = b.type - a.type;
				if (typeComparer == 0) typeComparer = string.Compare(b.createTime, a.createTime);
				return typeComparer == 0 ? a.map.cardId - b.map.cardId : typeComparer;
			};
			
		case LibrarySortType.CreatedTimeAsc:
			return	(a, b) =>
			{
				var typeComparer = b.type - a.type;
				if (typeComparer == 0) typeComparer = string.Compare(a.createTime, b.createTime);
				return typeComparer == 0 ? a.map.cardId - b.map.cardId : typeComparer;
			};
					
		case LibrarySortType.RarityDesc:
			return 	(a, b) =>
			{
				var comparer = b.map.rarity - a.map.rarity;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
			
		case LibrarySortType.RarityAsc:
			return 	(a, b) =>
			{
				var comparer = a.map.rarity - b.map.rarity;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
			
		case LibrarySortType.CostDesc:
			return 	(a, b) =>
			{
				var comparer = b.map.deckCost - a.map.deckCost;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
			
		case LibrarySortType.CostAsc:
			return 	(a, b) =>
			{
				var comparer = a.map.deckCost - b.map.deckCost;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
			
		case LibrarySortType.MaxLvDesc:
			return 	(a, b) =>
			{
				var comparer = b.map.maxLv - a.map.maxLv;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
			
		case LibrarySortType.MaxLvAsc:
			return 	(a, b) =>
			{
				var comparer = a.map.maxLv - b.map.maxLv;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
			
		case LibrarySortType.AttackDesc:
			return 	(a, b) =>
			{
				var comparer = b.calcAtk - a.calcAtk;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
			
		case LibrarySortType.AttackAsc:
			return 	(a, b) =>
			{
				var comparer = a.calcAtk - b.calcAtk;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
			
		case LibrarySortType.HitPointDesc:
			return 	(a, b) =>
			{
				var comparer = b.calcHp - a.calcHp;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
			
		case LibrarySortType.HitPointAsc:
			return 	(a, b) =>
			{
				var comparer = a.calcHp - b.calcHp;
				return comparer == 0 ? a.map.cardId - b.map.cardId : comparer;
			};
		}
		
		// An unmatched sort type treats every pair as equal, leaving the order to the merge sort.
		return (a, b) => 0;
	}
}
