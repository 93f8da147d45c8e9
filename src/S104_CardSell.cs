/*
 * Runs the card-selling screen. The shared card selector shows only cards that are not in a deck,
 * and OnSelectCard gathers up to ten of them into sellCards while keeping a running sell total.
 * OnSell slides in a confirmation panel that lists warnings and the card count before and after
 * the sale. Confirming calls SendSellProtocol, which records the count and current coins, empties
 * the list and sends a SellCard request. OnReceiveSellCard applies the response, reports the coin
 * change and reloads the selector. sellCards, sellcount, beforevm and totalvm are shared across
 * these steps and are cleared again on scene removal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using CommonProtocol;
using ProtocolService;

public class S104_CardSell : CardSelectorSettings {

    [SerializeField]
    private Animation SellConfirm;

    [SerializeField]
    private UISprite blockback;

    [SerializeField]
    private UISprite alertback;

    [SerializeField]
    private UILabel _notifyLabel;                    // 注記欄

    [SerializeField]
    private UILabel _beforeAfterLabel;               // 販売前枚数、販売後枚数

    [SerializeField]
    private UIButton _sellButton;

    /// <summary>
    /// Copied from sellCards.Count just before the request, because the list is emptied right after
    /// sending and the result message still needs the number.
    /// </summary>
    private int sellcount;      // 売却枚数

    /// <summary>
    /// Running sum of sellVm over the selected cards. OnSelectCard raises and lowers it, and it is
    /// reset to zero after a sale completes or when the scene is removed.
    /// </summary>
    private int totalvm;      // 売却額

    /// <summary>
    /// Coin balance read just before the sell request; it becomes the left side of the coin change
    /// line in the result dialog.
    /// </summary>
    private int beforevm;      // 売却された額

    // 売却対象のカード
    private List<TDCardData> sellCards = new List<TDCardData>(); 

    #region CardSelectorSettings継承

    /**
     * 設定キー定義.
     *
     * @return 設定キー文字列
     */
    protected override string SettingKey
    {
        // Prefix for this screen's saved filter and sort settings, which keeps them apart from
        // other selector screens such as synthesis ("CardSynthesis_").
        get { return "CardSell_"; }
    }
    #endregion

    // シーンが始まる直前処理
    private IEnumerator OnStartScene()
    {
        // Marks the selector as shown for this scene; OnRemoveScene flips both flags back.
        isShowSelector = true;
        isHideSelector = false;

        TDSceneManager sc = TDSceneManager.instance;
        sc.HideHeader();
        sc.HideFooter();
        NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);

        //フィルターのロード　ジェネラルで作るつもりだったがめんどくさいのでここで
        LoadFilterAndSort();

        // Applies the filters loaded just above, but only if the cardSelector object carries a
        // CardSelector component.
        CardSelector cardscriptw = cardSelector.GetComponent<CardSelector>();
        if(cardscriptw != null)
        {
        	cardscriptw.SelectFilters();
        }

        //一度描画更新して頁送りを編集可能にする
        yield return 0;

        //画面を表示
        onFinished(null);
    }

    // シーンから離れる直前処理
    private IEnumerator OnRemoveScene()
    {

        //フィルターの保存　ジェネラルで作るつもりだったがめんどくさいのでここで
        SaveFilterAndSort();

        // Reverses the flags set in OnStartScene. Scene changes stay locked while the selection
        // state is wiped, then are unlocked.
        isShowSelector = false;
        isHideSelector = true;
        onFinished(null);
        TDSceneManager.instance.LockSceneChange();

        sellCards.Clear();
        sellcount = 0;
        beforevm = 0;
        totalvm = 0;
        CardSelector script = cardSelector.gameObject.GetComponent<CardSelector>();
        sellCards.Clear();
        TDSceneManager.instance.UnlockSceneChange(false);

        yield return 0;
    }

    private void Update()
    {
        // Polled every frame, so the sell button is enabled exactly while at least one card is
        // selected.
        if ((sellCards != null) && (0 < sellCards.Count))
        {
            this._sellButton.isEnabled = true;
        }
        else
        {
            this._sellButton.isEnabled = false;
        }
    }
    /**
     * CardSelectorのコールバック.
     *
     * @return 複数選択できるか。
     */
    public override bool IsMultiSelect()
    {
        return true;
    }

    /**
     * CardSelectorのコールバック.
     *
     * @param cardData カード
     * @return 選択されているか。
     */
    public override bool IsSelectedCard(TDCardData cardData)
    {
        // Matches by seqId rather than by object identity, so a different TDCardData instance with
        // the same seqId still counts as selected.
        foreach (TDCardData selectedCard in sellCards)
        {
            if (selectedCard.seqId == cardData.seqId)
            {
                return true;
            }
        }
        return false;
    }

    /**
     * CardSelectorのコールバック.
     *
     * @param cardData カード
     * @return 表示できるか。
     */
    public override bool IsShowCard(TDCardData cardData)
    {
        return !cardData.isInDeck();    // デッキにセットされていなければ、表示できる
    }

    /**
     * CardSelectorのコールバック.
     *
     * @param cardData カード
     * @return 選択できるか。
     */
    public override bool IsCanSelectCard(TDCardData cardData)
    {
        return !cardData.isInDeck();   // デッキにセットされていなければ、選択できる
    }

    /**
     * CardSelectorのコールバック.
     *
     * @return 選択しているカードの数を返します。
     */
    public override int GetSelectedCount()
    {
        return sellCards.Count;
    }

    /// <summary>
    /// Returns the running total kept by OnSelectCard instead of summing sellCards on each call.
    /// </summary>
    public override int GetTotalSelectedCardVm()
    {
		return totalvm;
    }
    /**
     * CardSelectorのコールバック.
     *
     * @param cardData カード
     * @return 選択変更してよいか否か。
     */
    public override bool OnSelectCard(TDCardData cardData)
    {

        // A null card changes nothing and is reported as allowed.
        if (cardData == null)
        {
            return true;
        }
        // Tapping a selected card deselects it: its sellVm leaves the total, and every list entry
        // with its seqId is removed.
        if ( IsSelectedCard(cardData))
        {
			totalvm -= cardData.sellVm;
            cardData.uiSelected = false;
            sellCards.RemoveAll(c => c.seqId == cardData.seqId);
        }
        else
        {
            // Adding an eleventh card is refused with an alert and false, so the list never grows
            // past ten.
            if (10 <= sellCards.Count) //数に制限がある
            {
                //これより以上販売は出来ません。
	            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null,
	                                                "一次可販售數量為10張", "錯誤", false);
                return false;
            }
			totalvm += cardData.sellVm;
            cardData.uiSelected = true;
            sellCards.Add(cardData);
            // Picking the tenth card opens the sell confirmation at once and returns false. For
            // example, with 9 selected the next pick makes 10 and calls OnSell.
            if (10 <= sellCards.Count) //数に制限がある
            {
                OnSell();
                return false;
            }
        }

        return true;
    }

    // 販売したいカードを選択して「販売する」ボタンを押したとき
    public void OnSell()
    {
        // An empty selection shows an alert and leaves the confirmation panel closed.
        if (sellCards.Count <= 0)
        {
            //カードが選択されていません
            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null,
                                                    "未選擇要販售的卡片", "錯誤", false);
            return;
        }

        // The blocking sprite is turned on before the slide so that clicks behind the panel are
        // stopped. OnHideSellConfirm and OnReceiveSellCard turn it off again.
        if (blockback)
        {
            blockback.gameObject.SetActiveRecursively(true);
        }

        // Plays the slide clip in reverse to bring the confirmation in; the notice text is filled
        // only when the animation finishes, in OnShowSellConfirm.
        ActiveAnimation ani = TDGameObjectUtility.PlayAnimation( SellConfirm, "S104_Card_Slide",
                                true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable );
        ani.onFinished = OnShowSellConfirm;
    }

    // CardSellConfirmを表示する
    public void OnShowSellConfirm(ActiveAnimation ani)
    {
        bool header = false;
        bool lvup = false;
        bool trasure = false;

        // Scans the selection for three warning cases: cardType 2, rarity 2 or more, and level
        // above 1. The loop stops early once all three are found.
        foreach (TDCardData data in this.sellCards)
        {
            if (data.cardType == 2)
            {
                trasure = true;
            }

            if (data.rarity >= 2)
            {
                header = true;
            }

            if (data.level > 1)
            {
                lvup = true;
            }

            if(header && lvup && trasure)
            {
                break;
            }
        }

        // The notice is rebuilt from empty so warnings from an earlier confirmation do not pile
        // up. For example, one rarity-3 card at level 1 gives only the rare-card line and then the
        // question. The count line shows owned minus selected, so 50 owned and 3 selected give 50
        // → 47.
        _notifyLabel.text = string.Empty;

        if (header)
        {
            _notifyLabel.text += "[FF0000]含有稀有卡片[FFFFFF]\n";
        }
        if (trasure)
        {
            _notifyLabel.text += "[FF0000]含有可進化的特別卡片。[FFFFFF]\n";
        }
        if (lvup)
        {
            _notifyLabel.text += "[FF0000]含有LV1以外的卡片[FFFFFF]\n";
        }

        // 販売の確認
        _notifyLabel.text += "確定要販售卡片嗎？";

        // 販売前の枚数→販売後の枚数を表示する	
        _beforeAfterLabel.text = string.Format("卡片張數：{0} → {1}",
                                               TDDataManager.instance.userData.cardData.Count,
                                               TDDataManager.instance.userData.cardData.Count-sellCards.Count);

        if (alertback != null)
        {
            alertback.gameObject.SetActiveRecursively(false);
        }
    }

    // 販売しないことが選ばれた場合
    public void OnSellNG()
    {
        // Plays the same slide forward to dismiss the panel; the blocker is cleared only when that
        // animation ends.
        ActiveAnimation ani = TDGameObjectUtility.PlayAnimation(SellConfirm, "S104_Card_Slide",
                                        true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable);
        ani.onFinished = OnHideSellConfirm;
    }
    // CardSellConfirmを非表示する
    public void OnHideSellConfirm(ActiveAnimation ani)
    {
        if (blockback)
        {
            blockback.gameObject.SetActiveRecursively(false);
        }
    }
    
    // OKで販売する選ばれた場合
    public void OnSellOK()
    {
        // Confirms directly with no dialog result; SendSellProtocol slides the panel away itself.
        SendSellProtocol();
    }

    // OKで販売する選ばれた場合
    public void OnCloseConfirmDialog(Dialog dialog)
    {
        if (alertback != null)
        {
            alertback.gameObject.SetActiveRecursively(false);
        }

        // Only Dialog.YES sells; any other result dismisses the panel through OnSellNG.
        if (dialog == Dialog.YES)
        {
            //販売の処理を開始する
            SendSellProtocol();
        }
        else
        {
            OnSellNG();
        }
    }

    /**
     * 販売するカードを送信する.
     *
     */
    public void SendSellProtocol()
    {
        // The forward slide closes the confirmation panel while the request is in flight. The
        // returned animation gets no finish handler.
        ActiveAnimation ani = TDGameObjectUtility.PlayAnimation(SellConfirm, "S104_Card_Slide",
                                true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable);

        // The listener is registered before Request so that the response reaches OnReceiveSellCard
        // by method name.
        TDProtocolManager.AddProtocolListener(ProtocolId.SellCard, this.gameObject, "OnReceiveSellCard",0);

        ProtocolService.SellCard protocol = new ProtocolService.SellCard();

        // Only seqIds are sent, in selection order.
        int[] cardseqarray = new int[sellCards.Count];

        int index = 0;
        foreach (TDCardData sellCard in sellCards)
        {
            cardseqarray[index] = sellCard.seqId;
            index++;
        }

        protocol.request.cards = cardseqarray;

// 販売枚数を記憶
        sellcount = sellCards.Count;

// 販売値を記憶
        beforevm =  TDDataManager.instance.userData.vm;

		// The list is emptied right after Request, which is why sellcount and beforevm were
		// captured first.
		TDProtocolManager.Request(protocol, IndicatorPosition.Center);

// リストを空にする
        sellCards.RemoveRange(0,sellCards.Count);

    }

    //販売の結果を受信する
    public void OnReceiveSellCard(CommonProtocolEvent prt_event)
    {
        // Unregisters the listener added in SendSellProtocol before the response is handled.
        TDProtocolManager.RemoveProtocolListener(this.gameObject);

        ProtocolService.SellCard resultResponse = prt_event.protocolService as ProtocolService.SellCard;

        // User data is updated from the response first; the card-count check at the end of this
        // method reads the updated cardData.
        TDDataManager.instance.userData.SetSellCardResponse(resultResponse);

        //O枚カードが販売されました。
        string str = "卡片" + sellcount + "張販售\n所持金幣:" + beforevm + "->" + resultResponse.response.vm;
        // Closing this dialog calls onCloseResult on this object by name.
        TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "onCloseResult", this.gameObject, str, "販售",false);

        //ブロッククリック防止
        if (blockback)
        {
            blockback.gameObject.SetActiveRecursively(false);
        }

        // カード一覧を更新
        CardSelector script = cardSelector.gameObject.GetComponent<CardSelector>();
        // Clears the selector's current card and reloads the list. The local selection, labels and
        // total are then reset to match the finished sale.
        script.SelectCard(null);
        script.Reload();
        sellCards.Clear();
        _notifyLabel.text = string.Empty;
        _beforeAfterLabel.text = string.Empty;
        totalvm = 0;


        // 全てのカードが売却されてしまった場合は、設定画面に戻る		
        if (TDDataManager.instance.userData.cardData.Count == 10)
        {
            // When the user's card count is exactly 10 after the update, an extra alert is shown,
            // and closing it returns to the S104_Card scene through OnCloseAlert.
            TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "OnCloseAlert", this.gameObject, 
                                                    "沒有可販售的卡片", "卡片不足",false);
        }
    }

    private void OnCloseAlert()
    {
        OnReturn();
    }

    // ダイアログを閉じる経由場所
    public void onCloseResult(Dialog result)
    {
        CardSelector script = cardSelector.gameObject.GetComponent<CardSelector>();
        // Hands control back to the selector once the result dialog closes.
        script.OnFinish();
    }

    /**
     * 画面遷移.
     */
    public override void OnReturn()
    {

        TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card, null);
    }
}
