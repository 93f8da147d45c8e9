/*
 * Shows one card's hp, attack, exp, rarity name and level beside a medium-size card image. Start
 * waits until the application reports it is initialized, then sets the card size and hides the
 * selected and used markers. SetCardData stores the data, fills the labels and loads the image.
 */
using System.Collections;
using UnityEngine;

public class S104_CardInfo : MonoBehaviour
{
    public UICard card;
    public UILabel hpLabel;
    public UILabel atkLabel;
    public UILabel expLabel;
    public UILabel levelLabel;
    public UILabel rareLabel;
    public TDCardData cardData;

    void Awake()
    {}

    IEnumerator Start()
    {
        // Yields one frame at a time until initialization is done.
        while (TDApplication.isInitialized == false)
            yield return 0;

        if (card != null)
        {
            card.setCardSize(Card.CardSize.M);
            
            if(card.selected != null)
               card.selected.enabled = false;
            if(card.used != null)
               card.used.enabled = false;
        }
    }

    public void SetCardData(TDCardData cardData)
    {
        this.cardData = cardData;
        // A null card is stored, but the labels and image keep their old content.
        if (cardData != null)
        {
            hpLabel.text = cardData.hp.ToString();
            atkLabel.text = cardData.atk.ToString();
            expLabel.text = cardData.exp.ToString();
            rareLabel.text = cardData.rarityName;
            // The level is shown against a fixed 999, for example level 5 reads "5/999".
            levelLabel.text = string.Format("{0}/999", cardData.level.ToString());

            if (card != null)
            {
                if(card.selected != null)
                   card.selected.enabled = false;
                if (card.used != null)
                    card.used.enabled = false;

                card.LoadTexture(cardData, Card.CardSize.M);
            }
        }
    }
}
