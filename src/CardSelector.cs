/*
 * Drives a Unity card-list screen. OnStartScene fills four drop-down lists once: attack category,
 * rarity, level or usage, and sort order. OnApplyFilterAndSort then reads the top choice of each
 * list, stores it in the shared CardSelectorSettings object, filters that object's card list,
 * sorts it and pushes the result into the grid container. Tapping a card goes through SelectCard,
 * which either opens the CardDetail panel (single mode) or hands the card straight to settings
 * (multi mode). The isInitialized flag links the steps: SelectFilters and Reload clear it so the
 * next pass rebuilds everything, and the apply pass sets it again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Keeps the filtered, sorted card list, the selected card and that card's index in the list;
/// selection, swiping and scrolling all work from that index.
/// </summary>
public class CardSelector : MonoBehaviour
{
    /// <summary>
    /// Values shared by the rarity and level drop-downs. Each drop-down entry carries one value,
    /// and OnApplyFilterAndSort matches it in one of two switch statements. All, and any value a
    /// switch does not list, adds no condition.
    /// </summary>
    public enum Filter
    {
        All				= 0,
		UnderUC			= 1,
        OverR			= 2,
        OverSR			= 3,
        OverSSR			= 4,
		OverUR			= 5,
		OverLE			= 6,
        Lv1				= 7,
        OddLv			= 8,
        LvMax			= 9,
        Faily			= 10,
		ClassFaily		= 11,
		CanClassChange	= 12,
        InDeck			= 13,
        OutDeck			= 14,
    }
    
    /// <summary>
    /// Replaced at runtime: OnStartScene looks the settings up with FindObjectOfType, and OnEnable
    /// searches the parents when the reference is still null. Most methods read it without a null
    /// check.
    /// </summary>
    [SerializeField]
    private CardSelectorSettings _settings;
    public TDUIGridContainer cardContainer;

    public GameObject selectorWindow;
    // filters
    public DropDownList atkTypeFilter;
    public DropDownList rarityFilter;
    public DropDownList levelFilter;
    public GameObject DDL_AtkTypeContent;
    public GameObject DDL_FilterContent;

    public DropDownList sortList;
    public GameObject DDL_SortContent;

    public UIScrollBar scroller;

    /// <summary>
    /// Comparison used for the last sort. It is rebuilt from the top sort entry on each apply pass
    /// and falls back to the settings' default sort when no entry is on top.
    /// </summary>
    Comparison<TDCardData> sortFunction;

    /// <summary>
    /// Position of _currentCard in _currentCardList. It is -1 when nothing is selected or when the
    /// card is not in the filtered list; the canMove methods and OnSwipe compute neighbours from
    /// it.
    /// </summary>
    private int _currentIndex = -1;
    private TDCardData _currentCard;
    public CardDetail _detail;
    private List<TDCardData> _currentCardList;

    /// <summary>
    /// False until the first OnApplyFilterAndSort finishes. While it is false, every filter and the
    /// sort count as changed, so the list is rebuilt and re-sorted in full.
    /// </summary>
    private bool _isInitialized = false;
    /// <summary>
    /// True for the length of OnApplyFilterAndSort, so a nested call returns early instead of
    /// rebuilding the list twice.
    /// </summary>
    private bool updating = false;
    
    /// <summary>
    /// Header rows. After a row's visibility is toggled, repositionNow is set so the table lays the
    /// visible rows out again.
    /// </summary>
    public UITable      headerTable;
    public CS_HeaderParams h_cardCnt;
    public CS_HeaderParams h_deckCost;
    public CS_HeaderParams h_sol;
    public CS_HeaderParams h_sellVm;
    public CS_HeaderParams h_selectCount;
	public CS_HeaderParams h_ruru;
	public CS_HeaderParams h_ruruTransform;

    public GameObject _cardList;

    public UIButton applyButton;
    /// <summary>
    /// Apply-button labels: OnChangeFilter shows the first one and enables the button, and
    /// OnApplyFilterAndSort shows the second one and disables it.
    /// </summary>
    private static string notApplyedText = "選擇";
    private static string applyedText = "選擇中";

    // MultiSelect
    public TDToggleSlider slider;
    public GameObject _multiSelectMode;
    public UIFilledSprite _singleLabel;
    public UIFilledSprite _multiLabel;
    /// <summary>
    /// Long-press state. PressCard records the card and pointer position, Update adds frame time
    /// while the pointer stays put, and ReleaseCard or a pointer move cancels it.
    /// </summary>
    private TDCardData pressedCard;
    private float pressedCount;
    private Vector3 pressedPosition = Vector3.zero;

    public GameObject _modeDetail;
    public TweenPosition _modeDetailTweener;
    /// <summary>
    /// Guards HideModeDetail so a second call during the hide tween does not restart it;
    /// OnFinishModeDetail clears it.
    /// </summary>
    private bool isHidingTweener;

    private Vector2 _singleSelectDragPanelScale = new Vector2(960, 432);
    private Vector2 _multiSelectDragPanelScale = new Vector2(880, 432);
    private Vector3 _singleSelectCardListPosition = new Vector3(0, -200, 0);
    private Vector3 _multiSelectCardListPosition = new Vector3(-40, -200, 0);

    public TDCardData currentCard
    {
        get
        {
            return _currentCard;
        }
        set
        {
            _currentCard = value;
        }
    }

    public bool isInitialized
    {
        get
        {
            return _isInitialized;
        }
        set
        {
            _isInitialized = value;
        }
    }

    /// <summary>
    /// Restores the slider to its saved position before applying the mode, so the labels get
    /// matching fills. It then moves the drop-downs to the saved filter entries.
    /// </summary>
    public void StartShow()
    {
        slider.sliderValue = _settings.sliderValue;
        UpdateSingleOrMultiSelector();
        SelectFilters();
    }

    /// <summary>
    /// Moves each drop-down to the entry that matches the value stored in settings. For each list
    /// the loop stops at the first matching entry, and if that entry is already on top nothing
    /// changes. When at least one list moves, isInitialized is cleared, so the next OnFinish or
    /// apply pass rebuilds and re-sorts. Returns whether any list moved.
    /// </summary>
    public bool SelectFilters()
    {
        UnityEngine.Debug.Log("SelectFilters");
        bool changed = false;
        // AtkCategory
        foreach (DropDownListContent cont in atkTypeFilter.contents)
        {
            var tmpContent = cont.GetComponent<DDL_AtkTypeContent>();
            if (tmpContent.category == _settings.atkTypeCategoryFilter)
            {
                if (atkTypeFilter.topContent != null && ((DDL_AtkTypeContent)atkTypeFilter.topContent).category == tmpContent.category)
                {
                    break;
                }
                atkTypeFilter.SelectContent(cont);
                changed = true;
                break;
            }
        }
        foreach (DropDownListContent cont in rarityFilter.contents)
        {
            var tmpContent = cont.GetComponent<DDL_FilterContent>();
            if (tmpContent.filter == _settings.secondFilter)
            {
                if (rarityFilter.topContent != null && ((DDL_FilterContent)rarityFilter.topContent).filter == tmpContent.filter)
                {
                    break;
                }
                rarityFilter.SelectContent(cont);
                changed = true;
                break;
            }
        }
        foreach (DropDownListContent cont in levelFilter.contents)
        {
            var tmpContent = cont.GetComponent<DDL_FilterContent>();
            if (tmpContent.filter == _settings.thirdFilter)
            {
                if (levelFilter.topContent != null && ((DDL_FilterContent)levelFilter.topContent).filter == tmpContent.filter)
                {
                    break;
                }
                levelFilter.SelectContent(cont);
                changed = true;
                break;
            }
        }
        // Same matching as above, for the sort list against the saved sort type.
        foreach (DropDownListContent cont in sortList.contents)
        {
            var tmpContent = cont.GetComponent<DDL_SortContent>();
            if (tmpContent.sort == _settings.sortType)
            {
                if (sortList.topContent != null && ((DDL_SortContent)sortList.topContent).sort == tmpContent.sort)
                {
                    break;
                }
                sortList.SelectContent(cont);
                changed = true;
                break;

            }
        }
        if (changed)
        {
			UnityEngine.Debug.Log("Filter Changed");
            isInitialized = false;
        }
        return changed;
    }

    /// <summary>
    /// Builds the drop-down entries once, in a fixed order, and wires the callbacks. SelectFilters
    /// later matches these entries against the saved settings.
    /// </summary>
    void OnStartScene()
    {
        // ------------------------------------------------------------
        // ヘッダ表示制限
        // ------------------------------------------------------------
        GameObject sceneNowObj = this.gameObject.transform.root.gameObject;
        
        // Finds the settings by type in the scene, replacing any serialized reference; when none
        // exists, header visibility is left as it is.
        _settings = FindObjectOfType(typeof(CardSelectorSettings)) as CardSelectorSettings;
        if (_settings != null)
        {
            h_cardCnt.gameObject.SetActiveRecursively(_settings.showCardCount);
            h_deckCost.gameObject.SetActiveRecursively(_settings.showDeckCost);
                h_sol.gameObject.SetActiveRecursively(_settings.showVM);
                h_sellVm.gameObject.SetActiveRecursively(_settings.showTotalVm);
            h_selectCount.gameObject.SetActiveRecursively(_settings.showSelected);
            headerTable.repositionNow = true;
        }

        UpdateSingleOrMultiSelector();

        // SEARCH
        // UnitAttr
        var atkContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_AtkTypeContent, this.gameObject.transform);
        var atkTypeContent = atkContent.GetComponent<DDL_AtkTypeContent>();
        atkTypeContent.label.text = "全部";
        // The first attack-type entry carries AtkTypeCategory.None, which OnApplyFilterAndSort
        // treats as no attack-type restriction.
        atkTypeContent.category = AtkTypeCategory.None;
        atkTypeFilter.AddContent(atkContent);

        // After that entry, one entry is added for each category the utility returns, in its
        // order.
        var atkTypeCategorys = TDCardUtility.GetAtkTypeCategorys();

        foreach (var type in atkTypeCategorys)
        {
            atkContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_AtkTypeContent, this.gameObject.transform);
            atkTypeContent = atkContent.GetComponent<DDL_AtkTypeContent>();
            atkTypeContent.label.text = TDCardUtility.GetAtkTypeCategoryString(type);
            atkTypeContent.category = type;
            atkTypeFilter.AddContent(atkContent);
        }


        // filters
        var filterContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
        var filter = filterContent.GetComponent<DDL_FilterContent>();
        // The root object's name decides which entries exist. In S104_Card_Transform the first
        // rarity entry keeps the generic label but filters with OverR, so cards of rarity 1 or
        // lower never appear. Only the OverSR choice follows it before the optional ones.
        if (sceneNowObj.name == "S104_Card_Transform")
        {
            filter = filterContent.GetComponent<DDL_FilterContent>();
            filter.label.text = "全部";
            filter.filter = Filter.OverR;
            rarityFilter.AddContent(filterContent);
            filterContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
            filter = filterContent.GetComponent<DDL_FilterContent>();
            filter.label.text = "SR以上";
            filter.filter = Filter.OverSR;
            rarityFilter.AddContent(filterContent);
        }
        else
        {
            filter.label.text = "全部";
            filter.filter = Filter.All;
            rarityFilter.AddContent(filterContent);
            filterContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
            filter = filterContent.GetComponent<DDL_FilterContent>();
            filter.label.text = "UC以下";
            filter.filter = Filter.UnderUC;
            rarityFilter.AddContent(filterContent);
            filterContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
            filter = filterContent.GetComponent<DDL_FilterContent>();
            filter.label.text = "R以上";
            filter.filter = Filter.OverR;
            rarityFilter.AddContent(filterContent);
            filterContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
            filter = filterContent.GetComponent<DDL_FilterContent>();
            filter.label.text = "SR以上";
            filter.filter = Filter.OverSR;
            rarityFilter.AddContent(filterContent);
        }
        // UsedRarityを見て表示を絞る
        if (TDCardUtility.GetUsedRarity().Contains(Rarity.SSR))
        {
            // Each higher-rarity entry is added only when GetUsedRarity contains that rarity, so
            // unused tiers get no choice.
            filterContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
            filter = filterContent.GetComponent<DDL_FilterContent>();
            filter.label.text = "SSR以上";
            filter.filter = Filter.OverSSR;
            rarityFilter.AddContent(filterContent);
        }
        if (TDCardUtility.GetUsedRarity().Contains(Rarity.UR))
        {
            filterContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
            filter = filterContent.GetComponent<DDL_FilterContent>();
            filter.label.text = "UR以上";
            filter.filter = Filter.OverUR;
            rarityFilter.AddContent(filterContent);
        }
        if (TDCardUtility.GetUsedRarity().Contains(Rarity.LE))
        {
            filterContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
            filter = filterContent.GetComponent<DDL_FilterContent>();
            filter.label.text = "LE以上";
            filter.filter = Filter.OverLE;
            rarityFilter.AddContent(filterContent);
        }
		// UnitClass
		if (sceneNowObj.name != "S104_Card_Transform")
		{
			// CanClassChange sits in the rarity list, so picking it replaces a rarity threshold
			// instead of combining with one. It is left out in S104_Card_Transform.
			filterContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
			filter = filterContent.GetComponent<DDL_FilterContent>();
			filter.label.text = "可進化";
			filter.filter = Filter.CanClassChange;
			rarityFilter.AddContent(filterContent);
		}
        // level
        var levelContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
        // Level list order: All, Lv1, OddLv, LvMax, then the two cardType choices (not in
        // S104_Card_Transform), then InDeck and OutDeck.
        var levelFilt = levelContent.GetComponent<DDL_FilterContent>();
        levelFilt.label.text = "全部";
        levelFilt.filter = Filter.All;
        levelFilter.AddContent(levelContent);
        levelContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
        levelFilt = levelContent.GetComponent<DDL_FilterContent>();
        levelFilt.label.text = "只有Lv1";
        levelFilt.filter = Filter.Lv1;
        levelFilter.AddContent(levelContent);
        levelContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
        levelFilt = levelContent.GetComponent<DDL_FilterContent>();
        levelFilt.label.text = "只有可升級Lv";
        levelFilt.filter = Filter.OddLv;
        levelFilter.AddContent(levelContent);
        levelContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
        levelFilt = levelContent.GetComponent<DDL_FilterContent>();
        levelFilt.label.text = "只有最大Lv";
        levelFilt.filter = Filter.LvMax;
        levelFilter.AddContent(levelContent);
        // UnitClass
        if (sceneNowObj.name != "S104_Card_Transform")
        {
            levelContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
            levelFilt = levelContent.GetComponent<DDL_FilterContent>();
            levelFilt.label.text = "只有露露";
            levelFilt.filter = Filter.Faily;
            levelFilter.AddContent(levelContent);
			levelContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
			levelFilt = levelContent.GetComponent<DDL_FilterContent>();
			levelFilt.label.text = "只有莉莉";
			levelFilt.filter = Filter.ClassFaily;
			levelFilter.AddContent(levelContent);
        }
        
        // Using
        levelContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
        levelFilt = levelContent.GetComponent<DDL_FilterContent>();
        levelFilt.label.text = "使用中";
        levelFilt.filter = Filter.InDeck;
        levelFilter.AddContent(levelContent);
        levelContent = TDGameObjectUtility.CreateObjectFromPrefab(DDL_FilterContent, this.gameObject.transform);
        levelFilt = levelContent.GetComponent<DDL_FilterContent>();
        levelFilt.label.text = "未使用";
        levelFilt.filter = Filter.OutDeck;
        levelFilter.AddContent(levelContent);

        // sort
        foreach (SortType sortT in Enum.GetValues(typeof(SortType)))
        {
            // One sort entry per SortType value, in the enum's declared order.
            var sortObj = TDGameObjectUtility.CreateObjectFromPrefab(DDL_SortContent, this.gameObject.transform);
            var sortContent = sortObj.GetComponent<DDL_SortContent>();
            sortContent.label.text = TDCardUtility.GetSortTypeString(sortT);
            sortContent.sort = sortT;
            sortList.AddContent(sortObj);
        }

        // Change Callbacks
        atkTypeFilter.onChangeValue += new DropDownList.OnChangeValue(OnChangeFilter);
        // A change in any list only re-enables the apply button; filtering waits until
        // OnApplyFilterAndSort runs.
        rarityFilter.onChangeValue += new DropDownList.OnChangeValue(OnChangeFilter);
        levelFilter.onChangeValue += new DropDownList.OnChangeValue(OnChangeFilter);
        sortList.onChangeValue += new DropDownList.OnChangeValue(OnChangeFilter);


        // The detail panel sends its button result and its swipes back to OnSelect and OnSwipe.
        _detail.onTapButton = OnSelect;
        _detail.onSwipe = OnSwipe;
        
        UpdateHeader();
    }

	/// <summary>
	/// Skips the button update when the button or its label is not assigned.
	/// </summary>
	void OnChangeFilter(GameObject obj)
	{
		if (applyButton != null && applyButton.label != null)
		{
			applyButton.isEnabled = true;
			applyButton.label.text = notApplyedText;
		}
	}

    /// <summary>
    /// Runs every frame. It refreshes the header text and advances a long press in multi mode. It
    /// also lets the grid scroll past its panel bounds while the detail panel is open.
    /// </summary>
    void Update()
    {
        UpdateHeader();
        if (pressedCard != null && IsMultiSelectMode())
        {
            var pos = Input.mousePosition;
            // The pointer must stay within 20 pixels of where it was pressed. Once more than 0.6
            // seconds of frame time has built up, the card's detail opens once and the press is
            // cleared; at 60 fps that is about 37 frames.
            if (Vector3.Distance(pos, pressedPosition) < 20)
            {
                pressedCount += Time.deltaTime;
                if (pressedCount > 0.6f)
                {
                    ShowCardDetail(pressedCard);
                    pressedCard = null;
                    pressedCount = 0;
                }
            }
            else
            {
                // Moving 20 pixels or more cancels the press and resets the timer.
                pressedCard = null;
                pressedCount = 0;
            }
        }

        // Grid bounds restriction is off while the detail panel is active and on otherwise.
        if (_detail.gameObject.active == true)
        {
            cardContainer.restrictWithinPanel = false;
        }
        else
        {
            cardContainer.restrictWithinPanel = true;
        }
    }

    /// <summary>
    /// Starts a long press; Update only advances it while multi mode is on.
    /// </summary>
    void PressCard(TDCardData cardData)
    {
        pressedCard = cardData;
        pressedCount = 0;
        pressedPosition = Input.mousePosition;
    }

    void ReleaseCard(TDCardData cardData)
    {
        pressedCard = null;
    }

    /// <summary>
    /// Does nothing until both settings and the container exist. When settings allow multiple
    /// selection, it shows the slider and the multi-select marker and hooks the slider callback.
    /// Otherwise it detaches the callback, so moves of the hidden slider do nothing. The
    /// mode-detail panel is hidden in both cases.
    /// </summary>
    public void UpdateSingleOrMultiSelector()
    {
        if (_settings != null && cardContainer != null)
        {
            var panel = cardContainer.drag.panel;
            if (_settings.IsMultiSelect())
            {
                slider.gameObject.SetActiveRecursively(true);
                slider.onValueChange = OnValueChange;
                // Applies the current slider position to the label fills at once; OnValueChange
                // reads slider.sliderValue, not its argument.
                OnValueChange(_settings.sliderValue);
                _multiSelectMode.gameObject.SetActiveRecursively(true);
            }
            else
            {
                slider.gameObject.SetActiveRecursively(false);
                slider.onValueChange = null;
                _multiSelectMode.gameObject.SetActiveRecursively(false);
            }
            _modeDetail.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// The two label fills always sum to 1; for example, a slider at 0.25 gives single 0.75 and
    /// multi 0.25. The position is written back to settings only after initialization and only at
    /// exactly 0 or 1, so mid-drag values are never saved.
    /// </summary>
    void OnValueChange(float val)
    {
        // Single/Multiモード
        if (_settings != null && _settings.IsMultiSelect())
        {
            _singleLabel.fillAmount = (1 - slider.sliderValue);
            _multiLabel.fillAmount = (slider.sliderValue);
            if (isInitialized)
            {
                if (slider.sliderValue == 1 || slider.sliderValue == 0)
                {
                    UnityEngine.Debug.Log("SetSliderValue in Settings" + slider.sliderValue);
                    _settings.sliderValue = slider.sliderValue;
                }
            }
        }
    }

    /// <summary>
    /// Needs both permission from settings and the slider fully at 1; any lower value, even 0.99,
    /// counts as single mode.
    /// </summary>
    bool IsMultiSelectMode()
    {
        if (_settings.IsMultiSelect() && slider.sliderValue == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Slides the panel in from x = -800 to 0 over 0.5 seconds. Clearing onFinished stops the hide
    /// callback from deactivating the panel when this tween ends.
    /// </summary>
    void ShowModeDetail()
    {
        _modeDetail.gameObject.SetActiveRecursively(true);
        _modeDetailTweener.onFinished = null;
        TDGameObjectUtility.SetAndPlayTween(_modeDetailTweener, new Vector3(-800, 0, 0), Vector3.zero, 0.5f);
    }

    /// <summary>
    /// Slides the panel back to -800 over 0.5 seconds and deactivates it when the tween ends.
    /// </summary>
    void HideModeDetail()
    {
        if (!isHidingTweener)
        {
            isHidingTweener = true;
            _modeDetailTweener.onFinished = OnFinishModeDetail;
            TDGameObjectUtility.SetAndPlayTween(_modeDetailTweener, Vector3.zero, new Vector3(-800, 0, 0), 0.5f);
        }
    }

    /// <summary>
    /// Releases the hide guard and deactivates the panel.
    /// </summary>
    void OnFinishModeDetail(UITweener tweener)
    {
        isHidingTweener = false;
        _modeDetail.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Shows a loading indicator and runs a full apply pass only when a drop-down differs from
    /// settings or the selector is uninitialized. It then brings the remembered card back into
    /// view: single mode reopens its detail through SelectCard, while multi mode only scrolls.
    /// </summary>
    public void OnFinish()
    {
        TDSceneManager tdSceneManager = TDSceneManager.instance;
        tdSceneManager.indicator.ShowIndicator(Indicator.Mode.Loading,IndicatorPosition.Center,IndicatorProgressType.Percentage,true,false);
        UnityEngine.Debug.Log("OnFinish:Initialized?:" + isInitialized);
        bool dataChanged = false;
        // && binds tighter than ||, so each test reads as (an entry is on top and differs from
        // settings) or (not initialized).
        if (atkTypeFilter.topContent != null && _settings.atkTypeCategoryFilter != ((DDL_AtkTypeContent)atkTypeFilter.topContent).category || !isInitialized)
        {
            dataChanged = true;
        }
        if (rarityFilter.topContent != null && _settings.secondFilter != ((DDL_FilterContent)rarityFilter.topContent).filter || !isInitialized)
        {
            dataChanged = true;
        }
        if (levelFilter.topContent != null && _settings.thirdFilter != ((DDL_FilterContent)levelFilter.topContent).filter || !isInitialized)
        {
            dataChanged = true;
        }
        // sort
        bool sortChanged = false;
        if (sortList.topContent != null)
        {
            if (_settings.sortType != ((DDL_SortContent)sortList.topContent).sort || !isInitialized)
            {
                sortChanged = true;
            }
        }

        // OnApplyFilterAndSort repeats these comparisons itself; this check only decides whether
        // to call it.
        if (sortChanged || dataChanged || !isInitialized)
        {
            OnApplyFilterAndSort();
        }

        if (_currentCard != null)
        {
			if (IsMultiSelectMode() == false)
			{
				SelectCard(_currentCard);
			}
			else
			{
				if (_currentCardList != null)
				{
					// Matches by seqId, not by reference, and gives -1 when the card is not in the
					// filtered list.
					_currentIndex = _currentCardList.FindIndex((TDCardData a) => a.seqId == _currentCard.seqId);
				}
				else
				{
					_currentIndex = -1;
				}
				// 該当カードの多いスクロールまで縦に移動させる
				if (_currentIndex >= 0)
				{
					// Scrolls to one row above the card's row. For index 12 with 5 cards per line,
					// 12 / 5 - 1 = 1; a card in the first row gives -1.
					var pageNum = (_currentIndex / cardContainer.grid.maxPerLine) - 1;   // 選択状態のときtableにひかれてしまうので二行ほど下に置く
					cardContainer.SetPosition(pageNum);
				}
			}
        }

        tdSceneManager.indicator.HideIndicator();
    }

    public void OnClear()
    {
    }

    /// <summary>
    /// Returns the current index minus maxPerLine, or -1 when that would drop below 0 or there is
    /// no list. With 5 per line, index 7 gives 2 and index 3 gives -1.
    /// </summary>
    public int canMoveLeft()
    {
        if (_currentCardList != null)
        {
            int total = _currentCardList.Count;
            int colmCount = cardContainer.grid.maxPerLine;
            if (_currentIndex >= colmCount && total > (_currentIndex - colmCount))
            {
                return _currentIndex - colmCount;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the current index plus maxPerLine when that is still inside the list, otherwise -1.
    /// With 5 per line and 10 cards, index 3 gives 8 and index 7 gives -1.
    /// </summary>
    public int canMoveRight()
    {
        if (_currentCardList != null)
        {
            int total = _currentCardList.Count;
            int colmCount = cardContainer.grid.maxPerLine;
            if (total > (_currentIndex + colmCount))
            {
                return _currentIndex + colmCount;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the previous index, or -1 at index 0.
    /// </summary>
    public int canMoveUp()
    {
        if (_currentCardList != null)
        {
            int total = _currentCardList.Count;
            int colmCount = cardContainer.grid.maxPerLine;
            // 行の一番上でなければ。上限がなければ…。注意：下に隙間ができる場合があるのでtotalは無視することにする
            if (_currentIndex > 0 && total > (_currentIndex - 1))
            {
                return _currentIndex - 1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the next index, or -1 at the last card.
    /// </summary>
    public int canMoveDown()
    {
        if (_currentCardList != null)
        {
            int total = _currentCardList.Count;
            int colmCount = cardContainer.grid.maxPerLine;
            // 下限があれば
            if (total > (_currentIndex + 1))
            {
                return _currentIndex + 1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Moves the detail view to a neighbouring card. A left swipe uses canMoveRight and a right
    /// swipe uses canMoveLeft, and the vertical directions are swapped the same way. Nothing
    /// happens without a current index or when no neighbour exists. The neighbour is opened with
    /// ShowCardDetail in either mode.
    /// </summary>
    void OnSwipe(FingerGestures.SwipeDirection direction, float velocity)
    {
        if (_currentIndex >= 0)
        {
            int index = -1;
            switch (direction)
            {
                case FingerGestures.SwipeDirection.Left:
                    index = canMoveRight();
                    break;

                case FingerGestures.SwipeDirection.Right:
                    index = canMoveLeft();
                    break;

                // UpとDownが逆さまなので合わせる
                case FingerGestures.SwipeDirection.Up:
                    index = canMoveDown();
                    break;

                case FingerGestures.SwipeDirection.Down:
                    index = canMoveUp();
                    break;

                default:
                    index = -1;
                    break;
            }

            // The canMove methods return -1 when no move is possible, so this range check also
            // covers that case.
            if (0 <= index && index < _currentCardList.Count)
            {
                ShowCardDetail(GetCardFromIndex(index));
            }
        }
    }

    /// <summary>
    /// Returns null for any index outside the list, or when no list has been built yet.
    /// </summary>
    public TDCardData GetCardFromIndex(int index)
    {
        if (_currentCardList != null && index < _currentCardList.Count && index >= 0)
        {
            return _currentCardList[index];
        }
        return null;
    }

    /// <summary>
    /// Forces a full rebuild: with isInitialized cleared, every filter and the sort count as
    /// changed.
    /// </summary>
    public void Reload()
    {
        isInitialized = false;
        OnApplyFilterAndSort();
    }

    /// <summary>
    /// Central rebuild. It copies each drop-down's top choice into settings. When a filter changed,
    /// or on the first run, it rebuilds _currentCardList from the settings card list, keeping cards
    /// that pass the settings check and all three drop-downs. It then sorts the list and sends it
    /// to the container, disables the apply button, sets isInitialized and releases the updating
    /// guard.
    /// </summary>
    void OnApplyFilterAndSort()
    {
        // The grid is activated before the guard check below, so even a call that returns early
        // leaves it visible.
        cardContainer.grid.gameObject.SetActiveRecursively(true);
        UnityEngine.Debug.Log("OnApplyFilterAndSort");
        // 重複禁止
        if (updating)
        {
            return;
        }
        TDSceneManager tdSceneManager = TDSceneManager.instance;
        tdSceneManager.indicator.ShowIndicator(Indicator.Mode.Loading,IndicatorPosition.Center,IndicatorProgressType.Percentage,true,false);
        updating = true;
        bool dataChanged = false;
        // Same precedence as in OnFinish. When the selector is uninitialized, every stored filter
        // is overwritten from the drop-downs.
        if (atkTypeFilter.topContent != null && _settings.atkTypeCategoryFilter != ((DDL_AtkTypeContent)atkTypeFilter.topContent).category || !isInitialized)
        {
            _settings.atkTypeCategoryFilter = ((DDL_AtkTypeContent)atkTypeFilter.topContent).category;
            dataChanged = true;
        }
        if (rarityFilter.topContent != null && _settings.secondFilter != ((DDL_FilterContent)rarityFilter.topContent).filter || !isInitialized)
        {
            _settings.secondFilter = ((DDL_FilterContent)rarityFilter.topContent).filter;
            dataChanged = true;
        }
        if (levelFilter.topContent != null && _settings.thirdFilter != ((DDL_FilterContent)levelFilter.topContent).filter || !isInitialized)
        {
            _settings.thirdFilter = ((DDL_FilterContent)levelFilter.topContent).filter;
            dataChanged = true;
        }
        // filter
        if (dataChanged)
        {
            var cardList = _settings.GetCardList();
            var filteredList = new List<TDCardData>();
            int i = 0;
            // i counts every card visited, kept or not, so progress reaches 1.0 at the last card;
            // with 200 cards, the 50th sets it to 0.25.
            foreach(TDCardData cardData in cardList)
            {
                i+=1;
                // 強化が二回出てくるバグに対応
                GameObject sceneNowObj = this.gameObject.transform.root.gameObject;
                bool isShow = _settings.IsShowCard(cardData);
                // In S104_Card_Transform the settings check is replaced, not combined: only the
                // cardType test decides, and cardType 1 and 2 are dropped.
                if (sceneNowObj.name == "S104_Card_Transform")
                {
                    isShow = cardData.cardType != 1 && cardData.cardType != 2;
                }

                // Each later test ANDs into isShow, so once a card fails a test it stays hidden.
                if (isShow)
                {
                    if(atkTypeFilter.topContent != null)
                    {
                        var cat = ((DDL_AtkTypeContent)atkTypeFilter.topContent).category;
                        // None is the first attack-type entry and skips the category check.
                        if (cat != AtkTypeCategory.None)
                        {
                            var dataCat = TDCardUtility.GetAtkTypeCategory((AtkType)cardData.atkType);
                            isShow = (cat == dataCat) && isShow;                            
                        }
                    }

                    if (rarityFilter.topContent != null)
                    {
                        var filter = ((DDL_FilterContent)rarityFilter.topContent).filter;
                        // Rarity thresholds: OverR keeps rarity 2 and up, OverSR 3, OverSSR 4,
                        // OverUR 5, OverLE 6, and UnderUC keeps 1 and below. CanClassChange keeps
                        // cards whose map.evolutionId is non-zero. A card of rarity 3 passes OverR
                        // and OverSR but not OverSSR.
                        switch (filter)
                        {
                            case Filter.OverR:
                                isShow = (2 <= cardData.rarity) && isShow;
                                break;
                            case Filter.OverSR:
                                isShow = (3 <= cardData.rarity) && isShow;
                                break;
                            case Filter.OverSSR:
                                isShow = (4 <= cardData.rarity) && isShow;
                                break;
							case Filter.OverUR:
                                isShow = (5 <= cardData.rarity) && isShow;
                                break;
							case Filter.OverLE:
                                isShow = (6 <= cardData.rarity) && isShow;
                                break;
							case Filter.UnderUC:
                                isShow = (cardData.rarity <= 1) && isShow;
                                break;
							case Filter.CanClassChange:
                                isShow = (cardData.map.evolutionId != 0) && isShow;
                                break;
                        }
                    }
                    if (levelFilter.topContent != null)
                    {
                        var filter = ((DDL_FilterContent)levelFilter.topContent).filter;
                        // Lv1, OddLv and the level part of LvMax apply only to cardType 0. OddLv
                        // keeps levels strictly between 1 and maxLv, so a card at level 1 or at
                        // maxLv is excluded. InDeck and OutDeck test deckId against 0.
                        switch (filter)
                        {
                            case Filter.Lv1:
                                isShow = (cardData.cardType == 0 && cardData.level == 1) && isShow;
                                break;
                            case Filter.OddLv:
                                isShow = (cardData.cardType == 0 && 1 < cardData.level && cardData.level < cardData.maxLv) && isShow;
                                break;
                            case Filter.LvMax:
                                // LvMax also keeps every cardType 2 card, whatever its level.
                                isShow = ((cardData.cardType == 0 && cardData.level >= cardData.maxLv) || cardData.cardType == 2) && isShow; // フェアリー
                                break;
                            case Filter.Faily:
                                isShow = (cardData.cardType == 1) && isShow;
                                break;
							case Filter.ClassFaily:
								isShow = (cardData.cardType == 2) && isShow;
								break;
                            case Filter.InDeck:
                                isShow = (cardData.deckId != 0) && isShow;
                                break;
                            case Filter.OutDeck:
                                isShow = (cardData.deckId == 0) && isShow;
                                break;
                        }
                    }
                }
                if (isShow)
                {
                    // Display flags are written onto each kept card just before it is added; cards
                    // that are filtered out keep their earlier flags.
                    cardData.uiCanSelected = _settings.IsCanSelectCard(cardData);
                    cardData.uiSelected = _settings.IsSelectedCard(cardData);
                    cardData.uiUsing = _settings.IsInDeck(cardData);
                    cardData.uiShowCost = _settings.showCostOnList;
                    filteredList.Add(cardData);
                }
                tdSceneManager.indicator.progress = ((float)i / (float)cardList.Count);
            }
            // The list is replaced only when data changed; a sort-only change reorders the
            // existing list in place.
            _currentCardList = filteredList;
        }

        bool sortChanged = false;
        if (sortList.topContent != null)
        {
            var sortType = ((DDL_SortContent)sortList.topContent).sort;
            if (_settings.sortType != ((DDL_SortContent)sortList.topContent).sort || !isInitialized)
            {
                _settings.sortType = ((DDL_SortContent)sortList.topContent).sort;
                sortChanged = true;
            }
            // sortFunction follows the top sort entry on every pass, even when the stored sort
            // type did not change.
            sortFunction = GetSortFunc(sortType);
        }
        // sortとデータどちらも同じならなにもしない
        if ( sortChanged || dataChanged || !isInitialized)
        {
            UnityEngine.Debug.Log("cardContainer.SetContents count:" + _currentCardList.Count);
            // Without a sort entry on top, the settings' default sort is used.
            if (sortFunction == null)
            {
                sortFunction = GetSortFunc(_settings.defaultSort);
            }
            // List.Sort is not stable, so cards that compare equal may change places between
            // passes.
            _currentCardList.Sort(sortFunction);
            cardContainer.SetContents(_currentCardList.ToArray());
        }

		if (applyButton != null && applyButton.label != null)
		{
			applyButton.isEnabled = false;
			applyButton.label.text = applyedText;
		}

		cardContainer.grid.gameObject.SetActiveRecursively(true);
        isInitialized = true;
        tdSceneManager.indicator.HideIndicator();
        updating = false;
    }

    /// <summary>
    /// Recovers settings from a parent when no reference is set, then sets header visibility. It
    /// always hides the detail panel and reapplies the selector mode.
    /// </summary>
    public void OnEnable()
    {

        GameObject sceneNowObj = this.gameObject.transform.root.gameObject;

        if (_settings == null)
        {
            _settings = NGUITools.FindInParents<CardSelectorSettings>(this.gameObject);
        }
        if (_settings != null)
        {
            h_cardCnt.gameObject.SetActiveRecursively(_settings.showCardCount);
            h_deckCost.gameObject.SetActiveRecursively(_settings.showDeckCost);
            // ------------------------------------------------------------
            // カード画面設定
            // 進化の場合は露露表示する
            // ------------------------------------------------------------
            if (sceneNowObj.name != "S104_Card_Transform")
            {
                // Outside S104_Card_Transform the two currency headers follow the VM flags; inside
                // it they follow showRuru and showTotalRuru.
                h_sol.gameObject.SetActiveRecursively(_settings.showVM);
                h_sellVm.gameObject.SetActiveRecursively(_settings.showTotalVm);
            }
            else
            {
                h_sol.gameObject.SetActiveRecursively(_settings.showRuru);
                h_sellVm.gameObject.SetActiveRecursively(_settings.showTotalRuru);
            }
            h_selectCount.gameObject.SetActiveRecursively(_settings.showSelected);
            headerTable.repositionNow = true;
        }

        _detail.gameObject.SetActiveRecursively(false);
        UpdateSingleOrMultiSelector();
    }

    /// <summary>
    /// Called every frame from Update and once at scene start. It returns early when the data
    /// manager or its user data is missing. Each header label is rewritten only when its settings
    /// flag is on.
    /// </summary>
    public void UpdateHeader()
    {
        GameObject sceneNowObj = this.gameObject.transform.root.gameObject;
        if (TDDataManager.instance == null || TDDataManager.instance.userData == null)
        {
            return;
        }
        TDUserData data = TDDataManager.instance.userData;
        // user's cardData list
        var dataList = data.cardData;
        if (_settings != null && data != null)
        {
            // Shows card count over storage capacity; for example, 45 cards with capacity 100
            // shows 45/100 followed by the unit suffix.
            if (_settings.showCardCount)
            {
                // 倉庫
                h_cardCnt.label.text = string.Format("{0}/{1}張", data.cardData.Count, data.storageCnt);
            }
            if (_settings.showDeckCost)
            {
                h_deckCost.label.text = string.Format("{0}/{1}", _settings.GetDeckCost(), data.deckCost);
            }
            if (_settings.showVM)
            {
                // In S104_Card_Transform the first label shows data.ruru with a suffix and the
                // total label shows GetTotalSelectedCardTransform; elsewhere they show vm and
                // GetTotalSelectedCardVm.
                if (sceneNowObj.name != "S104_Card_Transform")
                {
                    h_sol.label.text = string.Format("{0}", data.vm);
                }
                else {
                    h_sol.label.text = string.Format("{0}個", data.ruru);
                }
            }
            if (_settings.showTotalVm)
            {
                if (sceneNowObj.name != "S104_Card_Transform")
                {
                    h_sellVm.label.text = string.Format("+{0}", _settings.GetTotalSelectedCardVm());
                }
                else
                {
                    h_sellVm.label.text = string.Format("+{0}", _settings.GetTotalSelectedCardTransform());
                }
            }
            if (_settings.showSelected)
            {
                h_selectCount.label.text = string.Format("{0}張選擇中", _settings.GetSelectedCount());
            }
        }
    }

    /// <summary>
    /// Clears the local selection before handing back to settings, so no card keeps its list
    /// highlight.
    /// </summary>
    public void OnReturn()
    {
        if (_settings != null)
        {
            UnSelect();
            _settings.OnReturn();
        }
    }

    /// <summary>
    /// 指定したカードを指定の位置までスワイプする
    /// </summary>
    /// <param name="cardData"></param>
    public void SelectCard(TDCardData cardData)
    {
        // Finds the card's index and moves the highlight to it. If the card is in the filtered
        // list, multi mode plays the tap sound, drops the highlight and passes the card to
        // settings at once. Single mode instead opens the detail panel and scrolls to the card. A
        // card that is not in the list becomes _currentCard with index -1 and nothing opens. A
        // null card clears the selection and scrolls to the top.
        if (cardData != null)
        {
            if (_currentCardList != null)
            {
                _currentIndex = _currentCardList.FindIndex((TDCardData a) => a.seqId == cardData.seqId);
            }
            else
            {
                _currentIndex = -1;
            }
            // set state
            if (_currentCard != null)
            {
                _currentCard.uiListSelected = false;
            }
            _currentCard = cardData;
            _currentCard.uiListSelected = true;

            // まだデータが入ってなかったら何もしない
            if (_currentIndex >= 0)
            {
                if (IsMultiSelectMode())
                {
                    TDSoundManager.Instance.PlaySE(UISound.SE_TapSound, false);
                    _currentCard.uiListSelected = false;
                    DirectSelectCard(cardData);
                }
                else
                {
                    _detail.gameObject.SetActiveRecursively(true);
                    _detail.cardData = cardData;
                    // カード情報を見れるカードまでスワイプする
                    var pageNum = (_currentIndex / cardContainer.grid.maxPerLine) - 1;   // 選択状態のときtableにひかれてしまうので二行ほど下に置く
                    cardContainer.SetPosition(pageNum);
                }
            }
        }
        else
        {
            UnSelect();
            cardContainer.SetPosition(0);
        }
    }

    /// <summary>
    /// Same bookkeeping as SelectCard, but it always opens the detail panel, whatever the mode. The
    /// long press and swipes use it, which is how multi mode can still show a card's details.
    /// </summary>
    void ShowCardDetail(TDCardData cardData)
    {
        if (cardData != null)
        {
            if (_currentCardList != null)
            {
                _currentIndex = _currentCardList.FindIndex((TDCardData a) => a.seqId == cardData.seqId);
            }
            else
            {
                _currentIndex = -1;
            }
            // set state
            if (_currentCard != null)
            {
                _currentCard.uiListSelected = false;
            }
            _currentCard = cardData;
            _currentCard.uiListSelected = true;

            // まだデータが入ってなかったら何もしない
            if (_currentIndex >= 0)
            {
                _detail.gameObject.SetActiveRecursively(true);
                _detail.cardData = cardData;
                // カード情報を見れるカードまでスワイプする
                var pageNum = (_currentIndex / cardContainer.grid.maxPerLine) - 1;   // 選択状態のときtableにひかれてしまうので二行ほど下に置く
                cardContainer.SetPosition(pageNum);
            }
        }
        else
        {
            UnSelect();
            cardContainer.SetPosition(0);
        }
    }

    /// <summary>
    /// 指定したカードが指定出来ればオンにする
    /// </summary>
    /// <param name="cardData"></param>
    bool DirectSelectCard(TDCardData cardData)
    {
        // Passes the card to settings only when settings allow selecting it; null or unselectable
        // cards return false so callers can fall back.
        if (cardData != null && _settings.IsCanSelectCard(cardData))
        {
            _settings.OnSelectCard(cardData);

            // With single-select settings, one pick ends the session: the local selection is
            // cleared and settings are asked to hide the selector.
            if (!_settings.IsMultiSelect())
            {
                UnSelect();
                _settings.HideCardSelector();
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Resets selection state: removes the highlight, sets the index to -1, clears _currentCard,
    /// and hides and empties the detail panel.
    /// </summary>
    public void UnSelect()
    {
        if (_currentCard != null)
        {
            _currentCard.uiListSelected = false;
        }
        _currentIndex = -1;
        _currentCard = null;
        _detail.gameObject.SetActiveRecursively(false);
        _detail.cardData = null;
    }

    /// <summary>
    /// Handles the detail panel's button result. OK with a successful DirectSelectCard returns at
    /// once. A failed OK or any other result resets the index and hides the panel, and non-OK
    /// results also remove the highlight. _currentCard stays set, so OnFinish can later scroll back
    /// to it.
    /// </summary>
    public void OnSelect(Dialog dialog)
    {
        if (dialog == Dialog.OK)
        {
            if (DirectSelectCard(_detail.cardData))
            {
                return;
            }
        }
        else
        {
            if (_detail.cardData != null)
            {
                _detail.cardData.uiListSelected = false;
            }
        }
        _currentIndex = -1;
        _detail.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Unload runs between the lock and unlock calls, so it runs while scene changes are held.
    /// </summary>
    void OnRemoveScene()
    {
        // ！重要！
        // ********************************************************************

        // 他のシーンに移行する間、ロードやUnloadを止めます
        // 現在のシーンとのやり取りを高速化し、
        // 現在のシーンのUnloadと次のシーンのロードを被らないようにします
        TDSceneManager.instance.LockSceneChange();

        // このシーンのロードした情報を再構築できるように消しておきます
        Unload();

        // 次のシーンでResourceのUnloadやロードの邪魔をしないように、同期を解除します
        TDSceneManager.instance.UnlockSceneChange(false);
    }

    public void Unload()
    {
    }

    /// <summary>
    /// Tie-breaker for every sort: higher cardId first, then lower level first. For cardIds 20 and
    /// 10, 10 - 20 = -10, so the 20 card comes first; with equal cardIds and levels 3 and 5, level
    /// 3 comes first.
    /// </summary>
    int SameFunc(TDCardData a, TDCardData b)
    {
        int ret = b.cardId - a.cardId;
        if (ret == 0)
        {
            return a.level - b.level;
        }
        return ret;
    }

    /// <summary>
    /// Maps each SortType to a Comparison built from the difference of one field, b minus a for the
    /// descending types, with SameFunc breaking ties. For RareDesc, rarities 4 and 2 give 2 - 4 =
    /// -2, so rarity 4 sorts first.
    /// </summary>
    Comparison<TDCardData> GetSortFunc(SortType type)
    {
        switch (type)
        {
            case SortType.TimeAsc:
                return delegate(TDCardData a, TDCardData b)
                {
                    // createDate is compared as text with String.Compare, so the order follows the
                    // date's string form.
                    var ret = String.Compare(a.createDate, b.createDate);
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.TimeDesc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = String.Compare(b.createDate, a.createDate);
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.RareAsc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = a.rarity - b.rarity;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.RareDesc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = b.rarity - a.rarity;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.CostAsc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = a.summonCost - b.summonCost;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.CostDesc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = b.summonCost - a.summonCost;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.LvAsc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = a.level - b.level;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.LvDesc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = b.level - a.level;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.AtkAsc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = a.atk - b.atk;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.AtkDesc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = b.atk - a.atk;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.LifeAsc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = a.hp - b.hp;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.LifeDesc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = b.hp - a.hp;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.CCAsc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = a.evolutionCnt - b.evolutionCnt;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.CCDesc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = b.evolutionCnt - a.evolutionCnt;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            // SkillId, UnitID and AtkType sort in ascending order only.
            case SortType.SkillId:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = a.normalSkId - b.normalSkId;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };
            case SortType.UnitID:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = a.unitId - b.unitId;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };
            case SortType.AtkType:
                return delegate(TDCardData a, TDCardData b)
            {
                var ret = a.atkType - b.atkType;
                if (ret == 0)
                {
                    return SameFunc(a, b);
                }
                return ret;
            };
            case SortType.SellVmAsc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = a.sellVm - b.sellVm;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };

            case SortType.SellVmDesc:
                return delegate(TDCardData a, TDCardData b)
                {
                    var ret = b.sellVm - a.sellVm;
                    if (ret == 0)
                    {
                        return SameFunc(a, b);
                    }
                    return ret;
                };
            // Sort types not listed here return 0 for every pair, so List.Sort decides the order.
            default:
                return delegate(TDCardData a, TDCardData b)
                {
                    return 0;
                };
        }
    }
}
