/*
 * Displays one login reward. Assigning data picks the icon to show and fills the name and count
 * labels according to the reward type. For card rewards it also loads the card texture, and for
 * skill-type rewards it sets the skill icon's id. ChangeIconsActive switches all eight icon
 * objects in one call, and each branch turns on at most one of them.
 */
using UnityEngine;

public class S501_RewardDialog : MonoBehaviour {
	
	[SerializeField]
	public Card card;
	
	[SerializeField]
	public SkillDetailIcon skillIcon;
	[SerializeField]
	public UISprite vm;
	[SerializeField]
	public UISprite orb;
	[SerializeField]
	public UISprite friendPt;
	[SerializeField]
	public UISprite eventPt;
	[SerializeField]
	public UISprite livePt;
	[SerializeField]
	public UISprite unknown;

	[SerializeField]
	public UILabel  labelName;
	
	[SerializeField]
	public UILabel  labelCount;

	/// <summary>
	/// Written only through the data setter, which refreshes the whole display.
	/// </summary>
	private LoginRewardMap.Item _data;
	
	/// <summary>
	/// The size passed to LoadTexture when the reward is a card.
	/// </summary>
	[SerializeField]
	public Vector2 cardSize = new Vector2( 32.0f, 40.0f );
	
	public LoginRewardMap.Item data {
		get {
			return _data;
		}
		
		set {
			_data = value;

			// A null value hides the whole object and flags only the unknown icon.
			if( _data == null )
			{
				Debug.Log("Set Data Null");
				gameObject.SetActiveRecursively(false);
				ChangeIconsActive(false, false, false, false, false, false, false, true);
				return;
			}
			
			Debug.Log("Reward Type:"+_data.type+", count:"+_data.count);
			
			// Both labels are cleared first, so a skill missing from SkillMap shows an empty name
			// instead of the previous reward's text.
			labelName.text		= string.Empty;
			labelCount.text		= string.Empty;
			switch( _data.type )
			{
			case (int)RewardType.Card:
				Debug.Log("Reward Type Card");
				ChangeIconsActive(true, false, false, false, false, false, false, false);
				CardMap c = CardMap.GetCard(_data.reward);
				// Falls back to "UNKNOWN" when the card is not found, but still loads the texture
				// by the reward id.
				labelName.text = c!=null ? c.cardName : "UNKNOWN";
				labelCount.text = _data.count.ToString()+"張獲得！";
				card.LoadTexture( _data.reward, cardSize, Card.CardSize.S, false );
				break;
				
			case (int)RewardType.Item:
				ItemMap im = ItemMap.GetItem(_data.reward);
				// Only items of type 0 show the skill icon, using im.value as the skill id; any
				// other item hides every icon.
				if( im != null && im.type == 0)
				{
					labelName.text = im.name;
					skillIcon.skillId = im.value;
					ChangeIconsActive(false, true, false, false, false, false, false, false);
				}
				else
				{
					labelName.text = "UNKNOWN";
					ChangeIconsActive(false, false, false, false, false, false, false, false);
				}
				
				// Item and skill counts show _data.count.
				labelCount.text = _data.count.ToString()+"個獲得！";
				break;
				
			case (int)RewardType.VM:
				labelName.text = "寶珠";
				labelCount.text = _data.count.ToString()+"個獲得！";
				ChangeIconsActive(false, false, false, true, false, false, false, false);
				break;
				
			case (int)RewardType.Orb:
				labelName.text = "資金";
				labelCount.text = _data.count.ToString()+"金幣獲得！";
				ChangeIconsActive(false, false, true, false, false, false, false, false);
				break;
				
			case (int)RewardType.Skill:
				SkillMap sm = SkillMap.GetSkill(_data.reward);
				if( sm!=null )
				{
					ChangeIconsActive(false, true, false, false, false, false, false, false);
					labelName.text = sm.skillName;
					// For skill rewards the reward id itself is the skill id, unlike items, which
					// use im.value.
					skillIcon.skillId = _data.reward;
				}
				else
				{
					// The skill is unknown here, so every icon is hidden and the name stays empty.
					ChangeIconsActive(false, false, false, false, false, false, false, false);
				}

				labelCount.text = _data.count.ToString()+"個獲得！";
				break;

			case (int)RewardType.FP:
				labelName.text = "友情";
				labelCount.text = _data.count.ToString()+"Pt獲得！";
				ChangeIconsActive(false, false, false, false, true, false, false, false);
				break;

			case (int)RewardType.EP:
				labelName.text = "活動點數";
				labelCount.text = _data.count.ToString()+"Pt獲得！";
				ChangeIconsActive(false, false, false, false, false, true, false, false);
				break;

			case (int)RewardType.LP:
				labelName.text = "LP點數";
				labelCount.text = _data.count.ToString()+"Pt獲得！";
				ChangeIconsActive(false, false, false, false, false, false, true, false);
				break;

			default:
				Debug.Log("UnknownRewardType:"+_data.type);
				labelName.text = "UNKNOWN";
				labelCount.text = _data.reward.ToString() + "個獲得！";
				ChangeIconsActive(false, false, false, false, false, false, false, true);
				break;
			}
		}
	}
	
	/// <summary>
	/// The arguments map in order to card, skill, vm, orb, friend, event, live and unknown.
	/// </summary>
	private void ChangeIconsActive(bool card, bool skill, bool vm, bool orb, bool fp, bool ep, bool lp, bool unknown)
	{
		this.card.gameObject.SetActiveRecursively(card);
		skillIcon.gameObject.SetActiveRecursively(skill);
		this.vm.gameObject.SetActiveRecursively(vm);
		this.orb.gameObject.SetActiveRecursively(orb);
		friendPt.gameObject.SetActiveRecursively(fp);
		eventPt.gameObject.SetActiveRecursively(ep);
		livePt.gameObject.SetActiveRecursively(lp);
		this.unknown.gameObject.SetActiveRecursively(unknown);
	}

	void Start () {
		
	}
	
	void Update () {
		
	}
}
