/*
 * Shows one TDCardData in an enlarged detail panel and turns input into callbacks: swipes and held
 * arrow buttons both reach the owner through onSwipe, and OK or back taps reach it through
 * onTapButton. Assigning cardData unloads the old texture and sets a dirty flag, and the next
 * Update does the label, skill and texture refresh once. The select-button state, auto-repeat of
 * held buttons and the used/selected markers are recomputed every frame. While the skill popup is
 * open it follows card changes, showing the new card's skill of the same kind.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardDetail : MonoBehaviour
{
    public UILabel cardNameLabel;
    public UILabel levelLabel;
    public UILabel atkTitleLabel;
    public UILabel hpTitleLabel;
    public UILabel atkLabel;
    public UILabel hpLabel;
    public UILabel expLabel;
    public UILabel normalSkillLabel;
    public UILabel leaderSkillLabel;
    public BitmapNumber costNumber;
    public S104_UIAtkType atkType;
    public S104_UIRarity rarity;
    public UICard  card;

    public UIButton leftButton;
    public UIButton rightButton;
    public UIButton upButton;
    public UIButton downButton;
    
    public UIButton okButton;
    public UIButton noButton;
    public UIButton tapOKButton;

    /// <summary>
    /// Found once in Start by a scene search. When it is absent, the confirm/closeOnly switching in
    /// OnEnable and Update and the whole OK-button logic are skipped.
    /// </summary>
    CardSelectorSettings _settings;
    
    /// <summary>
    /// True while the skill popup should stay open. The skill taps set it; OnCloseSkillDetail,
    /// OnEnable and OnDisable clear it. The dirty refresh reads it to reapply the popup to a newly
    /// assigned card.
    /// </summary>
    private bool _isShowSkill;

    public OnTapButton onTapButton;

    /// <summary>
    /// Receives real swipes, held-button repeats and the synthetic Up swipe from OnOkAndNext. Every
    /// call site checks it for null, so an unset handler just drops them.
    /// </summary>
    public OnSwipe onSwipe;

    public UISprite uiSelected;
    public UISprite uiUsed;

    public GameObject confirm;
    public GameObject closeOnly;

	public FavorableQuestMap favorable;

    /// <summary>
    /// Auto-repeat state for one held direction button. PressButton creates it on the first press,
    /// and Update ticks it.
    /// </summary>
    private class ButtonStatus {
        // ボタンが長押し中か
        public bool isPress;

        // 長押し判定までの時間
        public float time = 0.0f;

        // 長押し中のスクロール回数
        public int count = 0;

        // 該当方向
        public FingerGestures.SwipeDirection direction;

        public ButtonStatus(FingerGestures.SwipeDirection dir){
            direction = dir;
        }
    }

    /// <summary>
    /// Wait before the second repeat. Each later repeat waits 0.1 s less, down to minPressTime.
    /// </summary>
    private static float pressTime = 0.5f;

    private static float minPressTime = 0.2f;

    /// <summary>
    /// Holds one entry per direction that has ever been pressed. Entries are reset on release but
    /// never removed.
    /// </summary>
    private Dictionary<FingerGestures.SwipeDirection, ButtonStatus> _buttonStatus = new Dictionary<FingerGestures.SwipeDirection, ButtonStatus>();

    private TDCardData _cardData = null;
    public TDCardData cardData
    {
        get {
            return _cardData;
        }
        // Only a different reference triggers work: the old card's texture is unloaded at once and
        // the panel refresh is deferred to the next Update. Assigning the same object again does
        // nothing, so changes made inside it redraw only the per-frame markers and buttons.
        set {
            if(_cardData != value)
            {
                _cardData = value;
                Unload();
                _isDirty = true;
            }
        }
    }
    
    public CardSkillDetail _cardSkillDetail;
    public CardSelector _selector;

    /// <summary>
    /// The card is set to size L before any LoadTexture call. Its own selected and used sprites are
    /// switched off; the panel shows those states through uiSelected and uiUsed in Update.
    /// </summary>
    void Start()
    {
        _settings = FindObjectOfType(typeof(CardSelectorSettings)) as CardSelectorSettings;

        if(null != card)
        {
            card.setCardSize(Card.CardSize.L);
            if(null != card.selected)
                card.selected.enabled = false;
            if(null != card.used)
                card.used.enabled = false;
        }

        tapOKButton.isEnabled = false;
    }

    /// <summary>
    /// Starts true, so the first Update fills or blanks every field even if cardData was never
    /// assigned.
    /// </summary>
    private bool _isDirty = true;
    

    /// <summary>
    /// The swipe handler is added here and removed in OnDisable. This keeps one subscription per
    /// enable, and a hidden panel stops forwarding swipes.
    /// </summary>
    void OnEnable()
    {
        _cardSkillDetail.gameObject.SetActiveRecursively(false);
        _isShowSkill = false;

        if (_settings != null) {
            confirm.SetActiveRecursively(_settings.IsShowSelectButton());
            closeOnly.SetActiveRecursively(!_settings.IsShowSelectButton());
        }

        FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;
    }

    void OnDisable()
    {
        _isShowSkill = false;

        FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;
    }

    void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
        if(onSwipe != null){
            onSwipe(direction, velocity);
        }
    }

    public void Unload()
    {
        if(null != card)
        {
            card.UnloadTexture();
        }
    }

    void OnOk()
    {
        if (onTapButton != null) {
            onTapButton(Dialog.OK);
        }
    }

	/// <summary>
	/// Reports OK, then sends a synthetic Up swipe with velocity 1.0, in that order.
	/// </summary>
	void OnOkAndNext()
    {
		OnOk();
        if(onSwipe != null){
            onSwipe(FingerGestures.SwipeDirection.Up, 1.0f);
        }
	}
	
    void OnBack()
    {
        if (onTapButton != null) {
            onTapButton(Dialog.No);
        }
    }

    /// <summary>
    /// Ignored when there is no card or the leader skill id is zero or below. Otherwise it opens
    /// the popup in leader mode, and the dirty refresh keeps that mode for later cards.
    /// </summary>
    void OnTapLeaderSkill()
    {
        if (cardData != null && cardData.leaderSkillId > 0) {
            _isShowSkill = true;
            SkillMap skillMap = SkillMap.GetSkill(cardData.leaderSkillId);
            _cardSkillDetail.skill = skillMap;
            _cardSkillDetail.isNormalSkill = false;
            _cardSkillDetail.gameObject.SetActiveRecursively(true);
        }
    }

    void OnTapNormalSkill()
    {
        if (cardData != null && cardData.normalSkId > 0) {
            _isShowSkill = true;
            SkillMap skillMap = SkillMap.GetSkill(cardData.normalSkId);
            _cardSkillDetail.skill = skillMap;
            _cardSkillDetail.isNormalSkill = true;
            _cardSkillDetail.gameObject.SetActiveRecursively(true);
        }
    }

    void OnCloseSkillDetail()
    {
        _isShowSkill = false;
        _cardSkillDetail.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Each arrow button reports the opposite swipe direction: left gives Right, right gives Left,
    /// up gives Down and down gives Up.
    /// </summary>
    void OnPressLeftButton()
    {
        PressButton(FingerGestures.SwipeDirection.Right, true);
    }

    void OnPressRightButton()
    {
        PressButton(FingerGestures.SwipeDirection.Left, true);
    }

    void OnPressUpButton()
    {
        PressButton(FingerGestures.SwipeDirection.Down, true);
    }

    void OnPressDownButton()
    {
        PressButton(FingerGestures.SwipeDirection.Up, true);
    }

    void OnReleaseLeftButton()
    {
        PressButton(FingerGestures.SwipeDirection.Right, false);
    }

    void OnReleaseRightButton()
    {
        PressButton(FingerGestures.SwipeDirection.Left, false);
    }

    void OnReleaseUpButton()
    {
        PressButton(FingerGestures.SwipeDirection.Down, false);
    }

    void OnReleaseDownButton()
    {
        PressButton(FingerGestures.SwipeDirection.Up, false);
    }

    /// <summary>
    /// Press and release both zero time and count. A fresh press therefore fires on the next Update
    /// at once and restarts the repeat schedule, and a release just stops it.
    /// </summary>
    private void PressButton(FingerGestures.SwipeDirection dir, bool isPress)
    {
        if (!_buttonStatus.ContainsKey(dir)) {
            _buttonStatus.Add(dir, new ButtonStatus(dir));
        }

        _buttonStatus[dir].isPress = isPress;
        _buttonStatus[dir].time    = 0.0f;
        _buttonStatus[dir].count   = 0;
    }

    public void Update()
    {

        // 決定ボタン制御
        if (_settings != null) {
            confirm.SetActiveRecursively(_settings.IsShowSelectButton());
            closeOnly.SetActiveRecursively(!_settings.IsShowSelectButton());
            // tapOKButton is disabled every frame here. It is re-enabled further down only for a
            // selectable card in multi-select mode.
            tapOKButton.isEnabled = false;
        }

        foreach(KeyValuePair<FingerGestures.SwipeDirection, ButtonStatus> item in _buttonStatus)
        {
            ButtonStatus status = item.Value;
            if (status.isPress) {
                if (status.time <= 0) {
                    // For count 0, 1, 2, 3 and 4 the waits are 0.5, 0.4, 0.3, 0.2 and then a
                    // clamped 0.2 s. The swipe fires whenever time has run down to zero or below,
                    // so the first one comes on the frame after the press.
                    status.time  = pressTime - 0.1f * (status.count);

                    if (status.time < minPressTime)
                        status.time = minPressTime;

                    if(onSwipe != null){
                        onSwipe(status.direction, 1.0f);
                    }

                    status.count++;
                } else {
                    status.time -= Time.deltaTime;
                }
            }
        }

        // Runs every frame, not only when dirty, so selection changes made through _settings or
        // flags on the card show at once.
        if(null != cardData) {

            // 決定ボタン制御
            if (_settings != null) {
                if (_settings.IsShowSelectButton()) {
                    bool canSelect = _settings.IsCanSelectCard(cardData);

                    // 複数選択の場合
                    if (_settings.IsMultiSelect()) {
                        // 選択可能な場合
                        if (canSelect) {
                            // 追加済み
                            if (_settings.IsSelectedCard(cardData)) {
                                // For a card that can't be selected, this label keeps its last
                                // text and both buttons are disabled.
                                okButton.label.text = "解除";
                            } else {
                                okButton.label.text = "選擇";
                            }
                        }

                        okButton.isEnabled = canSelect;
                        tapOKButton.isEnabled = canSelect;
                    } else { // 単数選択の場合
                        // In single-select mode only okButton follows canSelect; tapOKButton stays
                        // off.
                        okButton.isEnabled = canSelect;
                        tapOKButton.isEnabled = false;
                        okButton.label.text = "選擇";
                    }
                }
            }

            // カードの使用中状態と選択中状態の適用
            if(uiUsed != null)
                uiUsed.gameObject.SetActiveRecursively(cardData.uiUsing);

            if(uiSelected != null)
                uiSelected.gameObject.SetActiveRecursively(cardData.uiSelected);
        }
        
        

        // Everything below runs only once per cardData change.
        if (!_isDirty) {
            return;
        }
        
        this._isDirty = false;

        // With no card, every label is blanked, the cost shows 0, the card view is hidden and all
        // four arrows are disabled.
        if(null == _cardData)
        {
            cardNameLabel.text = leaderSkillLabel.text = normalSkillLabel.text = expLabel.text = hpLabel.text = atkLabel.text = levelLabel.text = string.Empty;
            costNumber.SetValue(0);
            atkType.atkType = AtkType.None;
            rarity.rarity = Rarity.C;
            card.cardData = null;
            card.gameObject.SetActiveRecursively(false);

            if(leftButton != null)
                this.leftButton.isEnabled = false;
            if(this.rightButton != null)
                this.rightButton.isEnabled = false;

            if(this.upButton != null)
                this.upButton.isEnabled = false;
            if(this.downButton != null)
                this.downButton.isEnabled = false;
        }
        else
        {
            cardNameLabel.text = cardData.cardName;

			int atk  = cardData.atk;
			int hp   = cardData.hp;
			int cost = cardData.summonCost;
			
			
			string textColor = "";
			// With a FavorableQuestMap, atk, hp and cost are scaled by mod/10000 and truncated.
			// For example, atk 1234 with atkMod 15000 shows 1851, and a mod of 10000 leaves the
			// value unchanged. The colour tag is applied only to atk, hp and their titles; cost is
			// scaled but not tagged.
			if(favorable != null)
			{
				textColor = "[ff0000]"; // red
				atk  = (int)((float)atk  * (float)favorable.atkMod / 10000.0f);
				hp   = (int)((float)hp   * (float)favorable.hpMod / 10000.0f);
				cost = (int)((float)cost * (float)favorable.costMod / 10000.0f);
			}
			
			atkLabel.text  = textColor + atk.ToString();
			hpLabel.text   = textColor + hp.ToString();
			
			if (atkTitleLabel != null)
				atkTitleLabel.text = textColor + "攻擊力";

			if (hpTitleLabel != null)
            	hpTitleLabel.text = textColor + "HP";
			
            expLabel.text = cardData.exp.ToString();
            levelLabel.text = string.Format("{0}/{1}", cardData.level, cardData.maxLv);
            costNumber.SetValue(cost);
            atkType.atkType = (AtkType)cardData.atkType;
            rarity.rarity = (Rarity)cardData.rarity;

            // A null lookup leaves the skill label empty.
            SkillMap leaderSkill = SkillMap.GetSkill(cardData.leaderSkillId);
            leaderSkillLabel.text = (leaderSkill != null) ? leaderSkill.skillName : string.Empty;
            SkillMap normalSkill = SkillMap.GetSkill(cardData.normalSkId);
            normalSkillLabel.text = (normalSkill != null) ? normalSkill.skillName : string.Empty;
            
            
            // With the popup open, it switches to the new card's skill of the same kind, or hides
            // if the new card has none. _isShowSkill stays true in that case, so a later card that
            // has the skill reopens it.
            if(_isShowSkill)
            {
                _cardSkillDetail.gameObject.SetActiveRecursively(true);
                if(_cardSkillDetail.isNormalSkill)
                {
                    if(normalSkill == null){
                        _cardSkillDetail.gameObject.SetActiveRecursively(false);                    
                    }else{
                        _cardSkillDetail.skill = normalSkill;
                        _cardSkillDetail.isNormalSkill = true;
                    }
                }
                else
                {
                    if(leaderSkill == null){
                        _cardSkillDetail.gameObject.SetActiveRecursively(false);                    
                    }else{
                        _cardSkillDetail.skill = leaderSkill;
                        _cardSkillDetail.isNormalSkill = false;
                    }
                }
            }
            else
            {
                _cardSkillDetail.gameObject.SetActiveRecursively(false);
            }

            if(null != card)
            {
                card.gameObject.SetActiveRecursively(true);
                card.LoadTexture(cardData, Card.CardSize.L);
            }


            // A canMove* result of -1 disables the matching arrow, and any other value enables it.
            // Without a selector, the arrows keep their previous state.
            if(null != _selector)
            {
                // ひだり
                if(leftButton != null)
                    this.leftButton.isEnabled = (_selector.canMoveLeft() == -1) ? false : true;
                // みぎ
                if(this.rightButton != null)
                    this.rightButton.isEnabled = (_selector.canMoveRight() == -1) ? false : true;

                // うえ
                if(this.upButton != null)
                    this.upButton.isEnabled = (_selector.canMoveUp() == -1) ? false : true;
                // した
                if(this.downButton != null)
                    this.downButton.isEnabled = (_selector.canMoveDown() == -1) ? false : true;
            }
        }
    }

    /// <summary>
    /// velocity is 1.0 for button repeats and for OnOkAndNext.
    /// </summary>
    public delegate void OnSwipe(FingerGestures.SwipeDirection direction, float velocity);

    public delegate void OnTapButton(Dialog result);
}
