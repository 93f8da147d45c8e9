/*
 * Shows one icon per reward, a card image, a skill icon or a currency or point sprite, with the
 * other icons hidden and a "×count" label for items and skills. Setting data or enabling the
 * object calls Reload, which picks the visible child from the reward type and looks up item and
 * skill details in ItemMap and SkillMap. card, skillIcon, vm, orb and unknown are used without
 * null checks and must be assigned; eventPt, friendPt, livePt and label are checked before use.
 */
using UnityEngine;

/// <summary>
/// 報酬一覧で表示するアイコン
/// </summary>
public class RewardIcons : MonoBehaviour
{
	[SerializeField]
	public Card card = null;
	[SerializeField]
	public SkillDetailIcon skillIcon = null;
	[SerializeField]
	public UISprite vm = null;
	[SerializeField]
	public UISprite orb = null;
	[SerializeField]
	public UISprite unknown = null;
	[SerializeField]
	public UISprite eventPt = null;
	[SerializeField]
	public UISprite friendPt = null;
	[SerializeField]
	public UISprite livePt = null;
	[SerializeField]
	public UILabel label;
	protected TDRewardData _data = null;
	/// <summary>
	/// Size passed to Card.LoadTexture for card rewards.
	/// </summary>
	[SerializeField]
	public Vector2 cardSize	= new Vector2(68f, 85f);

	/// <summary>
	/// Every assignment rebuilds the icons, even when the same object is set again.
	/// </summary>
	public TDRewardData data
	{
		get
		{
			return _data;
		}
		set
		{
			_data = value;
			Reload();
		}
	}

	/// <summary>
	/// Rebuilds the icons each time the object becomes active.
	/// </summary>
	void OnEnable()
	{
		Reload();
	}

