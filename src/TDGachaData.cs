/*
 * Keeps the gacha present list, refilled from a server array with only the reward types named in
 * the switch.
 */
using System.Collections.Generic;

/// <summary>
/// ガチャプレゼント情報
/// </summary>
public class TDGachaData
{
	public List<ProtocolStruct.GachaPresent>	presents	= new List<ProtocolStruct.GachaPresent>();

	public void SetPresentData( ProtocolStruct.GachaPresent[] service)
	{
		// A null array keeps the previous list; a non-null one, even an empty one, replaces it.
		if (service != null)
		{
			presents.Clear();
			foreach( var present in service)
			{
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
						presents.Add(present);
						break;
					default:
						// 存在しないタイプ. ここでは無視
						break;
				}
			}
		}
	}
}
