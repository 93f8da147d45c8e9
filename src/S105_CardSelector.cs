/*
 * Shows the cards from a gacha result, either as a sortable list of up to ten fixed slots or, for
 * a single card, straight in the detail panel. Awake creates the slots and the sort-option entries
 * once. OnEnable fills the slots from animGacha and picks list or detail view. The table calls
 * IsCardActive to decide which rows are visible and SortBySelect to order them. Both read the
 * shared sortFunction and _settings, which supplies the selection, deck and visibility rules.
 * _isListCreated gates sorting, selection refresh and the rebuild path, in which ResetCards
 * destroys the rows and CoFinish recreates them through createCard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S105_CardSelector : MonoBehaviour {

	/// <summary>
	/// Supplies the card infos and textures that OnEnable puts into the slots.
	/// </summary>
	public S105_Animation_Gacha animGacha;

	public GameObject prefab;

	public UITable table;

    public UIImageButton selectButton;

    /// <summary>
    /// When checked, IsCardActive also hides every card whose rarity is 2 or more.
    /// </summary>
    public UICheckbox ucCheckBox;

    public UICheckbox lvCheckBox;

    /// <summary>
    /// While false, SortBySelect treats all rows as equal and UpdateSelected does nothing. CoFinish
    /// rebuilds the list only when this flag is false.
    /// </summary>
    private bool _isListCreated = false;

    public GameObject cardList;

	public UILabel currentSort;

	public GameObject sortWindow;
	
	public GameObject sortPrefab;
	
	public UITable sortTable;

	public S105_GachaCardResult _settings;

	private SortType _sortType;

	/// <summary>
	/// Setting this also replaces sortFunction and, through GetSortFunc, updates the currentSort
	/// label, so the label and the ordering always change together.
	/// </summary>
	private SortType sortType
	{
		get { return _sortType; }
		set
		{
			_sortType = value;
			sortFunction = GetSortFunc(_sortType);
		}
	}
	
	private delegate int SortFunction(TDCardData a, TDCardData b);

	private SortFunction sortFunction;

	public UITable rightMenu;

	public GameObject selected;

	public UILabel selectedLabel;

	public GameObject cardCount;

	public UILabel cardCountLabel;

	public GameObject deckCost;
	
	public UILabel deckCosttLabel;

	public GameObject vm;
	
	public UILabel vmLabel;

	public GameObject filters;

	public GameObject sort;

	// あるソートでソートされたカードたちです
	public GameObject [] uiCardObjects = new GameObject[10];
    /// <summary>
    /// Matches uiCardObjects by index. It holds the UICard found under each slot, or null if the
    /// prefab has none.
    /// </summary>
    public UICard[] uiCardScripts = new UICard[10];
	
	/// <summary>
	/// The card shown in single-card mode. OnEnable and CoFinish use it to scroll the list back to
	/// that card.
	/// </summary>
	private TDCardData _currentCard = null;
	
	public TDCardData currentCard
	{
		get
		{
			return this._currentCard;
		}
	}

	public void SetCurrentCard( TDCardData data)
	{
		_currentCard = data;
	}

	/// <summary>
	/// Sets up the table hooks and creates exactly 10 card slots from the prefab, with their
	/// selected and used markers off. It also creates one hidden sort entry for each SortType
	/// value, each knowing its type and this object as owner, and finally applies the default sort
	/// from _settings.
	/// </summary>
	private void Awake()
	{
        // The table consults these on layout. IsCardActive decides visibility and SortBySelect
        // decides order through the current sortFunction.
        table.isChildActive = IsCardActive;
        table.comparison = (x, y) => { return SortBySelect(x, y); };
        for (int i = 0; i < 10; i++)
        {
            uiCardObjects[i] = NGUITools.AddChild(table.gameObject, prefab);
            uiCardScripts[i] = uiCardObjects[i].transform.GetComponentInChildren<UICard>();
            if (uiCardScripts[i] != null)
            {
                if (uiCardScripts[i].selected != null)
                {
                    uiCardScripts[i].selected.enabled = false;
                }
                if (uiCardScripts[i].used != null)
                {
                    uiCardScripts[i].used.enabled = false;
                }
            }
        }
                
		Debug.Log("Create Sort");
		// Enum.GetValues yields the values in ascending numeric order, so the sort entries follow
		// the enum order.
		foreach(SortType type in System.Enum.GetValues(typeof(SortType)))
		{
			GameObject selectChild = NGUITools.AddChild(sortTable.gameObject, sortPrefab);
			S104_SortListContent content = selectChild.transform.GetComponentInChildren<S104_SortListContent>();
			if(content != null)
			{
				content.sort = type;
				content.owner = gameObject;
			}
			selectChild.SetActiveRecursively(false);
		}
		sortTable.repositionNow = true;
        
// 現在の条件でソートする
        this.sortType = _settings.defaultSort;
        // Shows the card-count indicator.
        cardCount.SetActiveRecursively(true); 
        _isListCreated = true;
	}

    private IEnumerator OnStartScene()
    {
        yield return 0;

    }

    /// <summary>
    /// Stops the list panel's updates and unloads its detail view. It clears _isListCreated before
    /// repositioning, so this layout runs with SortBySelect returning 0 for every pair.
    /// </summary>
    private void OnDisable()
    {
        S104_UIDraggablePanel panel = cardList.GetComponent<S104_UIDraggablePanel>();
        if (panel != null)
        {
            panel.updateEnable = false;
            panel.detail.Unload();
        }
        _isListCreated = false;

        table.Reposition();
    }

	/// <summary>
	/// Runs each time the result screen appears. It shows the background, hides the header, footer
	/// and navigation character, resets the sort to the default, and fills the view from
	/// animGacha's cards.
	/// </summary>
	private void OnEnable()
	{
		if(TDSceneManager.instance != null)
		{
			TDSceneManager.instance.ShowBackground();
			TDSceneManager.instance.HideFooter();
			TDSceneManager.instance.HideHeader();
		}

		if(NaviCharacter.main != null)
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}

        this.sortType = _settings.defaultSort;
        rightMenu.repositionNow = true;
        _isListCreated = true;

        UpdateRightMenu();

        TDUserData userData = TDDataManager.instance.userData;
        List<TDCardData> cardData = userData.cardData;

	    // The number of cards drawn. Slots beyond this count are cleared below.
	    int num = animGacha.cardInfo.Length;

        // More than one card gives the list view. For example, a draw of 10 fills all 10 slots,
        // while a draw of 1 goes to the detail panel instead.
        if (num > 1)
        {          
            this.table.gameObject.SetActiveRecursively(true);
            for (int i = 0; i < num; i++)
            {
                this.uiCardObjects[i].SetActiveRecursively(true);
                this.uiCardScripts[i].cardData = new TDCardData(animGacha.cardInfo[i]);
                this.uiCardScripts[i].setCardSize(Card.CardSize.M);
                this.uiCardScripts[i].scale = Card.GetCardSize(Card.CardSize.M);
                this.uiCardScripts[i].reverse.alpha = 0f;
                this.uiCardScripts[i].reverse.enabled = false;
                StartCoroutine(this.uiCardScripts[i].CoSetTexture(animGacha.textures[i]));
            }
            // Unused slots get null data, so IsCardActive, SortBySelect and UpdateSelected skip
            // them, and they are hidden.
            for (int i = num; i < 10; i++)
            {
                this.uiCardScripts[i].cardData = null;
                this.uiCardObjects[i].SetActiveRecursively(false);
            }
            ResetPosition();
            filters.SetActiveRecursively(true);
            sort.SetActiveRecursively(true);
        }
        else
        {
            this.table.gameObject.SetActiveRecursively(false);
            // Single-card mode shows cardInfo[0] in the detail panel and hides the list, filters
            // and sort controls.
            SetCurrentCard(new TDCardData(animGacha.cardInfo[0]));
            S104_CardDetail panel = transform.GetComponentInChildren<S104_CardDetail>();
            panel.SetCardData(this._currentCard);
            filters.SetActiveRecursively(false);
            sort.SetActiveRecursively(false);
        }

        // Re-enables the list panel and scrolls it to the current card, when one is set.
        S104_UIDraggablePanel panel2 = cardList.GetComponent<S104_UIDraggablePanel>();
        if (panel2 != null)
        {
            panel2.updateEnable = true;

            if (currentCard != null)
            {
                panel2.SelectTarget(currentCard);
            }
        }
	}

    /// <summary>
    /// Sorts by the active sortFunction, then loads the textures one card at a time in that order,
    /// waiting for each load before starting the next.
    /// </summary>
    private IEnumerator CoLoadAllTextures(List<UICard> uicards)
    {
        uicards.Sort((a, b) =>
        {
            return sortFunction(a.cardData, b.cardData);
        });
        foreach (UICard card in uicards)
        {
            yield return card.LoadTexture(card.cardData, Card.CardSize.M);
        }
    }

	/// <summary>
	/// Shows the owned-card count over the storage limit. For example, 45 cards with storageCnt 100
	/// gives "45/100" followed by the counter suffix.
	/// </summary>
	public void UpdateRightMenu()
	{
		TDUserData userData = TDDataManager.instance.userData;
        if (userData != null)
        {
            List<TDCardData> cardData = userData.cardData;
            cardCountLabel.text = string.Format("{0}/{1}張", userData.cardData.Count, userData.storageCnt);
        }
	}

	public void ResetPosition()
	{
		this.table.repositionNow = true;
	}

	//指定条件でフィルターとソートをする
	public void OnChangeFilterOrSort()
	{
		// Filtering and sorting both happen during table layout, through IsCardActive and
		// SortBySelect, so a reposition is all a change needs.
		ResetPosition();
    }
	
	//		ShowHideトリガー

	public void ShowSort()
	{
		sortWindow.SetActiveRecursively(true);
	}
	
	public void HideSort()
	{
		sortWindow.SetActiveRecursively(false);
	}
	
	//絞込みラムダ式
	
	public bool IsNotRare( TDCardData data)
	{
		// Keeps only rarity 0 and 1.
		return data.rarity < 2;
	}
	
	public bool IsLevel1( TDCardData data)
	{
		return data.level == 1;
	}
	
	/// <summary>
	/// Called by the sort entries created in Awake. It closes the sort window, switches the
	/// comparison and relayouts the list.
	/// </summary>
	public void SelectSort(SortType type)
	{
		HideSort();
		sortType = type;
		OnChangeFilterOrSort();
	}

	/// <summary>
	/// Returns 0, so the pair counts as equal, when the list is not built, when either row has no
	/// UICard, or when either card's data is null. Otherwise it defers to sortFunction.
	/// </summary>
	public int SortBySelect(Transform form1, Transform form2)
	{
		if(!_isListCreated)
		{
			return 0;
		}

		UICard  uicard1 = form1.gameObject.GetComponentInChildren<UICard>();
		UICard  uicard2 = form2.gameObject.GetComponentInChildren<UICard>();
		
//		カードが読み込めなければ(既に破棄されていれば)0
		if(uicard1 == null || uicard2 == null)
		{
			Debug.Log ("CardCantGet");
			return 0;
		}
		
		TDCardData card1 = uicard1.cardData;
		TDCardData card2 = uicard2.cardData;
		if(card1 == null || card2 == null)
		{
			Debug.Log ("DataCantGet");
			return 0;
		}
		
		return sortFunction(card1, card2);
	}
	
	
	/// <summary>
	/// Also writes the sort's display name to currentSort, so currentSort must be assigned before
	/// any sort type is set.
	/// </summary>
	private SortFunction GetSortFunc(SortType type)
	{
		currentSort.text = TDCardUtility.GetSortTypeString(type);
		switch(type)
		{
		case SortType.TimeDesc:
			// Each comparison subtracts or compares one field. With a - b, smaller values come
			// first; swapping the operands reverses the order. For example, rarities 3 and 1 give
			// 3 - 1 = 2, so the rarity-1 card is placed first.
			return (a, b) =>
			{
				return System.String.Compare(a.createDate, b.createDate);
			};
		case SortType.TimeAsc:
			return (a, b) =>
			{
				return System.String.Compare(b.createDate, a.createDate);
			};
		case SortType.RareDesc:
			return (a, b) =>
			{
				return a.rarity - b.rarity;
			};
		case SortType.RareAsc:
			return (a, b) =>
			{
				return b.rarity - a.rarity;
			};
		case SortType.CostDesc:
			return (a, b) =>
			{
				return a.summonCost - b.summonCost;
			};
		case SortType.CostAsc:
			return (a, b) =>
			{
				return b.summonCost - a.summonCost;
			};
		case SortType.LvDesc:
			return (a, b) =>
			{
				return a.level - b.level;
			};
		case SortType.LvAsc:
			return (a, b) =>
			{
				return b.level - a.level;
			};
		case SortType.AtkDesc:
			return (a, b) =>
			{
				return a.atk - b.atk;
			};
		case SortType.AtkAsc:
			return (a, b) =>
			{
				return b.atk - a.atk;
			};
		case SortType.LifeDesc:
			return (a, b) =>
			{
				return a.hp - b.hp;
			};
		case SortType.LifeAsc:
			return (a, b) =>
			{
				return b.hp - a.hp;
			};
		case SortType.CCDesc:
			return (a, b) =>
			{
				return a.evolutionCnt - b.evolutionCnt;
			};
		case SortType.CCAsc:
			return (a, b) =>
			{
				return b.evolutionCnt - a.evolutionCnt;
			};
        case SortType.SkillId:
            return (a, b) =>
            {
                return a.normalSkId - b.normalSkId;
            };
        case SortType.UnitID:
            return (a, b) =>
            {
                return b.unitId - a.unitId;
            };
        case SortType.AtkType:
            return (a, b) =>
            {
                return a.atkType - b.atkType;
            };
        case SortType.SellVmDesc:
            return (a, b) =>
            {
                return a.sellVm - b.sellVm;
            };
        case SortType.SellVmAsc:
            return (a, b) =>
            {
                return b.sellVm - a.sellVm;
            };
        // Any unlisted type treats all cards as equal.
        default :
			return (a, b) =>
			{
				return 0;
			};
		}
	}
	
	//デッキカードを戻す
	public void OnSelect()
	{
		// Passes the card in the detail panel to _settings, but only if the settings allow
		// selecting it. In single-select mode it also closes the selector first, then refreshes
		// the markers.
		S104_CardDetail panel = transform.GetComponentInChildren<S104_CardDetail>();
		if(_settings != null )
		{
			if(_settings.IsCanSelectCard(panel.cardData))
			{
				if(!_settings.IsMultiSelect())
				{
					_settings.HideCardSelector();
				}

				_settings.OnSelectCard(panel.cardData);

				UpdateSelected();
			}
		}
	}
	
	//情報を表示
	public void OnTapListCard(UICard card)
	{
		// In single-select mode, tapping a card other than the one in the detail panel only
		// scrolls the list back to currentCard and selects nothing. In multi-select mode every tap
		// is passed on to _settings.
		S104_CardDetail panel = transform.GetComponentInChildren<S104_CardDetail>();
		if(!_settings.IsMultiSelect() && panel.cardData.seqId != card.cardData.seqId)
		{
			S104_UIDraggablePanel panel2 = cardList.GetComponent<S104_UIDraggablePanel>();
			if (panel2 != null && currentCard != null)
			{
				panel2.SelectTarget(currentCard);
			}

			return;
		}

		if(!_settings.IsMultiSelect())
		{
			_settings.HideCardSelector();
		}
		
		_settings.OnSelectCard(card.cardData);
		UpdateSelected();
	}

	/// <summary>
	/// Recomputes the selected and used markers on every row, including inactive ones, from
	/// _settings. Rows with null data keep their markers.
	/// </summary>
	public void UpdateSelected()
	{
		if(_isListCreated)
		{
			//デッキカード設定の更新
			UICard[] children = table.gameObject.GetComponentsInChildren<UICard>(true);
			foreach(UICard child in children)
			{
				TDCardData cardData = child.cardData;
				if(cardData != null)
				{
					if(child.selected != null)
					{
						child.selected.enabled = _settings.IsSelectedCard(cardData);
					}
					if(child.used != null)
					{
						child.used.enabled = _settings.IsInDeck(cardData);
					}
				}
			}
		}
	}

	// カードリストを閉じる
	public void OnReturn()
	{
		if(_settings != null)
		{
			_settings.OnReturn();
		}
	}

	/// <summary>
	/// Destroys every card object under the table, in reverse order, and clears the flag, so
	/// CoFinish then builds a fresh list through createCard.
	/// </summary>
	public void ResetCards()
	{
		if(_isListCreated)
		{
			_isListCreated = false;

			UICard[] children = table.gameObject.GetComponentsInChildren<UICard>(true);
			for(int i = children.Length-1 ; i >= 0; i--)
			{
				Destroy(children[i].gameObject);
			}
			StartCoroutine(CoFinish());
		}
	}

	/** 指定条件によるカードリストを作成する */
	public IEnumerator createCard()
	{
		// Builds one table row for each card that _settings allows, with a loading indicator whose
		// progress reaches 0.8 during creation and 1 at the end. It then slides the list in from
		// the left and starts texture loading in the background.
		TDUserData userData = TDDataManager.instance.userData;
		List<TDCardData> cardData = userData.cardData;
		TDSceneManager sc = TDSceneManager.instance;
		sc.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true);
		
		Debug.Log ("Create List");

		// The list starts 400 units to the left of its resting position and slides back after
		// creation.
		Vector3 defaultPos = cardList.transform.position;
		cardList.transform.Translate(Vector3.left * 400f);
		Vector3 movePos = cardList.transform.position;

		int index = 0;
		List<UICard> uicards = new List<UICard>();
		foreach(TDCardData card in cardData)
		{
			if(_settings.IsShowCard(card))
			{
				GameObject obj = NGUITools.AddChild(table.gameObject, prefab);
				
				UICard script = obj.transform.GetComponentInChildren<UICard>();
				if(script != null)
				{
					script.cardData = card;
					script.setCardSize(Card.CardSize.M);
					
					if(script.selected != null)
					{
						script.selected.enabled = _settings.IsSelectedCard(card);
					}
					if(script.used != null)
					{
						script.used.enabled = _settings.IsInDeck(card);
					}
                    uicards.Add(script);
					yield return null;
				}
			}
			// Progress counts all cards, including hidden ones. For example, after 5 of 10 cards
			// it reads 0.8 × 5 / 10 = 0.4.
			sc.indicator.progress = 0.8f * (++index) / cardData.Count;
        }
        table.repositionNow = true;
        yield return null;

		//ポジションを移動させる
		float duration = 0.5f;
		// Moves x linearly from the offset start to the resting position over 0.5 seconds, then
		// snaps exactly to defaultPos to remove any overshoot from the last frame step.
		float currentTime = 0.0f;
		while (currentTime < duration) {
			currentTime += Time.deltaTime;
			float percent = Mathf.Clamp01(currentTime / duration);
			cardList.transform.position = (movePos + new Vector3((defaultPos.x - movePos.x) * percent, 0f, 0f));
			yield return null;
		}
		cardList.transform.position = defaultPos;

        // Started without waiting, so the indicator can close while textures are still loading.
        StartCoroutine(CoLoadAllTextures(uicards));

        sc.indicator.progress = 1.0f;
        yield return sc.indicator.WaitForProgressComplete(0.1f);
        sc.indicator.HideIndicator();
	}

	public void OnFinish()
	{
		StartCoroutine(CoFinish());
	}

	/// <summary>
	/// Rebuilds the list only when _isListCreated is false. Setting the flag first stops a second
	/// rebuild from starting while createCard is still running. It then restores panel updates,
	/// scrolling and the markers.
	/// </summary>
	private IEnumerator CoFinish()
	{
		if(!_isListCreated)
		{
			_isListCreated = true;
			yield return StartCoroutine(createCard());
		}

		S104_UIDraggablePanel panel = cardList.GetComponent<S104_UIDraggablePanel>();
		if (panel != null)
		{
			panel.updateEnable = true;

			if (currentCard != null)
			{
				panel.SelectTarget(currentCard);
			}
		}

		UpdateSelected();
	}

    //このゲームオブジェクトを表示するか
    public bool IsCardActive(GameObject gameObject)
    {
        bool active = false;

        // Reads only the first UICard under the row, so a row without one makes children[0] fail.
        // With null data it returns false without touching the row's activity. Otherwise it
        // applies _settings.IsShowCard, adds the rarity filter when ucCheckBox is checked, sets
        // the parent's activity to match, and refreshes the markers.
        UICard[] children = gameObject.GetComponentsInChildren<UICard>(true);
        UICard uiCard = children[0];
        uiCard.tweenReset();
        TDCardData cardData = uiCard.cardData;

        if (cardData != null)
        {
            active = _settings.IsShowCard(cardData);

            //☆絞込み
            if (ucCheckBox.isChecked)
            {
                active = IsNotRare(cardData) && active;
            }

            //親のActive設定
            uiCard.transform.parent.gameObject.SetActiveRecursively(active);

            //デッキカード設定の更新
            if (uiCard.selected != null)
            {
                uiCard.selected.enabled = _settings.IsSelectedCard(cardData);
            }

            if (uiCard.used != null)
            {
                uiCard.used.enabled = _settings.IsInDeck(cardData);
            }
        }
        return active;
    }
}
