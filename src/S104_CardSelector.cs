/*
 * Drives a card-picking panel. It pulls a card list from an S104_CardSelectorSettings found in the
 * scene, sorts it with the chosen comparator, and filters it through the settings and two
 * checkboxes. The result goes to a TDUITableContainer, while a detail view shows one card. The
 * settings object decides which info plates appear, which cards may be shown or selected, and what
 * selecting does, so this class mostly forwards to it. The settings' open animation calls
 * OnFinish, which builds the list the first time and only refreshes it afterwards; Clear and
 * Unload reset that so the next open rebuilds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class S104_CardSelector : MonoBehaviour
{
	#region 変数群
	public GameObject prefab;

	public UITable	table;
	public UIButton selectButton;
	public UICheckbox ucCheckBox;
	public UICheckbox lvCheckBox;
	
	/// <summary>
	/// True once CreateCard has run for the current open. UpdateList and UpdateSelected do nothing
	/// while it is false, and Clear and Unload set it back so the next OnFinish rebuilds through
	/// CreateCard.
	/// </summary>
	bool _isListCreated;
	
	public TDUITableContainer container;
	
	public UILabel currentSort;
	public GameObject sortWindow;
	public GameObject sortPrefab;
	public UITable sortTable;
	
	S104_CardSelectorSettings _settings;
	/// <summary>
	/// Backing value for sortType; assign it through the property so the sort label and
	/// sortFunction follow.
	/// </summary>
	SortType	_sortType;

	/// <summary>
	/// Comparator used by UpdateList. It stays null until a sort type is first assigned; UpdateList
	/// and OnStartScene then fall back to the settings' defaultSort.
	/// </summary>
	TDAlgorithm.CompareFunction<TDCardData> sortFunction;
	#endregion
	
	public UITable rightMenu;

	public GameObject selected;
	public UILabel selectedLabel;

	public GameObject cardCount;
	public UILabel cardCountLabel;

	public GameObject deckCost;
	public UILabel deckCostLabel;

	public GameObject vm;
	public UILabel vmLabel;

	public GameObject selectedAndTotalVm;
	public UILabel selectedAndTotalVm_SelectedLabel;
	public UILabel selectedAndTotalVm_VmLabel;

	public GameObject filters;
	public GameObject sort;

	public TDSceneRoot sceneRoot;
	

	public GameObject selectedAndTotalRuru;
	public UILabel selectedAndTotalRuru_SelectedLabel;
	public UILabel selectedAndTotalRuru_RuruLabel;
	public GameObject ruru;
	public UILabel ruruLabal;

	/// <summary>
	/// Filled from the settings by UpdateCardList. UpdateList and UpdateSelected rewrite the
	/// uiSelected and uiUsing flags on its elements in place.
	/// </summary>
	List<TDCardData>	_cardList;


	/// <summary>
	/// Keeps the sort option rows from being added to sortTable more than once over this
	/// component's life.
	/// </summary>
	bool isCreatedSortList = false;

	#region プロパティ群

	/// <summary>
	/// Setting this refreshes the sort label text and swaps in the matching comparator in one step.
	/// </summary>
	SortType sortType
	{
		get
		{
			return _sortType;
		}
		set
		{
			_sortType = value;
			
			//	表示を変更
			currentSort.text = TDCardUtility.GetSortTypeString( _sortType );
			
			sortFunction = GetSortFunc( _sortType );
		}
	}
	
	
	public GameObject gachaFooter;

	//保持してるカード
	TDCardData _currentCard;

	/// <summary>
	/// Card to focus when the list opens. UpdateList fills it with the first visible card when it
	/// is empty, and CoFinish and OnTapListCard clear it.
	/// </summary>
	public TDCardData currentCard
	{
		get
		{
			return _currentCard;
		}
	}

	/// <summary>
	/// Called by the settings' ShowCardSelector before the open animation, so CoFinish can scroll
	/// to and show that card.
	/// </summary>
	public void SetCurrentCard(TDCardData data)
	{
		_currentCard = data;
	}

	#endregion

	#region インスタンスメソッド



	/// <summary>
	/// Starts with the sort window hidden. It looks for a settings object anywhere in the scene,
	/// else in a parent, and shows only the plates that object enables; with none found the plates
	/// keep their current state.
	/// </summary>
	public void OnEnable()
	{
		sortWindow.gameObject.SetActiveRecursively( false );

		_settings = GameObject.FindObjectOfType( typeof(S104_CardSelectorSettings) ) as S104_CardSelectorSettings;

		if( _settings == null )
		{
			_settings = NGUITools.FindInParents<S104_CardSelectorSettings>(gameObject);
		}

		if( _settings != null )
		{
			selected.SetActiveRecursively( _settings.showSelected );
			cardCount.SetActiveRecursively(_settings.showCardCount );
			deckCost.SetActiveRecursively( _settings.showDeckCost );
			vm.SetActiveRecursively(  _settings.showVM );
			selectedAndTotalVm.SetActiveRecursively(  _settings.showSelectedAndTotalVm );
			filters.SetActiveRecursively( _settings.showFilters );
			sort.SetActiveRecursively(  _settings.showSort );
		}
	}
	
	
	/// <summary>
	/// Coroutine that polls once per frame until a settings object exists, so it copes with the
	/// settings appearing later than this panel.
	/// </summary>
	IEnumerator OnStartScene()
	{
		_settings = GameObject.FindObjectOfType( typeof(S104_CardSelectorSettings) ) as S104_CardSelectorSettings;
		
		while( _settings == null )
		{
			_settings = GameObject.FindObjectOfType( typeof(S104_CardSelectorSettings) ) as S104_CardSelectorSettings;
			yield return 0;
		}

		// The default applies only when no sort has been chosen yet, so a sort picked earlier
		// survives.
		if (sortFunction == null) 
		{
			sortType = _settings.defaultSort;
		}


		selected.SetActiveRecursively( _settings.showSelected );
		cardCount.SetActiveRecursively(_settings.showCardCount );
		deckCost.SetActiveRecursively( _settings.showDeckCost );
		vm.SetActiveRecursively(  _settings.showVM );
		selectedAndTotalVm.SetActiveRecursively(  _settings.showSelectedAndTotalVm );
		filters.SetActiveRecursively( _settings.showFilters );
		sort.SetActiveRecursively( _settings.showSort );

		rightMenu.repositionNow = true;
	
		UpdateRightMenu();
	}




	/// <summary>
	/// Stops the drag panel from updating and empties both its detail and this panel's child detail
	/// view. Clearing _isListCreated makes the next OnFinish rebuild rather than just refresh.
	/// </summary>
	public void Unload()
	{
		S104_UIDraggablePanel panel = container.drag as S104_UIDraggablePanel;
		
		if( panel != null )
		{
			panel.updateEnable = false;
			panel.detail.Unload();
		}
		
		_isListCreated = false;
		
		S104_CardDetail detail = transform.GetComponentInChildren<S104_CardDetail>();
		if( detail != null )
		{
			detail.cardData = null;
			detail.Unload();
		}
		
	}


	private void OnRemoveScene()
	{
		// Scene changes stay locked while Unload runs and are released right after.
		TDSceneManager.instance.LockSceneChange();

		Unload();

		TDSceneManager.instance.UnlockSceneChange();
	}


	/// <summary>
	/// Runs every frame. With a card in the detail view and settings present, the select button is
	/// shown only when the settings allow selecting that card.
	/// </summary>
	private void Update()
	{
		S104_CardDetail detail = transform.GetComponentInChildren<S104_CardDetail>();

		if( detail != null && detail.cardData != null )
		{
			if( _settings != null )
			{
				bool isCanSelect = _settings.IsCanSelectCard( detail.cardData );
				
				// In multi-select mode the label toggles: an already selected card shows the
				// deselect text and any other the select text. In single-select mode it always
				// shows the select text.
				if( _settings.IsMultiSelect() == true )
				{
					if( isCanSelect == true )
					{
						if( _settings.IsSelectedCard( detail.cardData ) == true )
						{
							detail.selectButtonLabel.text = "解除";
						}
						else
						{
							detail.selectButtonLabel.text = "選擇";
						}
					}
					
					selectButton.gameObject.SetActiveRecursively( isCanSelect );
				}
				else
				{
					selectButton.gameObject.SetActiveRecursively(  isCanSelect );
					
					detail.selectButtonLabel.text = "選擇";
				}
			}
		}
		
		// Counters are refreshed every frame, even when no card is shown.
		UpdateRightMenu();
	}


	/// <summary>
	/// Writes the counter plates from user data and the settings' totals, filling only the plates
	/// the settings enable. With no data manager or user data it leaves them unchanged. For
	/// example, 37 owned cards and a storage count of 100 show as "37/100張".
	/// </summary>
	public void UpdateRightMenu()
	{	
		if( TDDataManager.instance == null || TDDataManager.instance.userData == null )
		{
			return;
		}
		
		TDUserData				userData		= TDDataManager.instance.userData;
		List<TDCardData>		deck			= userData.cardData;

		if( _settings != null )
		{
			if( _settings.showSelected == true )
			{
				selectedLabel.text = string.Format( "{0}張", _settings.GetSelectedCount() );
			}
			
			if( userData != null )
			{
				if( _settings.showCardCount == true )
				{
					cardCountLabel.text = string.Format( "{0}/{1}張", userData.cardData.Count, userData.storageCnt );
				}
				
				if( _settings.showDeckCost == true )
				{
                    deckCostLabel.text = string.Format("{0}/{1}", _settings.GetDeckCost(), userData.deckCost);
				}
				
				if( _settings.showVM == true )
				{
					vmLabel.text = string.Format( "{0}", userData.vm );
				}
				
				if( _settings.showSelectedAndTotalVm == true )
				{
					selectedAndTotalVm_SelectedLabel.text = string.Format( "{0}張", _settings.GetSelectedCount() );
					selectedAndTotalVm_VmLabel.text = string.Format( "{0}金幣", _settings.GetTotalSelectedCardVm() );
				}
			}

		}
	}
	

	/// <summary>
	/// Rebuilds the visible list and does nothing before the list is created. It sorts _cardList
	/// into an array with TDAlgorithm.MergeSort, keeps cards that pass the settings and the checked
	/// filters, and stamps their selection and in-deck flags. It then pushes them to the container,
	/// updating a progress indicator along the way.
	/// </summary>
	public void UpdateList()
	{
		if( _isListCreated == true )
		{
			TDSceneManager sceneManager = TDSceneManager.instance;
			sceneManager.indicator.ShowIndicator( Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true );

			if( _cardList == null )
			{
				Debug.LogError( "Card List is Null" );
			}
			
			if( sortFunction == null )
			{
				Debug.Log( "sortFunction is Null" );
				// Assigning the property also sets sortFunction, so the sort below has a
				// comparator.
				sortType = _settings.defaultSort;
			}
			
			TDCardData[]	array = TDAlgorithm.MergeSort<TDCardData>( _cardList, sortFunction );
			List<TDCardData>	list	= new List<TDCardData>();
			
			// Filters can only narrow what the settings allow. With both checkboxes checked, only
			// cards with rarity below 2 that are also level 1 remain.
			for (int i = 0; i < array.Length; i++) {
				bool isShow = _settings.IsShowCard(array[i]);
				
				if( isShow == true )
				{
					if( _settings.showFilters == true && ucCheckBox.isChecked == true )
					{
						isShow = IsNotRare( array[i] ) && isShow;
					}
					
					if( _settings.showFilters == true && lvCheckBox.isChecked == true )
					{
						isShow = IsLevel1( array[i] ) && isShow;
					}
				}
				
				if( isShow == true )
				{
					array[i].uiSelected = _settings.IsSelectedCard( array[i] );
					array[i].uiUsing = _settings.IsInDeck( array[i] );
					list.Add( array[i] );

					// The first visible card becomes the focus card if none is held, so CoFinish
					// has something to select after a fresh open.
					if( _currentCard == null )
					{
						_currentCard = array[i];
					}
				}
				
				// Progress runs from 0 up to (n-1)/n; with 50 cards the last value is 0.98 before
				// the indicator is hidden. An empty list skips the loop, so no division by zero
				// happens.
				sceneManager.indicator.progress = (float)i / (float)array.Length;
			}
			
			Debug.Log( "Container Set Contents:" + list.Count);
			container.SetContents(list.ToArray());
			
			sceneManager.indicator.HideIndicator();
		}
	}


	//カード選択リストの
	public void OnChangeFilterOrSort()
	{

		UpdateList();
	}
	
	public void ShowSort()
	{
		sortWindow.SetActiveRecursively(true);	
	}

	
	public void HideSort()
	{
		sortWindow.SetActiveRecursively(false);	
	}
		
	/// <summary>
	/// True for rarity 0 or 1, and for any negative value.
	/// </summary>
	public bool IsNotRare( TDCardData data )
	{
		return data.rarity < 2;	
	}
		
	public bool IsLevel1( TDCardData data )
	{
		return data.level == 1;	
	}
	
		/// <summary>
		/// Closes the sort window, switches the comparator through sortType, then rebuilds the
		/// list.
		/// </summary>
		public void SelectSort( SortType type )
	{
		HideSort();
		sortType = type;
		OnChangeFilterOrSort();
	}
	
	/// <summary>
	/// Returns a comparator where a negative result puts a first and a positive one puts b first;
	/// every named case breaks ties by cardId ascending. Example for RareDesc: a.rarity 5 and
	/// b.rarity 3 give 3-5 = -2, so a comes first. With equal rarity and cardIds 10 and 12 the
	/// result is -2, so card 10 comes first.
	/// </summary>
	private TDAlgorithm.CompareFunction<TDCardData> GetSortFunc( SortType type )
	{
		switch(type)
		{
			case SortType.TimeAsc:	//作成日昇順	
				return delegate(TDCardData a, TDCardData b) {
					// Dates are compared as strings, so the order follows their text ordering, not
					// a parsed time.
					int compareN = String.Compare( a.createDate, b.createDate );
					return (compareN == 0? a.cardId - b.cardId  : compareN );
				};
							
			case SortType.TimeDesc:	//作成日降順	
				return delegate(TDCardData a, TDCardData b) {
					int compareN = String.Compare( b.createDate, a.createDate );
					return (compareN == 0? a.cardId - b.cardId  : compareN );
				};
			
			case SortType.RareAsc:	//レア度昇順	
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (a.rarity - b.rarity);
					return (compareN == 0? a.cardId - b.cardId : compareN);
				};			
			
			case SortType.RareDesc:		//レア度降順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (b.rarity - a.rarity);
					return (compareN == 0 ? a.cardId - b.cardId : compareN);
				};		
		
			case SortType.CostAsc:	//コスト昇順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (a.summonCost - b.summonCost);
					return (compareN == 0 ? a.cardId - b.cardId : compareN);
				};		
			
			case SortType.CostDesc:	//コスト降順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (b.summonCost - a.summonCost );
					return (compareN == 0 ? a.cardId - b.cardId : compareN);
				};
			
			case SortType.LvAsc:		//Lv昇順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (a.level - b.level);
					return (compareN == 0 ? (a.cardId - b.cardId) : compareN);
				};
			
			case SortType.LvDesc:		//Lv降順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (b.level - a.level );
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
		
			case SortType.AtkAsc:		//攻撃力昇順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (a.atk - b.atk);
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
			
			case SortType.AtkDesc:		//攻撃力降順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (b.atk - a.atk );
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
		
			case SortType.LifeAsc:		//HP昇順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (a.hp - b.hp);
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
			
			case SortType.LifeDesc:		//HP降順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (b.hp - a.hp);
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
		
			case SortType.CCAsc:		//CC昇順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (a.evolutionCnt - b.evolutionCnt);
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
		
			case SortType.CCDesc:		//CC降順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (b.evolutionCnt - a.evolutionCnt);
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
			case SortType.SkillId:		//SkillId昇順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = ( a.normalSkId - b.normalSkId );
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
		
			case SortType.UnitID:		//Unit昇順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = ( a.unitId - b.unitId);
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};

			case SortType.AtkType:		//攻撃タイプ昇順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = ( a.atkType - b.atkType);
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
			case SortType.SellVmAsc:	//変換値昇順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (a.sellVm - b.sellVm);
					return (compareN == 0 ? a.cardId - b.cardId : compareN);
				};		
			case SortType.SellVmDesc:	//変換値降順
				return delegate(TDCardData a, TDCardData b) {
					int compareN = (b.sellVm - a.sellVm );
					return (compareN == 0 ? a.cardId - b.cardId  : compareN );
				};
		
				// Any other sort type compares every pair as equal, leaving no ordering criterion.
				default:
					return delegate(TDCardData a, TDCardData b) {
					return 0;
				};
		}
	}

	/// <summary>
	/// Selects the card shown in the detail view if the settings allow it. In single-select mode
	/// the selector then closes, and the list flags are refreshed either way.
	/// </summary>
	public void OnSelect()
	{
		S104_CardDetail detail = transform.GetComponentInChildren<S104_CardDetail>();

		if( _settings != null)
		{
			if( detail.cardData != null )
			{
				if( _settings.IsCanSelectCard( detail.cardData ) == true )
				{
					_settings.OnSelectCard( detail.cardData );

					if( _settings.IsMultiSelect() == false )
					{
						//	単数ならサブウィンドウを閉じる
						_settings.HideCardSelector();
					}
					
					//	カードリストの状態更新
					UpdateSelected();
				}
			}
		}
	}

	//カードリストからカードを選択して詳細情報の再表示
	public void OnTapListCard( UICard card )
	{
		// A tap first makes the tapped card the detail card, scrolling the drag panel to it when
		// its seqId differs from the current one. It then tries to select it, so one tap both
		// shows and selects an allowed card.
		S104_CardDetail detail = transform.GetComponentInChildren<S104_CardDetail>();

		if( detail == null || card == null || card.cardData == null )
		{
			return ; 
		}

		if( detail.cardData == null || detail.cardData.seqId != card.cardData.seqId )
		{
			S104_UIDraggablePanel panel = container.drag as S104_UIDraggablePanel;
			
			if( panel != null )
			{
				if( card.cardData != null )
				{	
					panel.SelectTarget( card.cardData );
					detail.SetCardData( card.cardData );

					// Clears the held focus card so a later CoFinish does not jump back to it.
					_currentCard = null;
				}
			}
		}

		if( _settings.IsCanSelectCard( card.cardData ) == false )
		{
			return ;
		}

		_settings.OnSelectCard( card.cardData );

		if( _settings.IsMultiSelect() == false )
		{
			//	単数ならサブウィンドウを閉じる
			_settings.HideCardSelector();
		}

		//	カードリストの状態更新
		UpdateSelected();
	}

	//選択状態の更新
	public void UpdateSelected()
	{
		// Re-stamps selection and deck flags on every card in the full list, including ones
		// filtered out of view; null entries are skipped.
		if( _isListCreated == true )
		{
			foreach( TDCardData data in _cardList )
			{
				if( data != null )
				{
					data.uiSelected = _settings.IsSelectedCard( data );
					data.uiUsing = _settings.IsInDeck( data );
				}
			}
		}
	}

	//	×ボタン
	//	セレクターから出ていく
	public void OnReturn()
	{
		// The settings decide how leaving works; the base class hides the selector.
		if( _settings != null )
		{
			_settings.OnReturn();
		}
		
		if( gachaFooter != null )
		{
			// Plays the gacha footer's position tween forward when the footer has one.
			TweenPosition tp = gachaFooter.GetComponent<TweenPosition>();
			
			if( tp != null )
			{
				tp.Play(true);
			}
		}
		
		
	}
	
	
	/// <summary>
	/// Teardown after the hide animation, done only when a list exists. It resets the flag, moves
	/// the panel back to its start, empties the container and clears the detail view, so the next
	/// open builds afresh.
	/// </summary>
	public void Clear()
	{
		if( _isListCreated == true)
		{
			_isListCreated = false;

			S104_UIDraggablePanel panel = container.drag as S104_UIDraggablePanel;
			panel.ResetPosition();

			container.Clear();
			
			S104_CardDetail detail = transform.GetComponentInChildren<S104_CardDetail>();
			
			if( detail )
			{
				detail.Unload();
				detail.SetCardData( null );
			}
		}
	}
	
	public void CreateCard()
	{
		TDSceneManager sceneManager = TDSceneManager.instance;
			sceneManager.indicator.ShowIndicator( Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true );
		
		Debug.Log("Create Sort");
		
		// Sort option rows are created once, one per SortType value. Each row is told its sort,
		// points back at this object as owner, and starts inactive.
		if( isCreatedSortList == false )
		{
			isCreatedSortList = true;

			foreach( SortType sortType in Enum.GetValues(typeof(SortType)) )
			{
				GameObject obj = NGUITools.AddChild( sortTable.gameObject, sortPrefab );
				S104_SortListContent detail = obj.transform.GetComponentInChildren<S104_SortListContent>();
				
				if( detail != null )
				{
					detail.sort = sortType;
					detail.owner = this.gameObject;
				}
				
				obj.SetActiveRecursively( false );
			}
			
			sortTable.repositionNow = true;
		}
		

		// Fetches the card list before UpdateList, which needs _cardList filled and _isListCreated
		// already true; CoFinish sets that flag before calling here.
		UpdateCardList();
		
		Debug.Log( "Create List Count:" + _cardList.Count);
		
		UpdateList();
		
		sceneManager.indicator.HideIndicator();
	}

	public void UpdateCardList()
	{	
		_cardList = _settings.GetCardList();
	}

	#region	カード表示アニメーションコルーチン

	/// <summary>
	/// Called by the settings when the selector's open animation ends.
	/// </summary>
	public void OnFinish()
	{
		Debug.Log( "OnFinish");
		
		StartCoroutine( CoFinish() );
	}


	IEnumerator CoFinish()
	{
		Debug.Log( "Card Selector CoFinish::isListCreated:" + _isListCreated );

		if( _isListCreated == false )
		{
			_isListCreated = true;
			CreateCard();
		}
		else
		{
			UpdateList();
		}

		//　１フレーム空ける
		yield return 0;
		
		//	ドラッグパネルに現在選択中のカードを詳細情報を表示
		S104_UIDraggablePanel panel = container.drag as S104_UIDraggablePanel;
		// After one frame the panel resumes updating and scrolls to the held card if there is one.
		// The detail view is then given that card, which may be null.
		if( panel != null )
		{
			panel.updateEnable = true;
			
			if( currentCard != null )
			{
				panel.SelectTarget( currentCard );
			}
			
			S104_CardDetail  detail = transform.GetComponentInChildren<S104_CardDetail>();
			detail.SetCardData( currentCard );
			
			//保持してる選択中のカードを空にしておく。開いて別のカードを選択してもそっちが優先されるように
			_currentCard = null;
		}

		// Re-stamps flags after the detail change so the list matches the current selection.
		UpdateSelected();
		
		yield break;
	}

#endregion

#endregion

}
