/*
 * Holds what a card selector screen reads: filter and sort choices kept in PlayerPrefs, display
 * flags set in the inspector, and virtual hooks that decide which cards are shown, selectable or
 * selected. The base hooks give permissive answers. ShowCardSelector loads the saved filters,
 * starts the CardSelector list and plays the slide clip on the selector and the main window in
 * opposite directions. HideCardSelector plays the mirrored pair and saves the filters. The
 * isShowSelector and isHideSelector flags mark an animation in flight and make the opposite call
 * return early until onFinished clears them. onFinished also releases the input block set when the
 * selector animation starts.
 */
using UnityEngine;

public class CardSelectorSettings : MonoBehaviour {
	
	[SerializeField]
	public		Animation				cardSelector		= null;				//カードセレクタ
	[SerializeField]
	protected	Animation				cardMainWindow		= null;				//カードセレクタ表示するとき隠すパネル
	
	/// <summary>
	/// Inspector defaults that LoadFilterAndSort uses only when nothing has been saved under the
	/// current SettingKey.
	/// </summary>
	public		AtkTypeCategory			defaultAtkTypeCategoryFilter;		//初期攻撃タイプカテゴリフィルター
	public		CardSelector.Filter		defaultSecondFilter;	//初期フィルター
	public		CardSelector.Filter		defaultThirdFilter;	//初期フィルター
	public		SortType				defaultSort							= SortType.TimeAsc;			//ソート
	
	
	/// <summary>
	/// Working filter and sort state, filled by LoadFilterAndSort and written back by
	/// SaveFilterAndSort through the virtual properties below.
	/// </summary>
	protected AtkTypeCategory		_atkTypeCategoryFilter;	//攻撃タイプカテゴリフィルター
	protected CardSelector.Filter	_secondFilter;	//フィルター
	protected CardSelector.Filter	_thirdFilter;	//フィルター
	protected SortType				_sortType;	//ソート
	/// <summary>
	/// Falls back to 1.0 when nothing is saved, and is stored under the "Mode" suffix.
	/// </summary>
	protected float					_sliderValue;					//表示種別
	
	/// <summary>
	/// The show flags have no setters, so only the inspector or a subclass sets them;
	/// showCostOnList is copied onto a card's uiShowCost when the selector opens with a card.
	/// </summary>
	[SerializeField]
	//フィルター・ソートで変更する必要があるように
	protected	bool					_showSelected		= false;			//選択パーツ表示する
	[SerializeField]
	protected	bool					_showDeckCost		= false;			//デッキコスト表示
	[SerializeField]
	protected	bool					_showVm				= false;			//VM表示
	[SerializeField]
	protected	bool					_showCardCount		= false;			//カード数表示
	[SerializeField]
	protected	bool					_showTotalVm		= false;			//VM表示
	[SerializeField]
	protected	bool					_showCostOnList		= false;			//コストリスト表示
	[SerializeField]
	protected	bool					_showRuru		= false;			//Ruru表示
	[SerializeField]
	protected	bool					_showTotalRuru		= false;			//Ruru表示
	
	/// <summary>
	/// Clip played on both cardSelector and cardMainWindow; the direction passed to
	/// PlayCardSelectorAnimation decides whether each panel slides in or out.
	/// </summary>
	[SerializeField]
	protected	string					clipName			= "S104_Card_Slide";
	
	/// <summary>
	/// Set when an animation begins and reset together by onFinished; while one of them is true,
	/// the opposite Show or Hide call returns early.
	/// </summary>
	protected	bool					isShowSelector		= false;			//セレクターを表示中
	protected	bool					isHideSelector		= false;			//セレクターを隠し中
	
	public		bool					isChildDragging		= false;	// DDLがドラッグ中
	
	/// <summary>
	/// Prefix for every PlayerPrefs key: "CSS_" + "ACF" gives "CSS_ACF". A subclass that returns
	/// its own prefix keeps its filter and sort choices apart from other selectors.
	/// </summary>
	protected virtual string SettingKey {
		get { 
			return "CSS_";
		}
	}
	
	public virtual AtkTypeCategory atkTypeCategoryFilter {
		get { 
			return _atkTypeCategoryFilter;
		}
		set {
			_atkTypeCategoryFilter = value;
		}
	}

	public virtual CardSelector.Filter secondFilter {
		get {
			return _secondFilter;
		}
		set {
			_secondFilter = value;
		}
	}
	
	public virtual CardSelector.Filter thirdFilter {
		get {
			return _thirdFilter;
		}
		set {
			_thirdFilter = value;
		}
	}
	
