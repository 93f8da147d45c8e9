/*
 * Shows a guest player's leader card in a detail panel. Assigning guestData unloads the card
 * texture and marks the panel dirty; the next Update calls Refresh once, which fills name, stats,
 * level, cost, attack type, rarity and skills, scaling attack, HP and cost by favorable when one
 * is set. OK and Back clear the panel and report Dialog.OK or Dialog.No through onTapButton.
 */
using UnityEngine;

public class S103_GuestCardDetail : MonoBehaviour
{

    public delegate void OnTapButton( Dialog result );

    public UILabel guestNameLabel;
    public UILabel cardNameLabel;
    public UILabel levelLabel;
    public UILabel atkTitleLabel;
    public UILabel hpTitleLabel;
    public UILabel atkLabel;
    public UILabel hpLabel;
    public BitmapNumber costNumber;
    public S104_UIAtkType atkType;
    public S104_UIRarity rarity;
    public UICard card;
    public S103_GuestCardDetail.OnTapButton onTapButton;
    public UILabel normalSkillLabel;
    public UILabel leaderSkillLabel;

    private ProtocolStruct.OtherPlayerInfo _guestData;
    public FavorableQuestMap favorable;

    public ProtocolStruct.OtherPlayerInfo guestData
    {
        get
        {
            return _guestData;
        }
        set
        {
            // Compared by reference; assigning the same object again neither unloads nor
            // refreshes.
            if (_guestData != value)
            {
                _guestData = value;
                Unload();
                _isDirty = true;
            }
        }
    }

    /// <summary>
    /// Starts true, so the first Update after Start's Clear runs Refresh; with no guest data
    /// Refresh just clears again.
    /// </summary>
    private bool _isDirty = true;

    private void Start()
    {
        Clear();

        if (card != null)
        {
            card.setCardSize(Card.CardSize.L);

            if (card.selected != null)
            {
                card.selected.enabled = false;
            }

            if (card.used != null)
            {
                card.used.enabled = false;
            }
        }
    }

    public void Unload()
    {
        if (card != null)
        {
            card.UnloadTexture();
        }
    }

    public void Update()
    {
        if (!_isDirty)
        {
            return;
        }

        _isDirty = false;
        Refresh();
    }

    public void Clear()
    {
		leaderSkillLabel.text			= 
		normalSkillLabel.text			= 
		hpLabel.text                = atkLabel.text				=
        levelLabel.text             = cardNameLabel.text		= guestNameLabel.text							= string.Empty;

        costNumber.SetValue(0);
        atkType.atkType = AtkType.None;
        rarity.rarity = Rarity.C;

        // The card is emptied, its texture unloaded and its object hidden; Refresh shows it again
        // once guest data exists.
        card.cardData = null;
        Unload();
        card.gameObject.SetActiveRecursively(false);
    }

    public void Refresh()
    {
        if (_guestData == null)
        {
            Clear();
            return;
        }

        TDCardData cardData     = new TDCardData(_guestData.leaderCard);
        guestNameLabel.text     = _guestData.nickname + "的" ;

        cardNameLabel.text      = cardData.cardName;

		int baseAtk = cardData.atk;
		int baseHp = cardData.hp;
		int baseCost = cardData.summonCost;
		string attributeColor = string.Empty;
        if(favorable!=null)
        {
    		// The red colour tag is prefixed to stat and title labels only when modifiers are
    		// applied.
    		attributeColor = "[ff0000]";
    		// Modifiers are in ten-thousandths: atk 1200 with atkMod 15000 gives 1800, and the int
    		// cast drops any fraction.
    		baseAtk = (int)(baseAtk * favorable.atkMod / 10000.0f);
    		baseHp  = (int)(baseHp * favorable.hpMod / 10000.0f);
    		baseCost = (int)(baseCost * favorable.costMod / 10000.0f);
        }
		
		atkLabel.text		    = attributeColor + baseAtk.ToString();
		hpLabel.text		    = attributeColor + baseHp.ToString();
		
		if(atkTitleLabel != null){
			atkTitleLabel.text	    = attributeColor + "攻擊力";
		}
		
		if(hpTitleLabel != null){
			hpTitleLabel.text	    = attributeColor + "HP";
		}

        // Level shows as current over maximum, for example 35/50.
        levelLabel.text         = string.Format("{0}/{1}", cardData.level, cardData.maxLv);
        costNumber.SetValue     (baseCost);

        atkType.atkType         = (AtkType)cardData.atkType;
        rarity.rarity           = (Rarity)cardData.rarity;

        // A skill that GetSkill does not find leaves its label empty.
        SkillMap leaderSkill = SkillMap.GetSkill(cardData.leaderSkillId);
        leaderSkillLabel.text   = leaderSkill != null ? leaderSkill.skillName : string.Empty;
        SkillMap normalSkill = SkillMap.GetSkill(cardData.normalSkId);
        normalSkillLabel.text   = normalSkill != null ? normalSkill.skillName : string.Empty;
		

        if (card != null)
        {
            card.gameObject.SetActiveRecursively(true);
            card.LoadTexture(cardData, Card.CardSize.L);
        }
    }

    private void OnOk()
    {
        Clear();

        if (onTapButton != null)
        {
            onTapButton.Invoke(Dialog.OK);
        }
    }

    private void OnBack()
    {
        Clear();

        if (onTapButton != null)
        {
            onTapButton.Invoke(Dialog.No);
        }
    }
}
