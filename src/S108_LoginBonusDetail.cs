/*
 * Shows a single login reward. Assigning data fills the name and count labels, and through
 * ChangeIconsActive it switches on the icon object that fits the reward type while switching the
 * others off. All the work happens in the data setter, so the view is redrawn at once on each
 * assignment; Start and Update are empty. Card rewards load their texture into the card object at
 * cardSize, and skill or skill-item rewards hand a skill id to skillIcon.
 */
using System;
using UnityEngine;

public class S108_LoginBonusDetail : MonoBehaviour
{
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
	public UILabel labelName;
	[SerializeField]
	public UILabel labelCount;

	// 外部から設定されるデータ
	private LoginRewardMap.Item _data;
	/// <summary>
	/// Size passed to Card.LoadTexture for card rewards, together with the small card size. It is
	/// serialized, so an instance can override the 32 by 40 default.
	/// </summary>
	[SerializeField]
	public Vector2 cardSize = new Vector2(32f, 40f);

	/// <summary>
	/// Assigning null deactivates the whole object rather than leaving old content visible.
	/// Assigning a reward reactivates the object if needed, then picks the display by casting the
	/// raw type field to RewardType.
	/// </summary>
	public LoginRewardMap.Item data
	{
		get { return _data; }
		set
		{
			_data = value;
			if (_data == null)
			{
	            Debug.Log("Set Data Null");
				this.gameObject.SetActiveRecursively(false); // 自身をNULLにするとエラる為非表示
				// The icon flags are still applied while the object is inactive, leaving only the
				// unknown icon flagged on.
				ChangeIconsActive(false, false, false, false, false, false, false, true);
			}
			else
			{
                Debug.Log("Reward Type:" + _data.type + ", count:" + _data.count);
				if (!this.gameObject.activeSelf)
				{
					this.gameObject.SetActiveRecursively(true);
				}
                // Both labels are cleared first because some branches set only one of them. For
                // example, a Skill reward whose id has no SkillMap entry leaves the name empty
                // instead of showing the previous reward's name.
                labelName.text = string.Empty;
                labelCount.text = string.Empty;
				switch ((RewardType)_data.type)
				{
				    case RewardType.Card:
				        Debug.Log("Reward Type Card");
					    ChangeIconsActive(true, false, false, false, false, false, false, false);
					    // When CardMap has no entry the name falls back to "UNKNOWN", but the
					    // texture is still requested with the raw card id.
					    var mst = CardMap.GetCard(_data.reward);
					    labelName.text = mst != null ? mst.cardName : "UNKNOWN";
                        labelCount.text = _data.count.ToString() + "張獲得！";
					    card.LoadTexture(_data.reward, cardSize, Card.CardSize.S);
					    break;
				case RewardType.Item:
	                    // Only items whose master type is TDItemType.Skill get an icon, and the
	                    // item master's value field is used as the skill id. Any other item, or an
	                    // id missing from ItemMap, shows "UNKNOWN" with every icon hidden, though
	                    // the count is still written.
	                    var itemMst = ItemMap.GetItem(_data.reward); 						
						if (itemMst != null && itemMst.type == (int)TDItemType.Skill) // スキルアイテムならスキルアイコン
						{
							labelName.text = itemMst.name;
							skillIcon.skillId = itemMst.value;
							ChangeIconsActive(false, true, false, false, false, false, false, false);
						}
						else
						{
							labelName.text = "UNKNOWN";
							ChangeIconsActive(false, false, false, false, false, false, false, false);
						}
						labelCount.text = _data.count.ToString() + "個獲得！";
						break;
					case RewardType.Orb:
                        labelName.text = "寶珠";
						labelCount.text = _data.count.ToString() + "個獲得！";
						ChangeIconsActive(false, false, false, true, false, false, false, false);
						break;
					case RewardType.VM:
                        labelName.text = "資金";
                        labelCount.text = _data.count.ToString() + "金幣獲得！";
						ChangeIconsActive(false, false, true, false, false, false, false, false);
						break;
				case RewardType.Skill:
						var skillMst = SkillMap.GetSkill(_data.reward);
						if (skillMst != null)
						{
							ChangeIconsActive(false, true, false, false, false, false, false, false);
							labelName.text = skillMst.skillName;
							skillIcon.skillId = _data.reward;
						}
						else
						{
							ChangeIconsActive(false, false, false, false, false, false, false, false);
						}
						labelCount.text = _data.count.ToString() + "個獲得！";
						break;
				       case RewardType.FriendPt:
						labelName.text = "友情";
						labelCount.text = _data.count.ToString() + "Pt獲得！";
						ChangeIconsActive(false, false, false, false, true, false, false, false);
				            break;
				        case RewardType.EventPoint:
						labelName.text = "活動點數";
						labelCount.text = _data.count.ToString()+ "Pt獲得！";
						ChangeIconsActive(false, false, false, false, false, true, false, false);
				            break;
					case RewardType.LivePoint:
						labelName.text = "LvPt";
						labelCount.text = _data.count.ToString() + "Pt獲得！";
						ChangeIconsActive(false, false, false, false, false, false, true, false);
						break;
				// Types outside the listed cases log the raw value and show only the unknown icon.
				default:
					Debug.Log("UnknownRewardType:" + _data.type);
					labelName.text = "UNKNOWN";
					labelCount.text = _data.reward + "個獲得！";
					ChangeIconsActive(false, false, false, false, false, false, false, true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Arguments follow the order card, skillIcon, vm, orb, friendPt, eventPt, livePt, unknown.
	/// Each call sets all eight, so an icon a previous reward showed is switched off unless it is
	/// passed true again.
	/// </summary>
	private void ChangeIconsActive(bool card, bool skill, bool vm, bool orb, bool fp, bool ep, bool lp, bool unknown)
	{
		this.card.gameObject.SetActiveRecursively(card);
		this.skillIcon.gameObject.SetActiveRecursively(skill);
		this.vm.gameObject.SetActiveRecursively(vm);
		this.orb.gameObject.SetActiveRecursively(orb);
		this.friendPt.gameObject.SetActiveRecursively(fp);
		this.eventPt.gameObject.SetActiveRecursively(ep);
		this.livePt.gameObject.SetActiveRecursively(lp);
		this.unknown.gameObject.SetActiveRecursively(unknown);
        
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
