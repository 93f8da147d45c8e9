/*
 * Drives the card synthesis screen, where one base card is chosen plus up to ten material cards,
 * all through the shared card selector. The selectBase flag switches the selector between
 * single-select base mode and multi-select material mode. It also routes every filter and sort
 * accessor to a separate base or material setting, and both sets are saved under distinct
 * PlayerPrefs keys. When the selector closes after a change, a MixingCardGetExp request fetches
 * the cost and experience preview for the labels. OnSynthesis warns about rare or levelled
 * materials, then sends MixingCard with a clone of the base kept in beforeBaseCard. The response
 * remembers the base for next time and starts the composition animation; S104_CardSynthesisResult
 * reads beforeBaseCard, and OnCloseResult resets the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using ProtocolService;
using CommonProtocol;

/**
 * カード合成画面スクリプト.
 */
public class S104_CardSynthesis : CardSelectorSettings
{
    /**
     * カードのチェック状態.
     */
    protected class CheckStates
    {
        /** UI上の変化チェック */
        public bool isCheckUc = true;
        /** 扱いの変化チェック */
        public bool isCheckLv = true;

        /**
         * 状態作成.
         *
         * @param checkUc UIへの反映
         * @param checkLv カードに対する扱い
         */
        public CheckStates(bool checkUc = true, bool checkLv = true)
        {
            // Stores the two flags as given; with no arguments both are true.
            isCheckUc = checkUc;
            isCheckLv = checkLv;
        }
    }
    /** 素材カードの属性フィルター。 */
    public AtkTypeCategory materialAtkTypeCategoryFilter;
    /** 素材カードフィルター。 */
    public CardSelector.Filter materialSecondFilter;
    /** 素材カードフィルター。 */
    public CardSelector.Filter materialThirdFilter;
    /** カードのprefab. */
    public GameObject prefab;
    /** 左側にあるカードのコンポーネント */
    public S104_UITableCardItem baseCardObj;
    /** テーブル */
    public UITable table;
    /** 合成で消費する金 */
    public UILabel moneyLabel;
    /** 得られる経験値 */
    public UILabel expLabel;
    /** 所持金 */
    public UILabel vmLabel;
    /** 所持数 */
    public UILabel cardLabel;
    /** 合成するカード */
    public TDCardData baseCard;
    /** 合成で消費する金 */
    private int money;
    /** 合成で得られる経験値 */
    private int exp;
    /// <summary>
    /// Reset to zero in OnRemoveScene and OnCloseResult.
    /// </summary>
    private int selectMode;
    /** 合成前のカード情報 */
    public TDCardData beforeBaseCard;
    public S104_animation_Composition composition;
    /** ベースカード選択中か */
    private bool _selectBase;
    /** 前回のベースカード選択状態 */
    public bool beforeSelectBase;
    /** 合成ボタン */
    public UIButton synthesisButton;
    /** 合成結果の演出 */
    public S104_CardSynthesisResult _synthesisResult;

    /// <summary>
    /// Set whenever a pick is accepted during one opening of the selector and reset by
    /// ShowCardSelector. HideCardSelector requests a new preview only when it is true.
    /// </summary>
    private bool _changeSelected;
    /** 素材カードのソートタイプ。 */
    public SortType materialSortType = SortType.TimeAsc;
    /** 素材カード */
    public List<TDCardData> materialCards = new List<TDCardData>();
    /** ベースカードの状態。 */
    private CheckStates _baseCheckState = new CheckStates(false, false);
    /** 素材カードの状態。 */
    private CheckStates _materialCheckState = new CheckStates(true, true);

    #region CardSelectorSettings継承

    /**
     * 設定キー定義.
     *
     * @return 設定キー文字列
     */
    protected override string SettingKey
    {
        get { return "CardSynthesis_"; }
    }

