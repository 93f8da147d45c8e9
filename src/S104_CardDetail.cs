/*
 * Shows one card's details: name, level, exp, attack, hp, summon cost, attack type, rarity, skill
 * names and artwork. SetCardData fills or clears the fields and loads the texture. Start loads the
 * texture only when a card was assigned but not yet loaded, which isLoad tracks.
 */
using UnityEngine;


public class S104_CardDetail : MonoBehaviour {
	public delegate void OnChangeCard(TDCardData card);
	
	
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel expLabel;
	public UILabel atkLabel;
	public UILabel hpLabel;
	
	public UILabel normalSkillLabel;
	public UILabel leaderSkillLabel;
	
	public BitmapNumber costNumber;
	
	public S104_UIAtkType atkType;
	public S104_UIRarity rarity;
	
	public UICard card;

	public UIButton selectButton;
	public UILabel selectButtonLabel;
	
	public TDCardData cardData;
	public OnChangeCard onChangeCard;
	
	public Vector3 unitPosition = new Vector3(-180, -275, 0);
	
	/// <summary>
	/// When set, the level shows as current over max, e.g. 12/40.
	/// </summary>
	public bool isShowMaxLevel;
	
	/// <summary>
	/// Set once a texture load has started, so Start does not load the same card a second time.
	/// </summary>
	private bool isLoad;
	
	void Start() {
		if(card != null) {
			card.setCardSize(Card.CardSize.L);
			
			
			if(card.selected != null)
				card.selected.enabled = false;
			if(card.used != null)
				card.used.enabled = false;
			
			
			if(isLoad == false && cardData != null) {
				isLoad = true;
				card.LoadTexture(cardData, Card.CardSize.L);
			}
		}
	}
	
	public void OnStartScene() {
		if(card != null) {
			card.gameObject.SetActiveRecursively(true);
		}
	}
	
	public void OnRemoveScene() {
		TDSceneManager.instance.LockSceneChange();
		Unload();
		TDSceneManager.instance.UnlockSceneChange();
	}
	
	public void Unload() {
		if(card != null) {
			card.UnloadTexture();
		}
	}
	
	public void SetCardData(TDCardData cardData) {
		// Assigning the same owned card again (same seqId) is ignored, so stat changes on that
		// card are not redrawn; a null card always clears.
		if(cardData != null && this.cardData != null && this.cardData.seqId == cardData.seqId)
			return;
		this.cardData = cardData;

		if(cardData != null) {
			nameLabel.text = cardData.cardName;
			
			expLabel.text = "" + cardData.exp;
			atkLabel.text = "" + cardData.atk;
			hpLabel.text = "" + cardData.hp;
			
			if(isShowMaxLevel)
				levelLabel.text = string.Format("{0}/{1}", cardData.level, cardData.maxLv);
			else
				levelLabel.text = string.Format("{0}", cardData.level);
			
			costNumber.SetValue(cardData.summonCost);
			atkType.atkType = (AtkType)cardData.atkType;
			rarity.rarity = (Rarity)cardData.rarity;
			
			SkillMap skillMap = SkillMap.GetSkill(cardData.leaderSkillId);
			if(skillMap != null) {
				leaderSkillLabel.text = skillMap.skillName;
			}
			else {
				leaderSkillLabel.text = string.Empty;
			}
			
			skillMap = SkillMap.GetSkill(cardData.normalSkId);
			if(skillMap != null) {
				normalSkillLabel.text = skillMap.skillName;
			}
			else {
				normalSkillLabel.text = string.Empty;
			}
			
			if(card != null) {
				card.gameObject.SetActiveRecursively(true);
				isLoad = true;
				card.LoadTexture(cardData, Card.CardSize.L);
			}
			
			// The callback fires only for a non-null card.
			if(onChangeCard != null) {
				onChangeCard(cardData);
			}
		}
		else {
			// A null card empties every label, sets the cost to 0 and hides the artwork.
			nameLabel.text = normalSkillLabel.text =  leaderSkillLabel.text = hpLabel.text = atkLabel.text = expLabel.text = levelLabel.text = string.Empty;
			
			costNumber.SetValue(0);
			if(card != null) {
				card.UnloadTexture();
				card.gameObject.SetActiveRecursively(false);
			}
		}
		
	}
}
