/*
 * Holds one player's quest state: life, mana, the draw deck and a trash list of the units dealt.
 * InitializeDeck must run first, since it creates both lists and sets the stats. drawCard then
 * deals from the front of the deck and records each dealt unit in trash, and deadCard looks a unit
 * up there to issue a new copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class S201_QuestUserData {
    public float life { get; set; }
    public float lifeMax { get; set; }
    public float mana { get; set; }
    public float manaMax { get; set; }
    public bool isLeaderSkillUsed { get; set; }
    public TDCardData leaderCard;
    public TDCardData guestCard;
    public List<S201_UnitData> deck { get; set; }
    public List<S201_UnitData> trash { get; set; }

    private List<TDCardData> deckMaster;

    public S201_QuestUserData() {
    }

    /// <summary>
    /// Returns true once life reaches zero and clamps it there, e.g. life 10 with 12 damage gives 0
    /// and true; negative damage raises life with no cap.
    /// </summary>
    public bool Damage(float damage) {
        life -= damage;
        if (0 >= life) {
            life = 0;
            return true;
        }
        else {
            return false;
        }
    }

    public void InitializeDeck(TDUserData data, ProtocolStruct.OtherPlayerInfo info, bool isTutorial = false) {
        Debug.Log("Initialize Deck");
        if (null != deck) {
            deck.Clear();
            deck = null;
        }
        if (null != trash) {
            trash.Clear();
            trash = null;
        }
        isLeaderSkillUsed = false;
        life = lifeMax = data.hp;
        manaMax = data.mp;
        mana = 0f;
        deckMaster = data.deckData;
        leaderCard = data.leaderCard;
        // A guest is made only when the other player's leader has a positive cardId, and it is
        // marked as a guest.
        if(info != null && info.leaderCard!=null && info.leaderCard.cardId>0){
            guestCard = new TDCardData(info.leaderCard);
            guestCard.isGuest = true;
            Debug.Log("guestCard is cardId" + guestCard.cardId);
        }else{
            guestCard = null;
            Debug.Log( "guestCard is null" );
        }
        deck = new List<S201_UnitData>();
        foreach (TDCardData cardData in deckMaster) {
            S201_UnitData unitData = new S201_UnitData(cardData, Side.Player);
            deck.Add(unitData);
        }

        // Near is listed first. Over deck.Count steps, a card whose attack type is not listed yet
        // is moved to the end and its type is listed, while k advances only past cards that stay
        // in place.
        if (isTutorial) {
            List<AtkType> atkTypeList = new List<AtkType>();
            atkTypeList.Add(AtkType.Near);
            int i = 0;
            for (int k = 0; i < deck.Count; i++) {
                S201_UnitData unitData = deck[k];
                if (atkTypeList.Contains(unitData.atkType)) {
                    k++;
                }
                else {
                    deck.Remove(unitData);
                    deck.Add(unitData);
                    atkTypeList.Add(unitData.atkType);
                }
            }
        }
        else {
            // Moves a random card to the end, deck.Count times.
            for (int k = 0; k < deck.Count; ++k) {
                int m = UnityEngine.Random.Range(0, deck.Count);
                S201_UnitData unitData = deck[m];
                deck.RemoveAt(m);
                deck.Add(unitData);
            }
        }

        // サポカードはリーダーの近所にいて欲しいので、geustCardが最初、leaderの順番
        if(guestCard != null) deck.Add(new S201_UnitData(guestCard, Side.Player)); // SideがPlayerの方が良い
        if(leaderCard != null) deck.Add(new S201_UnitData(leaderCard, Side.Player));

        // 反転して積むのは次弾表示の為
        deck.Reverse();
        Debug.Log("DeckLength:" + deck.Count.ToString());
        trash = new List<S201_UnitData>();
    }
    
    public S201_UnitData AddTrash( TDCardData data )
    {
        S201_UnitData ud = new S201_UnitData(data, Side.Player);
        trash.Add(ud);
        return ud;
    }

    public void AddDeck(S201_UnitData data) {
        deck.Add(data);
    }

    public S201_UnitData drawCard() {
        S201_UnitData data = null;
        // Returns null when the deck is empty or not yet created.
        if(null != deck && deck.Count > 0) {
            // Hands out a fresh unit copy; that copy goes to trash so deadCard can find it by
            // reference.
            data = new S201_UnitData(deck[0].cardData, Side.Player);
            trash.Add(data);
            deck.RemoveAt(0);
        }
        return data;
    }

    /// <summary>
    /// Returns a fresh copy only if the given instance is in trash by reference; the trash entry
    /// itself stays.
    /// </summary>
    public S201_UnitData deadCard(S201_UnitData data) {
        if (null != data) {
            S201_UnitData unitData = null;
            unitData = trash.Find((S201_UnitData c) => { return c == data; });
            if(null != unitData) {
                S201_UnitData newUnitData = new S201_UnitData(unitData.cardData, Side.Player);
                return newUnitData;
            }
        }
        return null;
    }

    /// <summary>
    /// Puts b first whenever a is Near; otherwise it orders by the numeric attack type value.
    /// </summary>
    private int SortWithTutorial(S201_UnitData a, S201_UnitData b) {
        if (AtkType.Near != a.atkType) {
            return (int)a.atkType - (int)b.atkType;
        }
        else {
            return 1;
        }
    }
}