    /** 属性フィルターのアクセッサ。 */
    public override AtkTypeCategory atkTypeCategoryFilter
    {
        // Each accessor pair reads and writes the inherited base-card field while selectBase is
        // true, and the material field otherwise. The selector therefore sees different filters in
        // each mode without knowing there are two sets.
        get { return selectBase ? _atkTypeCategoryFilter : materialAtkTypeCategoryFilter; }
        set
        {
            if (selectBase)
                _atkTypeCategoryFilter = value;
            else
                materialAtkTypeCategoryFilter = value;
        }
    }
    /** フィルター2のアクセッサ。 */
    public override CardSelector.Filter secondFilter
    {
        get { return selectBase ? _secondFilter : materialSecondFilter; }
        set
        {
            if (selectBase)
                _secondFilter = value;
            else
                materialSecondFilter = value;
        }
    }
    /** フィルター3のアクセッサ。 */
    public override CardSelector.Filter thirdFilter
    {
        get { return selectBase ? _thirdFilter : materialThirdFilter; }
        set
        {
            if (selectBase)
                _thirdFilter = value;
            else
                materialThirdFilter = value;
        }
    }
    /** ソートタイプのアクセッサ。 */
    public override SortType sortType
    {
        get { return selectBase ? _sortType : materialSortType; }
        set
        {
            if (selectBase)
                _sortType = value;
            else
                materialSortType = value;
        }
    }
    /**
     * フィルターとソートを保存から読み込む.
     */
    public override void LoadFilterAndSort()
    {
        // Base settings use the suffix "_B" and fall back to the default* values. Material
        // settings use "_M" and fall back to the current field values, so the inspector or the
        // field initialisers supply their first defaults.
        _atkTypeCategoryFilter = (AtkTypeCategory)PlayerPrefs.GetInt(SettingKey + "ACF_B", (int)defaultAtkTypeCategoryFilter);
        _secondFilter = (CardSelector.Filter)PlayerPrefs.GetInt(SettingKey + "SF_B", (int)defaultSecondFilter);
        _thirdFilter = (CardSelector.Filter)PlayerPrefs.GetInt(SettingKey + "TF_B", (int)defaultThirdFilter);
        _sortType = (SortType)PlayerPrefs.GetInt(SettingKey + "S_B", (int)defaultSort);
        materialAtkTypeCategoryFilter = (AtkTypeCategory)PlayerPrefs.GetInt(SettingKey + "ACF_M", (int)materialAtkTypeCategoryFilter);
        materialSecondFilter = (CardSelector.Filter)PlayerPrefs.GetInt(SettingKey + "SF_M", (int)materialSecondFilter);
        materialThirdFilter = (CardSelector.Filter)PlayerPrefs.GetInt(SettingKey + "TF_M", (int)materialThirdFilter);
        materialSortType = (SortType)PlayerPrefs.GetInt(SettingKey + "S_M", (int)materialSortType);
        // Saved slider position under the key suffix "Mode", defaulting to 1.0 when nothing has
        // been stored.
        _sliderValue = PlayerPrefs.GetFloat(SettingKey + "Mode", 1.0f);
    }
    /**
     * フィルターとソートを保存する.
     */
    public override void SaveFilterAndSort()
    {
        // Writes the same eight keys read by LoadFilterAndSort plus the slider value; the final
        // Save flushes them to storage.
        PlayerPrefs.SetInt(SettingKey + "ACF_B", (int)_atkTypeCategoryFilter);
        PlayerPrefs.SetInt(SettingKey + "SF_B", (int)_secondFilter);
        PlayerPrefs.SetInt(SettingKey + "TF_B", (int)_thirdFilter);
        PlayerPrefs.SetInt(SettingKey + "S_B", (int)_sortType);
        PlayerPrefs.SetInt(SettingKey + "ACF_M", (int)materialAtkTypeCategoryFilter);
        PlayerPrefs.SetInt(SettingKey + "SF_M", (int)materialSecondFilter);
        PlayerPrefs.SetInt(SettingKey + "TF_M", (int)materialThirdFilter);
        PlayerPrefs.SetInt(SettingKey + "S_M", (int)materialSortType);
        PlayerPrefs.SetFloat(SettingKey + "Mode", _sliderValue);
        PlayerPrefs.Save();
    }
    #endregion

    /** カード選択状態 */
    public bool selectBase
    {
        get { return _selectBase; }
        set
        {
            // Records the previous mode on every assignment, even an unchanged one, so
            // IsForceUpdateCardList sees a change only when the value really flips.
            beforeSelectBase = _selectBase;
            _selectBase = value;
        }
    }

    #region GameObject継承

