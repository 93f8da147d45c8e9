/*
 * Lets the player edit a ten-slot deck. OnStartScene copies the leader and deck cards into
 * deckData as clones and places each in the table child at index role minus 1. OnDeckChange
 * records a slot, and the later OnSelectCard call swaps the chosen card into it and keeps deckCost
 * in step. OnAdvicedDeck builds a deck automatically with the backtracking search GetTopCard,
 * moves a leader to the front with SetLeader and feeds the result through OnSelectCard slot by
 * slot. OnDeckBuild sends deckData to the server, and OnReceiveCrateDeck stores the reply and
 * leaves the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using P31.Json;

public class S104_CardBuildDeck : CardSelectorSettings
{
	protected override string SettingKey { get { return "CardBuildDeck_"; } }
	public GameObject prefab;
	public TDUserData userData;
	
	public UITable deckTable;
	public UILabel skillLabel;
	public UILabel costLabel;
	public UILabel vmLabel;
	public UILabel cardLabel;
	public GameObject sortWindow;
	
	/// <summary>
	/// Cloned cards for the edited deck; each entry's role is its 1-based slot, and the matching
	/// table child sits at index role minus 1.
	/// </summary>
	private List<TDCardData> deckData = new List<TDCardData>();
	/// <summary>
	/// The 1-based slot that the next OnSelectCard fills; it is set by OnDeckChange or by the
	/// auto-build loop.
	/// </summary>
	private int changeCardIndex;
	
	/// <summary>
	/// Sum of deckCost over deckData, kept in step by OnStartScene and OnSelectCard and compared
	/// with userData.deckCost.
	/// </summary>
	private int deckCost;
	/// <summary>
	/// Smallest deckCost among the owned cards, computed in OnAdvicedDeck and used by GetTopCard to
	/// prune.
	/// </summary>
	private int minCost;
	
	void OnStartScene() {
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		
		NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		
		deckData.Clear();
		userData = TDDataManager.instance.userData;
		
		List<Transform> children = deckTable.children;
		
		string skillLabelStr = string.Empty;
		
		
		if(userData.leaderCard != null) {
			SkillMap skillMap = SkillMap.GetSkill(userData.leaderCard.leaderSkillId);
			if(skillMap != null) {
				skillLabelStr = skillMap.skillName;
			}
			deckData.Add(userData.leaderCard.Clone() as TDCardData);
		}
		
		foreach(TDCardData cardData in userData.deckData) {
			deckData.Add(cardData.Clone() as TDCardData);
		}
		
		deckCost = 0;
		foreach(TDCardData cardData in deckData) {
			// A role outside 1 to the table's child count throws here, so roles must be 1-based
			// slot numbers.
			S104_UITableCardItem cardItem = children[cardData.role - 1].GetComponent<S104_UITableCardItem>();
			cardItem.card = cardData;
			deckCost += cardData.deckCost;
		}
	
		if(userData != null) {
			// The [FF0000]...[FFFFFF] markup colors the count red when the deck exceeds the
			// allowed cost, e.g. 105/100.
			if(deckCost <= userData.deckCost)
				costLabel.text = string.Format("{0}/{1}", deckCost, userData.deckCost);
			else
				costLabel.text = string.Format("[FF0000]{0}/{1}[FFFFFF]", deckCost, userData.deckCost);
			
			vmLabel.text = string.Format("{0}", userData.vm);
			cardLabel.text = string.Format("{0}/{1}", userData.cardData.Count, userData.storageCnt);
		}
		
		skillLabel.text = skillLabelStr;
	}
	
	void OnRemoveScene() {
		deckData.Clear();
	}
	
	public override int GetDeckCost()
	{
		return deckCost;
	}
	
	public override bool IsShowCard(TDCardData cardData) {
		return true;
	}
	
	/// <summary>
	/// A card whose seqId is already in the deck cannot be picked again, so one owned card cannot
	/// be chosen for a second slot through the selector.
	/// </summary>
	public override bool IsCanSelectCard(TDCardData cardData) {
		bool result = true;
		foreach(TDCardData deck in deckData) {
			if(deck != null && deck.seqId == cardData.seqId) {
				result = false;
				break;
			}
		}
		
		return result;
	}
	
	public override bool IsInDeck(TDCardData cardData) {
		foreach(TDCardData deck in deckData) {
			if(deck != null && deck.seqId == cardData.seqId) {
				return true;
			}
		}
		return false;
	}
	
	public override bool OnSelectCard(TDCardData cardData) {
		Debug.Log("OnSelectCard");
		
		CardSelector cardSelector = this.cardSelector.GetComponent<CardSelector>();
		cardSelector.isInitialized = false;
		
		TDCardData changeCard = cardData.Clone() as TDCardData;
		
		// The clone takes the target slot as its role; the table item, the lookup of the replaced
		// card and the server request all use this role.
		changeCard.role = changeCardIndex;
		
		List<Transform> children = deckTable.children;
		
		S104_UITableCardItem cardItem = children[changeCard.role - 1].GetComponent<S104_UITableCardItem>();
		cardItem.card = changeCard;
		
		// An empty slot gives null, in which case no outgoing cost is subtracted
		// below.
		TDCardData exceptCard = deckData.Find(o => o.role == changeCard.role);
		
		
		if(exceptCard != null) deckCost -= exceptCard.deckCost;
		deckData.Remove(exceptCard);
		deckCost += changeCard.deckCost;
		deckData.Add(changeCard);
		if(deckCost <= userData.deckCost)
			costLabel.text = string.Format("{0}/{1}", deckCost, userData.deckCost);
		else
			costLabel.text = string.Format("[FF0000]{0}/{1}[FFFFFF]", deckCost, userData.deckCost);
		
		return true;
	}
	
	public void OnAdvicedDeck() {
		Debug.Log("OnAdvicedDeck");
		
		TDUserData userData = TDDataManager.instance.userData;
		
		List<TDCardData> cardlist = userData.cardData;
		List<TDCardData> advicedDeck = new List<TDCardData>();
		
		// The comparator subtracts a's hp plus atk from b's, ranking the stronger card first, so
		// the search below tries high-stat cards before weaker ones.
		cardlist = new List<TDCardData>(TDAlgorithm.MergeSort(cardlist, (a,b)=> b.hp + b.atk - (a.hp+a.atk)));
		
		bool isAdviced = false;
		
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage);
		
		// Lowest cost of any owned card; GetTopCard assumes every empty slot costs at least this
		// much.
		minCost = int.MaxValue;
		foreach(TDCardData card in cardlist) {
			if(card.deckCost < minCost) minCost = card.deckCost;
		}
		
		// Stage one picks 3 or 4 Near or Wide cards, since integer Random.Range excludes its upper
		// bound; the later stages run only if this stage succeeds.
		if(GetTopCard(cardlist.FindAll(a => {
			  AtkTypeCategory atkType = TDCardUtility.GetAtkTypeCategory((AtkType)a.atkType);
			  return atkType == AtkTypeCategory.Near ||
				  atkType == AtkTypeCategory.Wide;
		  }), advicedDeck, 0, 0,
		   Random.Range(3, 5)
		)){
			int cost = 0;
			foreach(TDCardData card in advicedDeck) cost += card.deckCost;
			
			// Stage two adds 0 or 1 Heal or Cheer card: Random.Range(-1, 2) gives -1, 0 or 1, and
			// the clamp turns -1 into 0. Its result is ignored, because a failed GetTopCard leaves
			// advicedDeck as it was.
			GetTopCard(cardlist.FindAll(a => {
				foreach(TDCardData deck in advicedDeck) {
					 if(deck.seqId == a.seqId) return false;
				}
				
				AtkTypeCategory atkType = TDCardUtility.GetAtkTypeCategory((AtkType)a.atkType);
				return atkType == AtkTypeCategory.Heal||
					atkType == AtkTypeCategory.Cheer;
			}), advicedDeck, cost, 0, advicedDeck.Count + Mathf.Clamp(Random.Range(-1, 2), 0, 2));
			
			cost = 0;
			foreach(TDCardData card in advicedDeck) cost += card.deckCost;
			
			// Stage three adds 0 to 2 Range cards and, like stage two, ignores failure.
			GetTopCard(cardlist.FindAll(a => {
				foreach(TDCardData deck in advicedDeck) {
					 if(deck.seqId == a.seqId) return false;
				}
				
				AtkTypeCategory atkType = TDCardUtility.GetAtkTypeCategory((AtkType)a.atkType);
				return atkType == AtkTypeCategory.Range;
			}), advicedDeck, cost, 0, advicedDeck.Count + Random.Range(0, 3));
			
			cost = 0;
			foreach(TDCardData card in advicedDeck) cost += card.deckCost;
			
			// Stage four fills up to 10 with any card that is not Near, Wide, Heal or Cheer, which
			// includes Range cards left over from stage three.
			if(GetTopCard(cardlist.FindAll(a => {
				foreach(TDCardData deck in advicedDeck) {
					 if(deck.seqId == a.seqId) return false;
				}
				
				AtkTypeCategory atkType = TDCardUtility.GetAtkTypeCategory((AtkType)a.atkType);
				return !(atkType == AtkTypeCategory.Near ||
					atkType == AtkTypeCategory.Wide ||
					atkType == AtkTypeCategory.Heal ||
					atkType == AtkTypeCategory.Cheer);
			}), advicedDeck, cost, 0, 10)) {
				
				cost = 0;
				foreach(TDCardData card in advicedDeck) cost += card.deckCost;
			
				// Only a deck within the cost limit is applied; the leader is moved to index 0
				// first so that it lands in slot 1.
				if(cost <= userData.deckCost) {
					SetLeader(advicedDeck);
					
					for(int i = 0; i < advicedDeck.Count; i++) {
						// Slots are assigned in list order starting at 1, each through
						// OnSelectCard, so deckData, the table items and deckCost change together.
						changeCardIndex = i + 1;
						OnSelectCard(advicedDeck[i]);
					}
					
					isAdviced = true;
				}
			}
		}
		
		// The fallback ignores attack types and takes the first ten-card combination from the
		// stat-sorted list that fits the cost limit.
		if(isAdviced == false) {
			advicedDeck.Clear();
			
			if(GetTopCard(cardlist, advicedDeck, 0, 0, 10)) {
				SetLeader(advicedDeck);
					
				for(int i = 0; i < advicedDeck.Count; i++) {
					changeCardIndex = i + 1;
					OnSelectCard(advicedDeck[i]);
				}
				isAdviced = true;
			}
			else {
				// The loading indicator is hidden before the early return so it does not stay
				// behind the dialog.
				TDSceneManager.instance.indicator.HideIndicator();
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, gameObject, "隊伍編成失敗", "隊伍自動編成");
				return;
			}
		}
		
		TDSceneManager.instance.indicator.HideIndicator();
	}
	
	/// <summary>
	/// Moves the best leader candidate to index 0 and otherwise leaves the order alone; if no card
	/// qualifies, the list is unchanged.
	/// </summary>
	public void SetLeader(List<TDCardData> advicedDeck) {
		
		List<TDCardData> cards = advicedDeck.FindAll(
			a => {
				SkillMap skillMap = SkillMap.GetSkill(a.leaderSkillId);
				// A card without a leader skill is not a leader candidate.
				if(skillMap == null) return false;
				EnchantEffect addEffect = (EnchantEffect)skillMap.addEffectType;
				
				// Both speed flags must be set in the skill's effect bitmask; for example, a skill
				// with only AtkSpeedChange is rejected.
				if((addEffect & EnchantEffect.AtkSpeedChange) == EnchantEffect.AtkSpeedChange && 
					(addEffect & EnchantEffect.MoveSpeedChange) == EnchantEffect.MoveSpeedChange)
					return true;
				
				return false;
			}
		);
		
		if(cards.Count <= 0) return;
		
		// A higher addEffectRate sorts first; when the rate and addEffectTime are both equal, the
		// higher skillId wins.
		cards.Sort((a,b) => {
				SkillMap skillMapA = SkillMap.GetSkill(a.leaderSkillId);
				SkillMap skillMapB = SkillMap.GetSkill(b.leaderSkillId);
				
				if(skillMapA.addEffectRate == skillMapB.addEffectRate) {
					if(skillMapA.addEffectTime == skillMapB.addEffectTime) {
						return skillMapB.skillId - skillMapA.skillId;
					}
					else if(skillMapA.addEffectRate > skillMapB.addEffectRate) {
						return -1;	
					}
					return 1;
				}
				else if(skillMapA.addEffectRate > skillMapB.addEffectRate) {
					return -1;
				}
				return 1;
			}
		);
		
		advicedDeck.Remove(cards[0]);
		advicedDeck.Insert(0, cards[0]);
	}
	
	/// <summary>
	/// Depth-first backtracking: it walks cardlist from index, adds each card that keeps the
	/// running cost below userData.deckCost, and recurses from the next position until advicedDeck
	/// holds count cards. On true the picks stay in advicedDeck. On false every card it added has
	/// been removed again, so the list is back as the caller passed it.
	/// </summary>
	public bool GetTopCard(List<TDCardData> cardlist, List<TDCardData> advicedDeck, int cost, int index, int count) {
		bool result = false;
		
		// Prunes when even the cheapest cards could not fill all ten slots: with limit 100, cost
		// 60, 6 cards picked and minCost 12, 60 + 4 × 12 = 108 > 100, so the branch fails.
		if(cost + (10 - advicedDeck.Count) * minCost > userData.deckCost) {
			return false;
		}
		
		if(advicedDeck.Count >= count) {
			return true;
		}
		
		// Only the outermost call, at index 0, reports progress, so nested calls leave the
		// indicator alone.
		bool isLoop = index == 0;
		
		
		for(int i = index; i < cardlist.Count; i++) {
			
			TDCardData card = cardlist[i];
			
			// A card that would bring the total to the limit or beyond is skipped; reaching the
			// limit exactly also skips.
			if(cost + card.deckCost >= userData.deckCost) {
				continue;
			}
			
			advicedDeck.Add(card);
			
			if(advicedDeck.Count >= count) {
				return true;
			}
			
			// Recursing from i+1 uses each card at most once and visits combinations in list
			// order.
			result = GetTopCard(cardlist, advicedDeck, cost + card.deckCost, i+1, count);
			
			if(result == true) {
				return true;
			}
			
				
			advicedDeck.Remove(card);
			
			if(isLoop) {
				// For example, after position 5 of 20 cards, progress shows 0.25.
				TDSceneManager.instance.indicator.progress = (float)i/(float)cardlist.Count;
			}
		}

		return false;
	}
	
	public void OnTapCloseDeckBuild() {
		TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card, null);
	}
	
	public void OnDeckChange(TDCardData card) {
		Debug.Log("OnDeckChange");
		
		// Remembers the tapped slot; the selector's OnSelectCard callback then replaces the card
		// in that slot.
		changeCardIndex = card.role;
		
		ShowCardSelector(card);
	}
	
	public void OnDeckBuild() {
		// Nothing is sent while the deck is over cost, and an empty deck sends nothing either.
		if(deckCost > userData.deckCost) {
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, string.Empty, null, "請重新編成隊伍", "已超過最大COST");
			return;
		}
		
		if(deckData.Count == 0) return;
		
		// The handler is named by string, so this must match OnReceiveCrateDeck below.
		TDProtocolManager.AddProtocolListener(ProtocolId.CreateDeck, gameObject, "OnReceiveCrateDeck");
		
		ProtocolService.CreateDeck ps = new ProtocolService.CreateDeck();
		
		ps.request.deckId = 1;
		// The request array has one entry per slot, indexed by role minus 1; slots with no card
		// stay null, and a role above 10 would throw.
		ProtocolStruct.DeckCard[] cards = new ProtocolStruct.DeckCard[10];
		List<Transform> children = deckTable.children;
		
		foreach(TDCardData cardData in deckData) {
			ProtocolStruct.DeckCard deckCard = new ProtocolStruct.DeckCard();
			deckCard.seqId = cardData.seqId;
			deckCard.role = cardData.role;
			cards[deckCard.role - 1] = deckCard;
		}
		
		ps.request.cards = cards;
		
		TDProtocolManager.Request(ps, IndicatorPosition.Center);
	}
	
	public void OnReceiveCrateDeck(CommonProtocolEvent prt_event) {
		TDProtocolManager.RemoveProtocolListener(gameObject);
		ProtocolService.CreateDeck createDeck = prt_event.protocolService as ProtocolService.CreateDeck;
		TDDataManager.instance.userData.SetCreateDeckResponse(createDeck);
		
		TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card, null);
	}
	
	public override void OnReturn()
	{
		base.OnReturn();
	}
}
