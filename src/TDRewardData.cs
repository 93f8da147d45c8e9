/*
 * Normalises reward records from many protocol structures into one type, value and count, and
 * derives display names from them. value is the id of the card, skill or item for those types, and
 * count is the quantity shown after "×".
 */
using UnityEngine;

using ProtocolStruct;

public class TDRewardData
{
	/// <summary>
	/// Cast straight from the source's integer, so any value is accepted; one with no matching case
	/// gets an empty name and no unique name.
	/// </summary>
	public RewardType type;
	public int value;
	public int count;

	public TDRewardData(stageRewards info)
	{
		this.type = (RewardType)info.type;
		this.value = info.reward;
		this.count = info.count;
	}

	/// <summary>
	/// BpReward and RewardInfo map differently from the other sources: their id becomes value and
	/// their value field becomes count.
	/// </summary>
	public TDRewardData(BpReward info)
	{
		this.type = (RewardType)info.type;
		this.value = info.id;
		this.count = info.value;
	}

	public TDRewardData(RewardInfo info)
	{
		this.type = (RewardType)info.type;
		this.value = info.id;
		this.count = info.value;
	}

	public TDRewardData(RaidReward info)
	{
		this.type = (RewardType)info.type;
		this.value = info.value;
		this.count = info.count;
	}

	public TDRewardData(RaidBattleReward info)
	{
		this.type = (RewardType)info.type;
		this.value = info.value;
		this.count = info.count;
	}

	public TDRewardData(GachaPresent info)
	{
		this.type = (RewardType)info.type;
		this.value = info.value;
		this.count = info.count;
	}

	public TDRewardData(shopPresents info)
	{
		this.type = (RewardType)info.type;
		this.value = info.value;
		this.count = info.count;
	}

	public TDRewardData(missionPanel info)
	{
		this.type = (RewardType)info.type;
		this.value = info.value;
		this.count = info.count;
	}

	public TDRewardData(seetComplete info)
	{
		this.type = (RewardType)info.type;
		this.value = info.value;
		this.count = info.count;
	}

	public TDRewardData(Reward reward)
	{
		this.type = (RewardType)reward.type;
		this.value = reward.reward;
		this.count = reward.count;
	}

	public TDRewardData(RewardType type, int value, int count)
	{
		this.type = type;
		this.value = value;
		this.count = count;
	}

	/// <summary>
	/// 名称と数量の文字列を返す.
	/// </summary>
	public string GetFullName()
	{
		string str = GetName();
		// A type with an empty name gives an empty string without the count; an item named X with
		// count 5 gives "X×5".
		return str.Length > 0 ? str + "×" + count : str;
	}

	/// <summary>
	/// 名称を返す.
	/// </summary>
	public string GetName()
	{
		switch (this.type)
		{
		case RewardType.VM:
			return "金幣";

		case RewardType.Orb:
			return "寶珠";

		case RewardType.FriendPt:
			return "友情點數";

		case RewardType.Card:
			// Card, Skill and Item look up the id in their table and fall back to a generic word
			// when it is missing.
			CardMap card = CardMap.GetCard(value);
			if (card != null)
			{
				return card.cardName;
			}
			return "卡片";

		case RewardType.Skill:
			SkillMap skill = SkillMap.GetSkill(value);
			if (skill != null)
			{
				return skill.skillName;
			}
			return "技能";

		case RewardType.Item:
			ItemMap item = ItemMap.GetItem(value);
			if (item != null)
			{
				return item.name;
			}
			return "道具";

		case RewardType.EventPoint:
			return "活動點數";

		case RewardType.LivePoint:
			return "LP點數";

		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// 固有名称を持つかどうか.
	/// </summary>
	public bool IsUniqueName()
	{
		// True only for the table-backed types, whose name depends on the id.
		switch (this.type)
		{
		case RewardType.VM:
		case RewardType.Orb:
		case RewardType.FriendPt:
		case RewardType.EventPoint:
		case RewardType.LivePoint:
			return false;

		case RewardType.Item:
		case RewardType.Card:
		case RewardType.Skill:
			return true;

		default:
			return false;
		}
	}
}