    private void OnStartScene()
    {
        TDSceneManager sm = TDSceneManager.instance;
        sm.HideHeader();
        sm.HideFooter();
        //NaviCharacter中央非表示
        NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
        //消費する金
        if (moneyLabel != null)
        {
            // Labels start from the stored money and exp, which are zero after OnRemoveScene or
            // OnCloseResult.
            moneyLabel.text = money.ToString();
        }
        //得られる経験値
        if (expLabel != null)
        {
            expLabel.text = exp.ToString();
        }

        int lastBaseCardId = 0;
        TDCardData tCard = null;
        //最後に使ったベースカードを取得
        if (PlayerPrefs.HasKey(TDPlayerPrefKey.lastSynthCard))
        {
            // Restores the last synthesis base only if a card with that seqId is still owned;
            // otherwise no base is preselected.
            lastBaseCardId = PlayerPrefs.GetInt(TDPlayerPrefKey.lastSynthCard);
            tCard = TDDataManager.instance.userData.cardData.Find(delegate(TDCardData o)
                { return o.seqId == lastBaseCardId; });
        }
        if (tCard != null)
        {
            baseCard = tCard;
            baseCardObj.card = tCard;
        }
        else
        {
            baseCard = null;
        }
        // Materials never carry over between visits; only the base is restored.
        materialCards.Clear();
    }


    private void Update()
    {
        if(this.synthesisButton != null)
        {
            // The synthesis button is enabled only with a base and at least one material, which is
            // also what SendSynthesisProtocol needs.
            if(this.baseCard != null && 0 < this.materialCards.Count)
            {
                this.synthesisButton.isEnabled = true;
            }
            else
            {
                this.synthesisButton.isEnabled = false;
            }
        }
        if(TDDataManager.instance != null)
        {
            TDUserData userData = TDDataManager.instance.userData;

            if(userData != null)
            {
                this.vmLabel.text = string.Format("{0}",userData.vm);
                // Owned cards over storage capacity, for example "45/100".
                this.cardLabel.text = string.Format("{0}/{1}",userData.cardData.Count,userData.storageCnt);
            }
        }
    }

    #endregion
    /**
     * 複数選択状態か否かを返します。
     *
     * @return 複数選択状態か否か。
     */
    public override bool IsMultiSelect()
    {
        // Base mode picks a single card; material mode allows several.
        return !selectBase;
    }

    /**
     * 選択されているカードを表示するか否かを返します。
     *
     * @return 選択されているカードを表示するか否か。
     */
    public override bool IsSelectedCard(TDCardData cardData)
    {
        if (cardData == null)
        {
            return false;
        }
        // Only the materials are checked by seqId. The base is tracked separately through
        // baseCard, and a null card is never selected.
        foreach (TDCardData tCardData in materialCards)
        {
            if (tCardData.seqId == cardData.seqId)
            {
                return true;
            }
        }
        return false;
    }

    /**
     * 表示するか否かを返します。
     *
     * @return 表示するか否か。
     */
    public override bool IsShowCard(TDCardData cardData)
    {
        bool isShow = true;
        // Cards with cardType 2 are hidden in both modes.
        if (cardData.cardType == 2)
        {
            isShow = false;
        }
        else if (selectBase)
        {
            // In base mode, a card already chosen as a material is hidden, so one card cannot be
            // base and material at once.
            bool isSelected = IsSelectedCard(cardData);
            isShow = !isSelected;
        }
        else
        {
            //デッキにセットできなければ表示出来ない
            if (cardData != null)
            {
                bool isInDeck = cardData.isInDeck();
                bool isBaseCard = baseCard != null ? ( baseCard.seqId == cardData.seqId ) : false;
                // In material mode, deck cards and the current base card are hidden.
                isShow = ( !isInDeck && !isBaseCard );
            }
            else
                isShow = false;
        }
        return isShow;
    }

    /**
     * 選択できるか否かを返します。
     *
     * @return 選択できるか否か。
     */
    public override bool IsCanSelectCard(TDCardData cardData)
    {
        // Anything shown can be selected, so the two rules never differ.
        return IsShowCard(cardData);
    }

    /**
     * カードリストの強制更新を行うか否かを返します。
     *
     * @return カードリストの強制更新を行うか否か。
     */
    public override bool IsForceUpdateCardList()
    {
        // True right after selectBase flips, for example from material to base, so the selector
        // rebuilds its list under the other filter set.
        return ( (selectBase == beforeSelectBase) == false );
    }

