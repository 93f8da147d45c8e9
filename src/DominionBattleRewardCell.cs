/*
 * Fills one reward label according to the kind of reward. A positive amount, a card found in the
 * card map, or an item found in the item map whose type is Skill gets formatted text. Zero or
 * negative amounts, unknown ids and other item types all show a dash through SetInvalidText.
 */
using UnityEngine;

public class DominionBattleRewardCell : MonoBehaviour
{
	[SerializeField] private UILabel _labelReward;
	
	public void SetVM(int vm)
	{
		if (vm > 0)
		{
			_labelReward.text = string.Format("金幣 {0}", vm);
		}
		else
		{
			SetInvalidText();
		}
	}
	
	public void SetFriendPoint(int fp)
	{
		if (fp > 0)
		{
			_labelReward.text = string.Format("友情點數 {0}", fp);
		}
		else
		{
			SetInvalidText();
		}
	}
	
	public void SetLivePt(int lp)
	{
		if (lp > 0)
		{
			_labelReward.text = string.Format("LP點數 {0}", lp);
		}
		else
		{
			SetInvalidText();
		}
	}
	
	public void SetCard(int cardId, int num)
	{
		CardMap map = CardMap.GetCard(cardId);
		if (map != null)
		{
			_labelReward.text = string.Format("召喚卡片 『{0}』", map.cardName);
		}
		else
		{
			SetInvalidText();
		}
	}
	
	public void SetItem(int itemId, int num)
	{
		ItemMap map = ItemMap.GetItem(itemId);
		if (map == null)
		{
			SetInvalidText();
		}
		else
		{
            // Only skill items get named; every other item type falls to the dash.
            switch ((TDItemType)map.type)
			{
			case TDItemType.Skill:
				_labelReward.text = string.Format("技能 『{0}』", map.name);
				break;
				
			default:
				SetInvalidText();
				break;
			}
		}
	}
	
	public void SetInvalidText()
	{
		_labelReward.text = "-";
	}
}