	public virtual SortType sortType {
		get {
			return _sortType;
		}
		set {
			_sortType = value;
		}
	}
	
	public virtual float sliderValue {
		get {
			return _sliderValue;
		}
		set {
			_sliderValue = value;
		}
	}

	public bool showSelected {
		get {
			return _showSelected;
		}
	}
	
	public bool showDeckCost {
		get {
			return _showDeckCost;
		}
	}
	
	public bool showVM {
		get {
			return _showVm;
		}
	}
	
	public bool showCardCount {
		get {
			return _showCardCount;
		}
	}
	
	public bool showTotalVm {
		get {
			return _showTotalVm;
		}
	}
	
	public bool showCostOnList {
		get {
			return _showCostOnList;
		}
	}
	
	public bool showRuru {
		get {
			return _showRuru;
		}
	}
	
	public bool showTotalRuru {
		get {
			return _showTotalRuru;
		}
	}

	//多重選択か
	public virtual bool IsMultiSelect() {
		// These are the base answers: single select, nothing selected, every card shown and
		// selectable, and every select accepted.
		return false;
	}
	
	//選択済みか
	public virtual bool IsSelectedCard(TDCardData cardData) {
		return false;
	}
	
	//デッキに入っているか
	public virtual bool IsInDeck(TDCardData cardData) {
		// Matches by seqId, first against the leader card and then against each deck entry,
		// skipping null slots; with no user data loaded, the card counts as not in the deck.
		TDUserData userData = TDDataManager.instance.userData;
		if (null != userData) {
			if (null != userData.leaderCard && userData.leaderCard.seqId == cardData.seqId) {
				return true;
			}
			foreach (TDCardData deckCardData in userData.deckData) {
				if (null != deckCardData && deckCardData.seqId == cardData.seqId) {
					return true;
				}
			}
		}
		return false;
	}

	//カードを表示するか
	public virtual bool IsShowCard(TDCardData cardData) {
		return true;
	}
	
	//カードを選択できるか
	public virtual bool IsCanSelectCard(TDCardData cardData) {
		return true;
	}
	
	//カード選択したとき
	public virtual bool OnSelectCard(TDCardData cardData) {
		return true;
	}
	
	//選択ボタンを表示するか
	public virtual bool IsShowSelectButton() {
		return true;
	}
	
	public virtual bool IsForceUpdateCardList() {
		return false;
	}
	
	/// <summary>
	/// The count and total hooks return zero here; the show flags decide whether their results are
	/// displayed.
	/// </summary>
	public virtual int GetSelectedCount() {
		return 0;
	}
	
	public virtual int GetDeckCost() {
		return 0;
	}
	
	//選択済みカードの合計VM
	public virtual int GetTotalSelectedCardVm() {
		return 0;
	}

	//ルルテン
	public virtual int GetTotalSelectedCardTransform() {
			return 0;
	}

	//セレクタを表示
	public virtual void ShowCardSelector(TDCardData data = null) {
		// Ignored while a hide animation is still running, because only onFinished clears
		// isHideSelector.
		if (true == isHideSelector) {
			return;
		}
		
		// Filters are loaded before StartShow so the list is built with the saved choices.
		LoadFilterAndSort();
		
		CardSelector select = cardSelector.GetComponent<CardSelector>();
		if (null != select) {
			if (IsForceUpdateCardList()) {
				// Clearing isInitialized before StartShow makes the selector rebuild its list when
				// a subclass asks for a forced update.
				select.isInitialized = false;
			}
			select.StartShow();
			// 選択中のカードがあれば
			if(data != null){
				// The passed card gets its ui flags from the same hooks used for list items, so it
				// is marked the same way it would be in the list.
				data.uiCanSelected = IsCanSelectCard(data);
				data.uiSelected = IsSelectedCard(data);
				data.uiUsing = IsInDeck(data);
				data.uiShowCost = showCostOnList;
			}
			select.currentCard = data;
		}
		
		if (null != cardSelector) {
			// Showing plays the selector clip in reverse and the main window forward;
			// HideCardSelector swaps the two directions.
			this.PlayCardSelectorAnimation(cardSelector, true, AnimationOrTween.Direction.Reverse);
		}
		if (null != cardMainWindow) {
			this.PlayCardSelectorAnimation(cardMainWindow, true, AnimationOrTween.Direction.Forward);
		}
		isShowSelector = true;
	}
	
