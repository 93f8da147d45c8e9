/*
 * Runs the tutorial deck-building screen on top of CardSelectorSettings. OnStartScene clones the
 * leader and deck cards into deckData, binds each one to the table slot given by its role and
 * totals the deck cost. OnSelectCard puts a card into the slot held in changeCardIndex and keeps
 * deckCost in step. OnAdvicedDeck builds a suggested deck through staged GetTopCard searches over
 * cards sorted by strength, moves a preferred leader to the front with SetLeader and applies each
 * card through OnSelectCard. OnDeckBuild sends the deck to the server, and OnReceiveCrateDeck
 * stores the reply and returns to the card scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGacyaDeck : CardSelectorSettings
{
	public GameObject prefab;
	
    public TDUserData userData;
	
    public UITable deckTable;
	
	public UILabel skillLabel;
	public UILabel costLabel;
	public UILabel vmLabel;
	public UILabel cardLabel;
	
	public GameObject sortWindow;
	
    private List<TDCardData> deckData = new List<TDCardData>();

    /// <summary>
    /// One-based role of the slot to fill next. OnDeckChange or the auto-build loop sets it before
    /// OnSelectCard runs.
    /// </summary>
    private int changeCardIndex;
	
	private int deckCost;
	/// <summary>
	/// Lowest deck cost among all owned cards. OnAdvicedDeck sets it, and GetTopCard uses it for
	/// its early feasibility check.
	/// </summary>
	private int minCost;	

    protected override string SettingKey
    {
        get { return "CardBuildDeck_"; }
    }

    private void OnStartScene()
    {
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);

        // TDCardDataをClone後になにか変更が行われた状態のものがdeckDataに格納されたままになっていることがある.
        deckData.Clear();

        userData = TDDataManager.instance.userData;

	    List<Transform> tableChildren = deckTable.children;

		string lName = string.Empty;
		
        if(userData.leaderCard != null)
		{
			SkillMap sm = SkillMap.GetSkill( userData.leaderCard.leaderSkillId );
			if( sm != null ) {
				lName = sm.skillName;
			}
			
			// The leader goes in first. Cards are cloned so that edits on this screen do not touch
			// userData.
			deckData.Add(userData.leaderCard.Clone() as TDCardData);
		}

		// カードの情報を取得.
        foreach (TDCardData card in userData.deckData)
        {
            deckData.Add(card.Clone() as TDCardData);
		}
		
		deckCost = 0;
		
        foreach (TDCardData card in deckData)
        {
            // Roles are one-based, so role 1 binds to tableChildren[0].
            S104_UITableCardItem item = tableChildren[card.role - 1].GetComponent<S104_UITableCardItem>();
		
			//カード情報設定
            item.card = card;

			deckCost += card.deckCost;
        }

        if (userData != null)
        {
			// NGUI colour codes show the total in red when it exceeds the limit, for example
			// 55/50.
			if( deckCost <= userData.deckCost ) {
				costLabel.text = string.Format("{0}/{1}", deckCost, userData.deckCost);
			} else {
				costLabel.text = string.Format("[FF0000]{0}/{1}[FFFFFF]", deckCost, userData.deckCost);
			}
        }
		
		skillLabel.text = lName;
	}

    private void OnRemoveScene()
    {
        deckData.Clear();
    }
	
	public override int GetDeckCost()
	{
		return deckCost;
	}


    public override bool IsShowCard(TDCardData cardData)
    {
        return true;
    }

    public override bool IsCanSelectCard(TDCardData cardData)
	{
		// A card whose seqId is already in deckData cannot be picked a second time.
		bool res = true;
		foreach (TDCardData chk in deckData)
		{
			if (chk != null && chk.seqId == cardData.seqId)
			{
				res = false;
				break;
			}
		}
		return res;
	}

	public override bool IsInDeck( TDCardData cardData )
	{
		foreach (TDCardData chk in deckData) {
			if (chk != null && chk.seqId == cardData.seqId) {
				return true;
			}
		}
		return false;
	}

    public override bool OnSelectCard(TDCardData cardData)
    {
        Debug.Log("OnSelectCard");

        CardSelector cs = cardSelector.GetComponent<CardSelector>();

        cs.isInitialized = false;

        TDCardData changeCard = cardData.Clone() as TDCardData;
		
		// The card takes the role of the slot being replaced before the slot is looked up.
		changeCard.role = changeCardIndex;

        List<Transform> tableChildren = deckTable.children;

        S104_UITableCardItem item = tableChildren[changeCard.role - 1].GetComponent<S104_UITableCardItem>();
		
        item.card = changeCard;
		
        // If a card already holds this role, the old card's cost is swapped for the new one.
        TDCardData removeCard = deckData.Find(o => o.role == changeCard.role);
		
		if (removeCard != null) {
			deckCost -= removeCard.deckCost; 

			deckData.Remove(removeCard);
		}
		
		// For example, a total of 40 with an 8-cost card replaced by a 12-cost card becomes 40 - 8
		// + 12 = 44.
		deckCost += changeCard.deckCost; 
		deckData.Add(changeCard);
		
		if( deckCost <= userData.deckCost ) {
			costLabel.text = string.Format("{0}/{1}", deckCost, userData.deckCost);
		} else {
			costLabel.text = string.Format("[FF0000]{0}/{1}[FFFFFF]", deckCost, userData.deckCost);
		}

        return true;
    }

	public void OnAdvicedDeck() {

		Debug.Log("OnAdvicedDeck");

		TDUserData userData = TDDataManager.instance.userData;
        List<TDCardData> cardlist = userData.cardData;

		List<TDCardData> advicedDeck = new List<TDCardData>();
		
		// Sorted by hp + atk, highest first, so every later search tries the strongest cards
		// first.
		cardlist = new List<TDCardData>(TDAlgorithm.MergeSort<TDCardData>(cardlist, (a,b)=>{
				return (b.hp + b.atk)-(a.hp + a.atk);
			}));

		bool isAdviced = false;
		
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true, false);
		
		minCost = int.MaxValue;
		foreach (TDCardData data in cardlist) {
			if (data.deckCost < minCost) {
				minCost = data.deckCost;
			}
		}
		
		// First pass: Near and Wide attack types only.
		List<TDCardData> searchTmp = cardlist.FindAll((a)=>{
			AtkTypeCategory atc = TDCardUtility.GetAtkTypeCategory((AtkType)a.atkType);
			if (atc == AtkTypeCategory.Near || atc == AtkTypeCategory.Wide) {
				return true;
			}
			return false;
		});
		
		// Random.Range on ints excludes the upper bound, so the first pass aims for 3 or 4 cards.
		// If this pass fails, the staged build is skipped and the fallback below runs.
		if (GetTopCard(searchTmp,advicedDeck,0,0,UnityEngine.Random.Range(3,5))) {

			int costTmp = 0;
			
			foreach (TDCardData card in advicedDeck) {
				costTmp += card.deckCost;
			}
			
			// char
			searchTmp = cardlist.FindAll((a)=>{

				AtkTypeCategory atc;

				foreach (TDCardData data in advicedDeck) {
					if (data.seqId == a.seqId) {
						return false;
					}
				}

				atc = TDCardUtility.GetAtkTypeCategory((AtkType)a.atkType);

				if (atc == AtkTypeCategory.Heal || atc == AtkTypeCategory.Cheer) {
					return true;
				}
				return false;
			});

			// Range(-1,2) gives -1, 0 or 1, and the clamp turns that into 0, 0 or 1, so one Heal
			// or Cheer card is added with a chance of one in three. The result is not checked, so
			// this pass may add nothing.
			GetTopCard(searchTmp, advicedDeck, costTmp, 0,advicedDeck.Count + ((Mathf.Clamp(UnityEngine.Random.Range(-1,2),0,2))));

			costTmp = 0;
			foreach (TDCardData card in advicedDeck) {
				costTmp += card.deckCost;
			}

			// EX
			searchTmp = cardlist.FindAll((a)=>{
				
				foreach (TDCardData data in advicedDeck) {
					if (data.seqId == a.seqId) {
						return false;
					}
				}
				
				AtkTypeCategory atc = TDCardUtility.GetAtkTypeCategory((AtkType)a.atkType);
				if (atc == AtkTypeCategory.Range) {
					return true;
				}
				return false;
			});
			
			// Adds between 0 and 2 Range cards, as far as cost allows.
			GetTopCard(searchTmp, advicedDeck, costTmp,0, advicedDeck.Count + (UnityEngine.Random.Range(0,3)));

			costTmp = 0;
			foreach (TDCardData card in advicedDeck) {
				costTmp += card.deckCost;
			}

			// legs
			searchTmp = cardlist.FindAll((a)=>{
				
				foreach (TDCardData data in advicedDeck) {
					if (data.seqId == a.seqId) {
						return false;
					}
				}

				AtkTypeCategory atc = TDCardUtility.GetAtkTypeCategory((AtkType)a.atkType);
				if (atc != AtkTypeCategory.Near && atc != AtkTypeCategory.Wide
					&& atc != AtkTypeCategory.Heal && atc != AtkTypeCategory.Cheer) {
					return true;
				}
				return false;
			});

			// Fills the deck to ten from the remaining categories. Only this pass's success,
			// together with the cost check below, accepts the staged deck.
			if (GetTopCard(searchTmp, advicedDeck, costTmp,0, 10)) {

				costTmp = 0;
				foreach (TDCardData card in advicedDeck) {
					costTmp += card.deckCost;
				}

				if (costTmp <= this.userData.deckCost) {

					SetLeader(advicedDeck);
					
					// Slot i + 1 receives advicedDeck[i], so the leader that SetLeader placed
					// first lands in role 1.
					for (int i = 0; i < advicedDeck.Count;i++) {
						changeCardIndex = i + 1;
						OnSelectCard(advicedDeck[i]);
					}
					
					isAdviced = true;
				}
			}
		}
		
		if (! isAdviced) {
			
			// Fallback: the first ten cards in strength order that fit under the cost limit, drawn
			// from all owned cards.
			advicedDeck.Clear();
			if (GetTopCard(cardlist,advicedDeck,0,0,10)) {
				SetLeader(advicedDeck);
				
				for (int i = 0; i < advicedDeck.Count;i++) {
					changeCardIndex = i + 1;
					OnSelectCard(advicedDeck[i]);
				}

				isAdviced = true;
			} else {
				// On failure the indicator is hidden and the dialog is shown.
				TDSceneManager.instance.indicator.HideIndicator();
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, base.gameObject, "隊伍編成失敗", "隊伍自動編成", false);
				return;
			}
		}

		
		TDSceneManager.instance.indicator.HideIndicator();
		
	}
	public void SetLeader(List<TDCardData> advicedDeck) {

		// Leader candidates are cards whose leader skill carries both the AtkSpeedChange and the
		// MoveSpeedChange flags. If none are found, the deck order stays as it is.
		List<TDCardData> leaderSearch = advicedDeck.FindAll((a)=>{

			SkillMap sMap = SkillMap.GetSkill( a.leaderSkillId );
			if (sMap == null) {
				return false;
			}
			
			EnchantEffect eff = (EnchantEffect)(sMap.addEffectType);
			
			if ((eff & EnchantEffect.AtkSpeedChange) == EnchantEffect.AtkSpeedChange
				&& (eff & EnchantEffect.MoveSpeedChange) == EnchantEffect.MoveSpeedChange) {
				return true;
			}
			return false;
		});
		
		if (leaderSearch.Count <= 0) {
			return;
		}

		//バイキルトなら優先で
		leaderSearch.Sort((a,b)=>{
			SkillMap asm = SkillMap.GetSkill(a.leaderSkillId);
			SkillMap bsm = SkillMap.GetSkill(b.leaderSkillId);
			//上昇率が同じならば
			if (asm.addEffectRate == bsm.addEffectRate) {
				//時間が同じならば
				if (asm.addEffectTime == bsm.addEffectTime) {
					// When rate and time both match, the larger skillId sorts first.
					return bsm.skillId - asm.skillId;
				}
				//上昇率が高い方を優先.
				if (asm.addEffectRate > bsm.addEffectRate) {
					return -1;
				}
				return 1;
			}
			if (asm.addEffectRate > bsm.addEffectRate) {
				return -1;
			}
			return 1;
		});

		// The chosen leader is moved to index 0, which becomes role 1.
		advicedDeck.Remove(leaderSearch[0]);
		advicedDeck.Insert(0, leaderSearch[0]);
	}
	
	/// <summary>
	/// Depth-first search with backtracking. It adds cards in list order from index onward until
	/// advicedDeck holds count cards, and removes a card again when no completion follows from it.
	/// </summary>
	public bool GetTopCard(List<TDCardData> cardlist,List<TDCardData> advicedDeck,int cost,int index,int count) {

		// Prunes a branch when even the cheapest cards cannot fill the remaining slots of ten.
		// With a limit of 50, cost 30, 6 cards held and minCost 6, the check gives 30 + 4 * 6 = 54
		// > 50, so the call returns false.
		if (cost + (10 - advicedDeck.Count) * minCost > userData.deckCost) {
			return false;
		}
		
		if (advicedDeck.Count >= count) {
			return true;
		}
		bool isBaseIndex = (index == 0);
		for (int i = index; i < cardlist.Count; i++) {
			TDCardData target = cardlist[i];
		//カードの上限コストを超えていた場合は除く.	
			if (cost + target.deckCost >= userData.deckCost) {
				continue;
			}
		//上限は超えていない場合はリストにいれて.
			advicedDeck.Add(target);
		//カードの数が十になった場合はそのまま終了.
			if (advicedDeck.Count >= count) {
				return true;
			}
		//そこから次のカードを見ていって...
			if (GetTopCard(cardlist,advicedDeck,cost + target.deckCost ,i + 1, count)) {
				return true;
			}
		//知らなかったら次のカードを探。
			advicedDeck.Remove(target);
			
			if (isBaseIndex) {
				// Only the outermost call reports progress. With 20 cards, i = 10 shows 0.5.
				TDSceneManager.instance.indicator.progress = (float)i/cardlist.Count;
			}
		}
		
		return false;
	}

    public void OnTapCloseDeckBuild()
    {
		
		TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card, null);
    }

    public void OnDeckChange(TDCardData card)
    {
        Debug.Log("OnDeckChange");

        changeCardIndex = card.role;

        ShowCardSelector(card);
    }


    public void OnDeckBuild()
    {
		if( deckCost > userData.deckCost )
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, string.Empty, null, "編成COST已超過", "COST超過", false);
			return;
		}
		
        if (deckData.Count != 0)
        {
            // The listener is registered before the request is sent. The reply arrives in
            // OnReceiveCrateDeck by method name.
            TDProtocolManager.AddProtocolListener(ProtocolId.CreateDeck, gameObject, "OnReceiveCrateDeck", 0, false);

            var service = new ProtocolService.CreateDeck();

            service.request.deckId   = 1;
            // Ten fixed slots indexed by role - 1. Roles with no card leave their slot null.
            ProtocolStruct.DeckCard[] deckCards = new ProtocolStruct.DeckCard[10];
            List<Transform> tableChildren = deckTable.children;

            foreach (TDCardData card in deckData)
            {
                ProtocolStruct.DeckCard deckCard = new ProtocolStruct.DeckCard();

                deckCard.seqId = card.seqId;
                deckCard.role  = card.role;

                deckCards[deckCard.role - 1] = deckCard;
            }

            service.request.cards = deckCards;

            TDProtocolManager.Request(service, IndicatorPosition.Center);
        }
    }

    public void OnReceiveCrateDeck(CommonProtocolEvent prt_event)
    {
        // The listener is removed as soon as the reply arrives, so a later request must register
        // it again.
        TDProtocolManager.RemoveProtocolListener(gameObject);
        var service = prt_event.protocolService as ProtocolService.CreateDeck;

        TDDataManager.instance.userData.SetCreateDeckResponse(service);
		
		TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card, null);
    }

    public override void OnReturn()
    {
        base.OnReturn();
    }
}
