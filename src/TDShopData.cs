/*
 * Holds shop level and experience figures copied from a shopInfo, and a list of shop presents
 * filtered by reward type; each setter works on its own.
 */
using System.Collections.Generic;

/// <summary>
/// ショップ情報
/// </summary>
public class TDShopData
{
	public List<ProtocolStruct.shopPresents>	shopPresents	= new List<ProtocolStruct.shopPresents>();
	
	public int shopRunkUp{get;set;}
	public int	shoplevel{get;set;}
	public int	shopExp{get;set;}
	public int	shopBeforeExp{get;set;}
	public int	shopNextExp{get;set;}
	public int	backgroundNo{get;set;}
	public int	firstShop{get;set;}
	
	public void SetShopInfoData( ProtocolStruct.shopInfo service)
	{
		// A null shopInfo leaves all values as they were; shopRunkUp is not set here.
		if (service != null)
		{
			this.shoplevel = service.level;
			this.shopExp = service.shopExp;
			this.shopBeforeExp = service.shopBeforeExp;
			this.shopNextExp = service.shopNextExp;
			this.backgroundNo = service.backgroundNo;
			this.firstShop = service.firstShop;
		}
	}
	
	public void SetShopPresentsData( ProtocolStruct.shopPresents[] service)
	{
		if (service != null)
		{
			shopPresents.Clear();
			foreach( var present in service)
			{
				// The type int is cast to RewardType; entries outside the listed cases fall to
				// default and are not added, and a null array leaves the old list in place.
				switch ( ( RewardType )present.type)
				{
					case RewardType.VM:
					case RewardType.Item:
					case RewardType.Orb:
					case RewardType.Card:
					case RewardType.Skill:
					case RewardType.FriendPt:
					case RewardType.EventPoint:
					case RewardType.LivePoint:
					case RewardType.ALL:
						shopPresents.Add(present);
						break;
					default:
						// 存在しないタイプ. ここでは無視
						break;
				}
			}
		}
	}
}