	public virtual void Reload()
	{
		// With no data the card texture is unloaded, every icon hidden and only the unknown sprite
		// shown.
		if (data == null)
		{
			card.UnloadTexture();
            unknown.gameObject.SetActiveRecursively(false);
            card.gameObject.SetActiveRecursively(false);
            skillIcon.gameObject.SetActiveRecursively(false);
            vm.gameObject.SetActiveRecursively(false);
            orb.gameObject.SetActiveRecursively(false);
			if (eventPt != null)
            eventPt.gameObject.SetActiveRecursively(false);
			if (friendPt != null)
			friendPt.gameObject.SetActiveRecursively(false);
			if (livePt != null)
			livePt.gameObject.SetActiveRecursively(false);
			if (label != null)
				label.text = string.Empty;
			if (unknown != null)
				unknown.gameObject.SetActiveRecursively(true);
		}
		else
		{
			// The label is cleared first, so only Item and Skill rewards, which set it again, show
			// a count.
			if (label != null)
				label.text = string.Empty;
			
			unknown.gameObject.SetActiveRecursively(false);
			switch (data.type)
			{
			case RewardType.Card:
				card.gameObject.SetActiveRecursively(true);
	            skillIcon.gameObject.SetActiveRecursively(false);
	            vm.gameObject.SetActiveRecursively(false);
	            orb.gameObject.SetActiveRecursively(false);
				if (eventPt != null)
	            eventPt.gameObject.SetActiveRecursively(false);
				if (friendPt != null)
				friendPt.gameObject.SetActiveRecursively(false);
				if (livePt != null)
					livePt.gameObject.SetActiveRecursively(false);

				// data.value is passed as the card to load, drawn at cardSize with
				// Card.CardSize.L.
				card.LoadTexture(data.value, cardSize, Card.CardSize.L, false);
				break;

			case RewardType.Item:
				card.gameObject.SetActiveRecursively(false);
	            skillIcon.gameObject.SetActiveRecursively(false);
	            vm.gameObject.SetActiveRecursively(false);
	            orb.gameObject.SetActiveRecursively(false);
				if (eventPt != null)
	            eventPt.gameObject.SetActiveRecursively(false);
				if (friendPt != null)
				friendPt.gameObject.SetActiveRecursively(false);
				if (livePt != null)
					livePt.gameObject.SetActiveRecursively(false);

				// An item id missing from the table shows no skill icon.
				ItemMap item = ItemMap.GetItem(data.value);
				// タイプ0:スキル
				if (item != null && item.type == (int)TDItemType.Skill)
				{
					SkillMap skill = SkillMap.GetSkill(item.value);
					if (skill != null)
					{
						skillIcon.skillId = skill.skillId;
						skillIcon.gameObject.SetActiveRecursively(true);
					}
				}
				else
				{
					skillIcon.gameObject.SetActiveRecursively(false);
				}

				if (label != null)
					label.text = "×" + data.count;
					
				break;

			case RewardType.Orb:
				card.gameObject.SetActiveRecursively(false);
	            skillIcon.gameObject.SetActiveRecursively(false);
	            vm.gameObject.SetActiveRecursively(false);
	            // Orb, VM and point rewards show only their sprite and no count.
	            orb.gameObject.SetActiveRecursively(true);
				if (eventPt != null)
	            eventPt.gameObject.SetActiveRecursively(false);
				if (friendPt != null)
				friendPt.gameObject.SetActiveRecursively(false);
				if (livePt != null)
					livePt.gameObject.SetActiveRecursively(false);
				break;

			case RewardType.VM:
				card.gameObject.SetActiveRecursively(false);
	            skillIcon.gameObject.SetActiveRecursively(false);
	            vm.gameObject.SetActiveRecursively(true);
	            orb.gameObject.SetActiveRecursively(false);
				if (eventPt != null)
	            eventPt.gameObject.SetActiveRecursively(false);
				if (friendPt != null)
				friendPt.gameObject.SetActiveRecursively(false);
				if (livePt != null)
					livePt.gameObject.SetActiveRecursively(false);
				break;

			case RewardType.Skill:
				card.gameObject.SetActiveRecursively(false);
	            skillIcon.gameObject.SetActiveRecursively(false);
	            vm.gameObject.SetActiveRecursively(false);
	            orb.gameObject.SetActiveRecursively(false);
				if (eventPt != null)
	            eventPt.gameObject.SetActiveRecursively(false);
				if (friendPt != null)
				friendPt.gameObject.SetActiveRecursively(false);
				if (livePt != null)
					livePt.gameObject.SetActiveRecursively(false);

				// For skill rewards data.value is the skill id itself.
				SkillMap skill0 = SkillMap.GetSkill(data.value);
				if (skill0 != null)
				{
					skillIcon.skillId = skill0.skillId;
					skillIcon.gameObject.SetActiveRecursively(true);
				}
				else
				{
					skillIcon.gameObject.SetActiveRecursively(false);
				}

				if (label != null)
					label.text = "×" + data.count;
				break;

			case RewardType.EventPoint:
				card.gameObject.SetActiveRecursively(false);
	            skillIcon.gameObject.SetActiveRecursively(false);
	            vm.gameObject.SetActiveRecursively(false);
	            orb.gameObject.SetActiveRecursively(false);
				if (eventPt != null)
	            eventPt.gameObject.SetActiveRecursively(true);
				if (friendPt != null)
				friendPt.gameObject.SetActiveRecursively(false);
				if (livePt != null)
					livePt.gameObject.SetActiveRecursively(false);
				break;


			case RewardType.FriendPt:
				card.gameObject.SetActiveRecursively(false);
				skillIcon.gameObject.SetActiveRecursively(false);
				vm.gameObject.SetActiveRecursively(false);
				orb.gameObject.SetActiveRecursively(false);
				if (eventPt != null)
					eventPt.gameObject.SetActiveRecursively(false);
				if (friendPt != null)
					friendPt.gameObject.SetActiveRecursively(true);
				if (livePt != null)
					livePt.gameObject.SetActiveRecursively(false);
				break;

			case RewardType.LivePoint:
				card.gameObject.SetActiveRecursively(false);
				skillIcon.gameObject.SetActiveRecursively(false);
				vm.gameObject.SetActiveRecursively(false);
				orb.gameObject.SetActiveRecursively(false);
				if (eventPt != null)
					eventPt.gameObject.SetActiveRecursively(false);
				if (friendPt != null)
					friendPt.gameObject.SetActiveRecursively(false);
				if (livePt != null)
					livePt.gameObject.SetActiveRecursively(true);
				break;

			default:
				// Types without a case are logged and the listed icons hidden.
				Debug.Log("UnknownRewardType:" + data.type);
				card.gameObject.SetActiveRecursively(false);
	            skillIcon.gameObject.SetActiveRecursively(false);
	            vm.gameObject.SetActiveRecursively(false);
	            orb.gameObject.SetActiveRecursively(false);
				if (eventPt != null)
	            eventPt.gameObject.SetActiveRecursively(false);
				break;
			}
		}
	}
}
