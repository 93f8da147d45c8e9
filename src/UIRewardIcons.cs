/*
 * Shows a single reward by turning on only the display that matches its type and turning off the
 * rest. The displays are a card texture, a skill icon, a VM marker, an orb marker, or an event,
 * friend or live point marker. Reload reads _data and the shared display fields inherited from
 * RewardIcons. Card rewards load their texture asynchronously through _uiCard. Item and skill
 * rewards also write a count into the label. With no data, only the unknown placeholder remains
 * visible.
 */
using UnityEngine;

public class UIRewardIcons : RewardIcons {
	
	[SerializeField] UITextureCard _uiCard;

	/// <summary>
	/// Rebuilds the whole display from _data, so call it after _data changes. The inherited card
	/// object is hidden first because this class draws cards through _uiCard instead.
	/// </summary>
	public override void Reload ()
	{
		if(card != null) {
			card.gameObject.SetActiveRecursively(false);
		}

		// No reward: unload any card texture, hide every display, clear the label and leave only
		// the unknown placeholder active.
		if (_data == null) {
			_uiCard.UnloadTexture();
			unknown.gameObject.SetActiveRecursively(false);
			_uiCard.gameObject.SetActiveRecursively(false);
			skillIcon.gameObject.SetActiveRecursively(false);
			vm.gameObject.SetActiveRecursively(false);
			orb.gameObject.SetActiveRecursively(false);
			
			// The three point markers are null-checked everywhere and may be left unassigned. The
			// other displays are used without a check.
			if (eventPt != null) {
				eventPt.gameObject.SetActiveRecursively(false);
			}
			if (friendPt != null) {
				friendPt.gameObject.SetActiveRecursively(false);
			}
			if (livePt != null) {
				livePt.gameObject.SetActiveRecursively(false);
			}
			if( label != null ) {
				label.text = string.Empty;
			}
			if( unknown != null ) {
				unknown.gameObject.SetActiveRecursively(true);
			}
			
		} else {
			if( label != null ) {
				label.text = string.Empty;
			}
			// Any reward type hides the unknown placeholder, and the label starts empty. Only item
			// and skill rewards fill the label.
			unknown.gameObject.SetActiveRecursively(false);
			
			switch (_data.type) {
				case RewardType.Card: {
					_uiCard.gameObject.SetActiveRecursively(true);
					skillIcon.gameObject.SetActiveRecursively(false);
					vm.gameObject.SetActiveRecursively(false);
					orb.gameObject.SetActiveRecursively(false);
					
					if (eventPt != null) {
						eventPt.gameObject.SetActiveRecursively(false);
					}
					if (friendPt != null) {
						friendPt.gameObject.SetActiveRecursively(false);
					}
					if (livePt != null) {
						livePt.gameObject.SetActiveRecursively(false);
					}
					// _data.value is used as the card id and cardSize as the texture scale.
					// LoadTexture destroys the texture already shown before the new one arrives.
					_uiCard.LoadTexture(_data.value, cardSize, Card.CardSize.L, true);
				}
				break;
				
				case RewardType.Item: {
					_uiCard.gameObject.SetActiveRecursively(false);
					skillIcon.gameObject.SetActiveRecursively(false);
					vm.gameObject.SetActiveRecursively(false);
					orb.gameObject.SetActiveRecursively(false);
					
					if (eventPt != null) {
						eventPt.gameObject.SetActiveRecursively(false);
					}
					if (friendPt != null) {
						friendPt.gameObject.SetActiveRecursively(false);
					}
					if (livePt != null) {
						livePt.gameObject.SetActiveRecursively(false);
					}
					// An item id resolves to an ItemMap. Type 0 items carry a skill id in value,
					// and their skill icon is shown. If either lookup fails, the skill icon stays
					// hidden as set above.
					ItemMap item = ItemMap.GetItem(_data.value);
					if (item != null) {
						if (item.type == 0) {
							SkillMap map = SkillMap.GetSkill(item.value);
							if (map != null) {
								skillIcon.skillId = map.skillId;
								skillIcon.gameObject.SetActiveRecursively(true);
							}
						} 
						else {
							skillIcon.gameObject.SetActiveRecursively(false);
						}
					}
					if( label != null ) {
						// For example, a count of 3 shows "×3".
						label.text = "×" + _data.count;
					}
				}
				break;
				
				case RewardType.Orb: {
					_uiCard.gameObject.SetActiveRecursively(false);
					skillIcon.gameObject.SetActiveRecursively(false);
					vm.gameObject.SetActiveRecursively(false);
					orb.gameObject.SetActiveRecursively(true);
					
					if (eventPt != null) {
						eventPt.gameObject.SetActiveRecursively(false);
					}
					if (friendPt != null) {
						friendPt.gameObject.SetActiveRecursively(false);
					}
					if (livePt != null) {
						livePt.gameObject.SetActiveRecursively(false);
					}
				}
				break;
				
				case RewardType.VM: {
					_uiCard.gameObject.SetActiveRecursively(false);
					skillIcon.gameObject.SetActiveRecursively(false);
					vm.gameObject.SetActiveRecursively(true);
					orb.gameObject.SetActiveRecursively(false);
					
					if (eventPt != null) {
						eventPt.gameObject.SetActiveRecursively(false);
					}
					if (friendPt != null) {
						friendPt.gameObject.SetActiveRecursively(false);
					}
					if (livePt != null) {
						livePt.gameObject.SetActiveRecursively(false);
					}
				}
				break;

				case RewardType.Skill: {
					_uiCard.gameObject.SetActiveRecursively (false);
					skillIcon.gameObject.SetActiveRecursively (false);
					vm.gameObject.SetActiveRecursively (false);
					orb.gameObject.SetActiveRecursively (false);

					if (eventPt != null) {
						eventPt.gameObject.SetActiveRecursively (false);
					}
					if (friendPt != null) {
						friendPt.gameObject.SetActiveRecursively (false);
					}
					if (livePt != null) {
						livePt.gameObject.SetActiveRecursively (false);
					}
					// For a skill reward, _data.value is the skill id itself, with no item lookup.
					SkillMap map = SkillMap.GetSkill (_data.value);
					if (map != null) {
						skillIcon.skillId = map.skillId;
						skillIcon.gameObject.SetActiveRecursively (true);
					} else {
						skillIcon.gameObject.SetActiveRecursively (false);
					}
					if (label != null) {
						label.text = "×" + _data.count;
					}
				}
				break;

				// The event, friend and live point rewards each show only their own marker and
				// leave the label empty.
				case RewardType.EventPoint: {
					_uiCard.gameObject.SetActiveRecursively (false);
					skillIcon.gameObject.SetActiveRecursively (false);
					vm.gameObject.SetActiveRecursively (false);
					orb.gameObject.SetActiveRecursively (false);
					
					if (eventPt != null) {
						eventPt.gameObject.SetActiveRecursively (true);
					}
					if (friendPt != null) {
						friendPt.gameObject.SetActiveRecursively (false);
					}
					if (livePt != null) {
						livePt.gameObject.SetActiveRecursively (false);
					}
				}
				break;

				case RewardType.FriendPt: {
					_uiCard.gameObject.SetActiveRecursively (false);
					skillIcon.gameObject.SetActiveRecursively (false);
					vm.gameObject.SetActiveRecursively (false);
					orb.gameObject.SetActiveRecursively (false);
					
					if (eventPt != null) {
						eventPt.gameObject.SetActiveRecursively (false);
					}
					if (friendPt != null) {
						friendPt.gameObject.SetActiveRecursively (true);
					}
					if (livePt != null) {
						livePt.gameObject.SetActiveRecursively (false);
					}
				}
				break;

				case RewardType.LivePoint: {
					_uiCard.gameObject.SetActiveRecursively (false);
					skillIcon.gameObject.SetActiveRecursively (false);
					vm.gameObject.SetActiveRecursively (false);
					orb.gameObject.SetActiveRecursively (false);
					
					if (eventPt != null) {
						eventPt.gameObject.SetActiveRecursively (false);
					}
					if (friendPt != null) {
						friendPt.gameObject.SetActiveRecursively (false);
					}
					if (livePt != null) {
						livePt.gameObject.SetActiveRecursively (true);
					}
				}
				break;

				// Unknown types are logged and every display is hidden, so nothing is visible, not
				// even the unknown placeholder.
				default:
				Debug.Log("UnknownRewardType:" + _data.type);
				_uiCard.gameObject.SetActiveRecursively(false);
				skillIcon.gameObject.SetActiveRecursively(false);
				vm.gameObject.SetActiveRecursively(false);
				orb.gameObject.SetActiveRecursively(false);
				
				if (eventPt != null) {
					eventPt.gameObject.SetActiveRecursively(false);
				}
				if (friendPt != null) {
					friendPt.gameObject.SetActiveRecursively(false);
				}
				if (livePt != null) {
					livePt.gameObject.SetActiveRecursively(false);
				}

				break;
			}
		}
	}
}