	//セレクタを隠す
	public virtual void HideCardSelector() {
		// Does nothing until the show animation has finished and onFinished has reset
		// isShowSelector.
		Debug.Log("HideCardSelector");
		if (true == isShowSelector) {
			return;
		}
		if (null != cardSelector) {
			this.PlayCardSelectorAnimation(cardSelector, true, AnimationOrTween.Direction.Forward);
		}
		if (null != cardMainWindow) {
			this.PlayCardSelectorAnimation(cardMainWindow, true, AnimationOrTween.Direction.Reverse);
		}
		
		// The choices are saved as the hide starts, not when its animation ends.
		SaveFilterAndSort();
		isHideSelector = true;
	}
	
	/// <summary>
	/// カードセレクター表示・非表示アニメーション
	/// </summary>
	protected virtual void PlayCardSelectorAnimation(Animation target, bool forward, AnimationOrTween.Direction playDirection, ActiveAnimation.OnFinished onFinishedFunc = null) {
		// With no target given, the first Animation found under this object is used. When forward
		// is false the direction is negated: with NGUI's Forward as 1 and Reverse as -1, Forward
		// becomes Reverse and the reverse. Show and Hide pass true, so the direction is used
		// unchanged.
		if (null == target) {
			target = GetComponentInChildren<Animation>();
		}
		if (null != target) {
			int reversePlayDirection = -(int)playDirection;
			AnimationOrTween.Direction direction = (forward) ? playDirection : (AnimationOrTween.Direction)reversePlayDirection;
			ActiveAnimation anim = ActiveAnimation.Play(target, this.clipName, direction, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
			if (null != onFinishedFunc) {
				anim.onFinished = onFinishedFunc;
			} else if (target == cardSelector) {
				TDSceneManager.instance.BlockControl(true);
				anim.onFinished = this.onFinished;
				CardSelector cardSelectorComponent = cardSelector.gameObject.GetComponent<CardSelector>();
				// CardSelector.OnEnable is called directly as the animation starts.
				cardSelectorComponent.OnEnable();
			}
		}
	}
	
	//フォーカス移動アニメーション終了時牌を表示
	public virtual void onFinished(ActiveAnimation anim) {
		CardSelector cardSelectorComponent = cardSelector.gameObject.GetComponent<CardSelector>();
		// A finished show calls the selector's OnFinish and a finished hide calls OnClear; both
		// flags are then reset so the next Show or Hide is accepted.
		if (isShowSelector) {
			cardSelectorComponent.OnFinish();
		} else if (isHideSelector) {
			cardSelectorComponent.OnClear();
		}
		
		isShowSelector = false;
		isHideSelector = false;
		TDSceneManager.instance.BlockControl(false);
	}
	
	//表示したい牌のリスト取得
	public virtual System.Collections.Generic.List<TDCardData> GetCardList() {
		// Every card in the user's data is offered; an override can return a narrower list.
		TDUserData user = TDDataManager.instance.userData;
		System.Collections.Generic.List<TDCardData> dataList = user.cardData;
		return dataList;
	}
	
	//戻る
	public virtual void OnReturn() {
		// Returning just hides the selector, so the filters are saved on the way out.
		this.HideCardSelector();
	}
	
	public virtual void LoadFilterAndSort() {
		// Each value is read as an int and cast back to its enum; the inspector defaults apply
		// when a key is missing.
		this._atkTypeCategoryFilter = (AtkTypeCategory)PlayerPrefs.GetInt(SettingKey + "ACF", (int)defaultAtkTypeCategoryFilter);
		this._secondFilter = (CardSelector.Filter)PlayerPrefs.GetInt(SettingKey + "SF", (int)defaultSecondFilter);
		this._thirdFilter = (CardSelector.Filter)PlayerPrefs.GetInt(SettingKey + "TF", (int)defaultThirdFilter);
		
		this._sortType = (SortType)PlayerPrefs.GetInt(SettingKey + "S", (int)defaultSort);
		this._sliderValue = PlayerPrefs.GetFloat(SettingKey + "Mode", 1.0f);
	}
	
	public virtual void SaveFilterAndSort() {
		// Values are read through the virtual properties, so an override of a getter decides what
		// is saved. PlayerPrefs.Save then writes them to disk at once.
		PlayerPrefs.SetInt(SettingKey + "ACF", (int)this.atkTypeCategoryFilter);
		PlayerPrefs.SetInt(SettingKey + "SF", (int)this.secondFilter);
		PlayerPrefs.SetInt(SettingKey + "TF", (int)this.thirdFilter);
		PlayerPrefs.SetInt(SettingKey + "S", (int)this.sortType);
		PlayerPrefs.SetFloat(SettingKey + "Mode", this.sliderValue);
		PlayerPrefs.Save();
	}
}