    /**
     * カードを選択したときの動作を行います。
     *
     * @return カード解除するか否か。
     */
    public override bool OnSelectCard(TDCardData cardData)
    {
        if (selectBase)
        {
            if (baseCard != null)
            {
                // Base mode replaces the base: the old base loses its selected mark before the new
                // card takes its place in the left-side item.
                baseCard.uiSelected = false;
            }
            baseCard = cardData;
            baseCardObj.card = baseCard;
            cardData.uiSelected = true;
        }
        else
        {
            if (IsSelectedCard(cardData))
            {
                // Tapping a chosen material removes every entry with its seqId.
                materialCards.RemoveAll(c => c.seqId == cardData.seqId);
                cardData.uiSelected = false;
            }
            else
            {
                // An eleventh material is refused with an alert and false.
                if (10 <= materialCards.Count)
                {
                    //これより以上合成は出来ません。
                    TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog,
                                                            null,
                                                            null,
                                                            "一次可合成數量為10張",
                                                            "錯誤",
                                                            false);
                    return false;
                }
                materialCards.Add(cardData);
                cardData.uiSelected = true;
                if (10 <= materialCards.Count)
                {
                    // The tenth material closes the selector at once. _changeSelected is set
                    // first, so HideCardSelector still asks for the preview.
                    this._changeSelected = true;
                    this.HideCardSelector();
                    return false;
                }
            }
        }
        this._changeSelected = true;
        return true;
    }

    /**
     * 現在選択しているカードの数を返します。
     *
     * @return 現在選択しているカードの数。
     */
    public override int GetSelectedCount()
    {
        // The base counts as one selection only while base mode is active.
        int baseCardCount = baseCard != null && selectBase ? 1 : 0;
        return materialCards.Count + baseCardCount;
    }

    /*
     * ベースカードを選択.
     */
    public void OnTapBaseSelectButton()
    {
        OnTapBaseCardSelect(null);
    }

    /*
     * 素材カードを選択.
     */
    public void OnTapMaterialSelectButton()
    {
        this.OnTapMaterialCardSelect(null);
    }
    /*
     * ベースカードの入れ替え操作.
     */
    public void OnTapBaseCardSelect(CommonTouchEvent e)
    {
        // Both guards lead to the same alert: owning ten cards or fewer, or owning exactly ten
        // cards that are not cardType 2 (see CheckClassFaily).
        if( TDDataManager.instance.userData.cardData.Count <= 10 )
        {
            //カードがない
                            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog,
                                                                    null,
                                                                    null,
                                                                    "沒有可合成的卡片",
                                                                    "卡片不足",
                                                                    false);
            return;
        }
        if (!CheckClassFaily())
        {
            //カードがない
            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog,
                                                    null,
                                                    null,
                                                    "沒有可合成的卡片",
                                                    "卡片不足",
                                                    false);
            return;
        }
        TDCardData cardData = null;
        // A tap on a table item opens the selector on that item's card with a tap sound. The
        // button path uses the current base card instead, which may be null.
        if(e != null)
        {
            TDSoundManager.Instance.PlaySE(UISound.SE_TapSound,false);
            S104_UITableCardItem _cardItem = e.sender.GetComponent<S104_UITableCardItem>() as S104_UITableCardItem;
            cardData = _cardItem.card;
        }
        else
        {
            cardData = baseCardObj.card;
        }
        // Mode is switched before the selector opens so the accessors and IsMultiSelect already
        // answer for base mode.
        selectBase = true;
        ShowCardSelector(cardData);
    }
    /*
     * 素材カードの入れ替え操作.
     */
    public void OnTapMaterialCardSelect(CommonTouchEvent e)
    {
        // Same ten-card threshold as the base path.
        if( TDDataManager.instance.userData.cardData.Count <= 10 )
        {
            // 素材がない
                            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog,
                                                                    null,
                                                                    null,
                                                                    "沒有素材卡",
                                                                    "卡片不足",
                                                                    false);
            return;
        }
        TDCardData cardData = null;
        if(e != null)
        {
            TDSoundManager.Instance.PlaySE(UISound.SE_TapSound,false);
            S104_UITableCardItem _cardItem = e.sender.GetComponent<S104_UITableCardItem>() as S104_UITableCardItem;
            cardData = _cardItem.card;
        }
        if (!CheckMaterialClassFaily())
        {
            // 素材がない
                            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog,
                                                                    null,
                                                                    null,
                                                                    "沒有素材卡",
                                                                    "卡片不足",
                                                                    false);
            return;
        }

        // With exactly eleven owned cards, a base still owned and outside a deck, and no materials
        // chosen yet, the material selector is refused with the no-material alert.
        if(TDDataManager.instance.userData.cardData.Count == 11 && baseCard != null)
        {
            //カードが一枚しかない、かつ、素材落ちの時
            TDCardData tCard = TDDataManager.instance.userData.cardData.Find(delegate(TDCardData o)
                            { return o.seqId == baseCard.seqId; });
            if(tCard != null && materialCards.Count == 0 && IsInDeck(tCard) == false)
            {
                // 素材がない
                                TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog,
                                                                        null,
                                                                        null,
                                                                        "沒有素材卡",
                                                                        "卡片不足",
                                                                        false);
                return;
            }
        }

        selectBase = false;
        ShowCardSelector(cardData);
    }

    /**
     * カードクラスの状態を調べ合成できるカードがあるかどうかを調べる
     * 
     */
    bool CheckClassFaily()
    {
        bool result = true;
        List<TDCardData> cardnum = TDDataManager.instance.userData.cardData;
        List<TDCardData> lst = null;
        lst = TDDataManager.instance.userData.cardData.FindAll(delegate(TDCardData c) {
                return ( c.cardType == 2 );
            });
        CommonDebug.Log(string.Format("*=*=*=*=*=*=*=*=*= 所持カードカウント:{0} フェアリーカウント:{1}",
                       cardnum.Count, lst.Count));
        // Fails only when the count of cards other than cardType 2 is exactly ten. For example, 14
        // owned cards of which 4 are cardType 2 leave 10, so it returns false.
        if (cardnum.Count - lst.Count == 10)
        {
            result = false;
        }
        
        return result;
    }

    bool CheckMaterialClassFaily()
    {
        bool result = true;
        List<TDCardData> cardnum = TDDataManager.instance.userData.cardData;
        TDCardData lst = null;

        if(baseCard != null)
        {
            // A usable material is any card with deckId 0 that is not cardType 2 and, when a base
            // exists, is not the base. Finding none returns false.
            lst = TDDataManager.instance.userData.cardData.Find(delegate(TDCardData c) {
                    return (c.deckId == 0 
                            && c.seqId != baseCard.seqId 
                            && !(c.cardType == 2)  
                    );
                });
        }
        else
        {
            lst = TDDataManager.instance.userData.cardData.Find(delegate(TDCardData c) {
                    return (c.deckId == 0 && !(c.cardType == 2)  
                    );
                });
        }
        if (lst == null)
        {
            CommonDebug.Log("素材にできるカードがない");
            result = false;
        }

        return result;
    }

    /**
     * CardSelectorを表示します。
     */
    public override void ShowCardSelector(TDCardData data = null)
    {
        // Clears the change flag so that only picks made during this opening trigger a preview
        // request when the selector closes.
        _changeSelected = false;
        Debug.Log(string.Format("ATK:{0} SECOND:{1} THIRD:{2} SORT:{3}", atkTypeCategoryFilter, secondFilter, thirdFilter, sortType));
        base.ShowCardSelector(data);
    }

    /**
     * カード合成.
     */
    public void OnSynthesis()
    {
        //レアカード判定
        bool header = false;
        //強化カード判定
        bool lvup   = false;

        Debug.Log("【！】OnSynthesis開始 カード枚数:" + materialCards.Count);
        //レアカード、強化カード判定
        foreach (TDCardData tCard in materialCards)
        {
            // Looks for materials above level 1 or with rarity 2 or more, and stops as soon as
            // both kinds are found.
            if (tCard.level > 1)
            {
                lvup = true;
                if (lvup && header)
                {
                    break;
                }
            }
            if (tCard.rarity >= 2)
            {
                header = true;
                if (lvup && header)
                {
                    break;
                }
            }
        }
        Debug.Log("【！】OnSynthesis カードにレアあるかどうか レア:" + header + "/レベル２以上:" + lvup);
        // If either warning applies, a yes/no dialog appears and its close calls
        // OnCloseConfirmDialog by name. Without warnings the request goes out immediately.
        if (lvup || header)
        {
            //警告メッセージを作成
            string strMes = string.Empty;

            if (header)
            {
                strMes += "含有稀有卡片。\n";
            }
            if (lvup)
            {
                strMes += "含有LV2以上的卡片。\n";
            }
            strMes += "\n";
            //さて、合成を開始してよろしいですか？
            strMes += "確定要合成卡片嗎？";

            Debug.Log("【！】OnSynthesis 警告メッセージ作成 内容:" + strMes);
            //カード合成確認
            TDSceneManager.instance.ShowAlertDialog(DialogStyle.YesNoDialog, "OnCloseConfirmDialog", this.gameObject, strMes, "卡片合成確認", false);
            Debug.Log("【！】OnSynthesis 警告ダイアログ表示完了");
        }
        else
        {
            SendSynthesisProtocol();
        }
    }

    /**
     * ダイアログを閉じます。
     */
    public void OnCloseConfirmDialog(Dialog dialog)
    {
        // Any answer other than YES just closes the dialog and keeps the current selection.
        if (dialog == Dialog.YES)
        {
            SendSynthesisProtocol();
        }
    }

    /**
     * カード合成プロトコルを送信します.
     */
    public void SendSynthesisProtocol()
    {
        CardSelector cardSelector = this.cardSelector.GetComponent<CardSelector>() as CardSelector;
        // Marks the selector as not initialised so it is set up again after the synthesis changes
        // the card list.
        cardSelector.isInitialized = false;
        TDProtocolManager.AddProtocolListener(ProtocolId.MixingCard, this.gameObject, "OnReceiveSynthesis", 0);

        ProtocolService.MixingCard protocol = new ProtocolService.MixingCard();
        // Requires a base card. The materials are sent as seqIds in the order they were picked.
        protocol.request.baseId = this.baseCard.seqId;
        int[] matCards = new int[materialCards.Count];
        for (int i = 0; i < materialCards.Count; i++)
        {
            matCards[i] = materialCards[i].seqId;
        }
        protocol.request.matIds = matCards;

        // The base is cloned before the request so the result screen can compare the old card with
        // the updated one in user data.
        beforeBaseCard = (TDCardData)baseCard.Clone();
        TDProtocolManager.Request(protocol, IndicatorPosition.Center);
    }

    /**
     * カード合成プロトコル受信.
     *
     * @param prt_event プロトコルイベント
     */
    public void OnReceiveSynthesis(CommonProtocolEvent prt_event)
    {
        TDProtocolManager.RemoveProtocolListener(this.gameObject);

        ProtocolService.MixingCard resultResponse = prt_event.protocolService as ProtocolService.MixingCard;

        // User data is updated from the response before the result screen looks the base up by
        // seqId.
        TDDataManager.instance.userData.SetMixingCardResponse(resultResponse);

        //合成に成功したカードを返します。
        _synthesisResult.successLv = resultResponse.response.successLv;
        TDCardData tCard = new TDCardData(resultResponse.response.card);
        // The resulting card is remembered as the next base only while it can still level up. At
        // max level the key is deleted, so OnStartScene does not restore a maxed card.
        if (tCard.level < tCard.maxLv)
            PlayerPrefs.SetInt(TDPlayerPrefKey.lastSynthCard, tCard.seqId);
        else
            PlayerPrefs.DeleteKey(TDPlayerPrefKey.lastSynthCard);

        this.composition.PlayComposition();
    }
    /**
     * 得られる経験値を計算するためにカード合成プロトコルを送信します.
     *
     */
    public void SendSynthesisExpProtocol()
    {
        ProtocolService.MixingCardGetExp protocol = new ProtocolService.MixingCardGetExp();
        // Sends the same base and material ids as the real synthesis, but this request only
        // returns the cost and experience for the labels.
        protocol.request.baseId = this.baseCard.seqId;
        int[] matCards = new int[materialCards.Count];
        for(int i = 0; i < materialCards.Count; i++)
        {
            matCards[i] = materialCards[i].seqId;
        }
        protocol.request.matIds = matCards;
        TDProtocolManager.AddProtocolListener(protocol.protocolId, this.gameObject, "OnReceiveSynthesisExp", 0);

        TDProtocolManager.Request(protocol, IndicatorPosition.Center);
    }

    /**
     * 得られる経験値を計算するためのカード合成プロトコルを受信します。
     *
     * @param prt_event プロトコルイベント
     */
    public void OnReceiveSynthesisExp(CommonProtocolEvent prt_event)
    {
        TDProtocolManager.RemoveProtocolListener(this.gameObject);
        ProtocolService.MixingCardGetExp response = prt_event.protocolService as ProtocolService.MixingCardGetExp;
        // Shows the previewed cost and experience, then closes the selector through the base
        // method so the override's preview request does not run again.
        this.UpdateDisp(response.response.mixVm,response.response.getExp);

        base.HideCardSelector();
    }

    /// <summary>
    /// カードセレクターを閉じます
    /// </summary>
    public override void HideCardSelector()
    {
        // Fills the first materialCards.Count table items with the materials and empties the rest
        // up to index 9. The table must therefore have at least ten children.
        List<Transform> children = table.children;

        for (int i = 0; i < this.materialCards.Count; i++)
        {
            S104_UITableCardItem item = children[i].GetComponent<S104_UITableCardItem>() as S104_UITableCardItem;
            item.card = this.materialCards[i];
        }
        for (int i = this.materialCards.Count; i < 10; i++)
        {
            S104_UITableCardItem item = children[i].GetComponent<S104_UITableCardItem>() as S104_UITableCardItem;
            item.card = null;
        }
        CardSelector script = cardSelector.GetComponent<CardSelector>() as CardSelector;
        if(this._changeSelected)
        {
            // After a change with a base and at least one material, the selector stays open until
            // the preview reply closes it in OnReceiveSynthesisExp.
            if(this.baseCardObj.card != null && 0 < this.materialCards.Count)
            {
                SendSynthesisExpProtocol();
            }
            else
            {
                ///素材が0枚なら他の選択情報をクリアする
                ///ベースは変更しているかもしれないので更新する
                this.UpdateDisp(0,0);
                base.HideCardSelector();
            }
        }
        else
        {
            base.HideCardSelector();
        }
    }
    #region GameObject Eventハンドラ継承
    /**
     * 合成情報を更新します。
     *
     * @param money 消費する金額
     * @param exp 得られる経験値 
     */
    private void UpdateDisp(int money,int exp)
    {
        if(moneyLabel != null)
        {
            // Only the labels change here; the money and exp fields are not updated.
            moneyLabel.text = money.ToString();
        }
        if(expLabel != null)
        {
            expLabel.text = exp.ToString();
        }
    }


    /**
     * シーンを閉じるときの処理.
     */
    private IEnumerator OnRemoveScene()
    {
        // Scene changes stay locked while the display and state are released. The coroutine then
        // waits one frame before unlocking.
        TDSceneManager.instance.LockSceneChange();
        Release();

        baseCard = null;
        materialCards.Clear();
        money = 0;
        exp = 0;
        selectMode = 0;
        beforeBaseCard = null;

        yield return 2;
        TDSceneManager.instance.UnlockSceneChange(false);
    }
    #endregion

    //破棄
    public void Release()
    {
        if (baseCardObj != null)
        {
            baseCardObj.card = null;
        }

        // Clears only the first materialCards.Count table items. Callers must call this before
        // clearing materialCards, or nothing would be emptied.
        List<Transform> children = table.children;
        for (int i = 0; i < this.materialCards.Count; i++)
        {
            if(children[i] != null)
            {
                S104_UITableCardItem item = children[i].GetComponent<S104_UITableCardItem>() as S104_UITableCardItem;
                item.card = null;
            }
        }
    }
    
    //スプライトを消す
    private void OnCloseResult()
    {
        // Hides the result view and drops its card data before the main window slides back.
        S104_CardSynthesisResult compositionResult = (S104_CardSynthesisResult)GetComponentInChildren(typeof(S104_CardSynthesisResult));
        if (compositionResult != null)
        {
            compositionResult.after.SetCardData(null, null);
            compositionResult.before.cardData = null;
            compositionResult.gameObject.SetActiveRecursively(false);
        }

        expLabel.text = "0";
        moneyLabel.text = "0";
        
        if (cardMainWindow != null)
        {
            PlayCardSelectorAnimation(cardMainWindow, true, AnimationOrTween.Direction.Reverse, null);
        }
        Release();

        // Reads the base again from user data, which holds the synthesised card. It stays as base
        // only while below max level, matching the lastSynthCard rule in OnReceiveSynthesis.
        TDCardData tCard = TDDataManager.instance.userData.GetCard(baseCard.seqId);
        if( tCard.level < tCard.maxLv )
        {
            baseCardObj.card = tCard;
            baseCard = tCard;
        }
        else
        {
            // 最大レベルに達したらベースカードを消す
            baseCard = null;
        }
        // Materials are cleared only after Release has used their count to empty the table items.
        materialCards.Clear();
        money = 0;
        exp = 0;
        selectMode = 0;
        beforeBaseCard = null;
    }
}
