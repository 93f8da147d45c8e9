/*
 * Adapts the card selector to show gacha results. When the result animation finishes, it turns the
 * drawn card infos into resultCard and reloads the selector. When the selector is hidden, it
 * clears both animations' card infos, slides the selector away, and on return restores the main
 * window and reloads the gacha prices.
 */
using UnityEngine;
using System.Collections.Generic;

public class S105_GachaCardResult  : S104_CardSelectorSettings
{
	public S105_Animation_Gacha animOnceGacha;

	public S105_Animation_Gacha animTenGacha;

    public S105_GachaMenu menuRoot;

    public List<TDCardData> resultCard = new List<TDCardData>();

	/** デッキに挿入されているか */
	public override bool IsInDeck(TDCardData cardData) {
		// Returning false means no result card is ever marked as in the deck.
		return false;
	}
	
	/** 選択可能か */
	public override bool IsCanSelectCard(TDCardData cardData) {
		// Always false, so selection attempts that check this, such as the selector's OnSelect,
		// never go ahead.
		return false;
	}
	
	
	// カードリストを開く
	void OnEnable()
	{
        // Each activation flags the selector to be shown.
        isShowSelector = true;
    }

	public override void HideCardSelector()
	{
		//カード情報の片づけ
		S104_CardSelector script = cardSelector.GetComponent<S104_CardSelector>();
		// Clears the selector's card state before sliding it away.
		if(script != null)
		{
			script.Clear();
		}
		
		//カードリストのしまい
		animOnceGacha.cardInfo = null;
		// Clearing both sources means a later onFinished finds no card info to copy.
		animTenGacha.cardInfo = null;
		isHideSelector = true;
		if(cardSelector != null)
		{
			PlayCardSelectorAnimation(cardSelector, true, AnimationOrTween.Direction.Forward, null);
		}
		
		//親のスライドしまい終了後
		if(cardMainWindow != null)
		{
            // Plays the main window's animation in reverse; when it completes, OnShow_GachaMenu
            // runs.
            PlayCardSelectorAnimation(cardMainWindow, true, AnimationOrTween.Direction.Reverse, OnShow_GachaMenu);
		}
	}

    //リストカード情報の取得
    public override List<TDCardData> GetCardList()
    {
        return resultCard;
    }

    /// <summary>
    /// Rebuilds resultCard only while the selector is not being hidden. It prefers the single-draw
    /// animation's cards when that animation has any, and otherwise uses the ten-draw cards. It
    /// then reloads the selector and clears its current card.
    /// </summary>
    public void onFinished(TDActiveAnimation anim)
    {
        resultCard.Clear();

        TDSceneManager.instance.ShowBackground();
        if (!isHideSelector)
		{
            isShowSelector = true;
            S105_Animation_Gacha gachaAnim = (animOnceGacha.cardInfo != null) ? animOnceGacha : animTenGacha;
            if (gachaAnim.cardInfo != null)
            {
                foreach (ProtocolStruct.CardInfo card in gachaAnim.cardInfo)
                {
                    TDCardData carddata = new TDCardData(card);
                    resultCard.Add(carddata);
                }
            }

			S104_CardSelector script = cardSelector.GetComponent<S104_CardSelector>();
			if (script != null)
			{
				script.Unload();
				script.UpdateCardList();	// GUIのカード枚数を更新
				script.SetCurrentCard(null);	// 表示中のカード情報を0クリアする
			}
        }
        // Passes null, not anim, to the base handler.
        base.onFinished(null);
    }

    /// <summary>
    /// Resets the main window's z position to 0 and asks the menu to fetch gacha price info again.
    /// </summary>
    private void OnShow_GachaMenu( ActiveAnimation anim ) {
        //親表示位置も戻しておく
        Vector3 pos = cardMainWindow.transform.localPosition;
        pos.z = 0f;
        cardMainWindow.transform.localPosition = pos;

        menuRoot.GetGachaPriceInfos();
    }

    /// <summary>
    /// Empties the results and resets the selector's loaded data and current card without playing
    /// any animation.
    /// </summary>
    public void ClearSelector()
    {
        resultCard.Clear();
        S104_CardSelector script = cardSelector.GetComponent<S104_CardSelector>();
        if (script != null)
        {
            script.Unload();
            script.SetCurrentCard(null);
            script.Clear();
        }
    }
}
