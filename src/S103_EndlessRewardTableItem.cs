/*
 * Names the item's game object after the zero-padded reward id whenever content is set; for
 * example, rewardId 12 gives "00012_reward". Any content that is not null must be a RewardInfo.
 */
using UnityEngine;

public class S103_EndlessRewardTableItem : TDUITableItem {
	
	public override object content {
		get {
			return base.content;
		}
		set {
			base.content = value;
			if(value != null) {
				ProtocolStruct.RewardInfo info = (ProtocolStruct.RewardInfo)value;
				gameObject.name = string.Format("{0:D5}_reward", info.rewardId);
			}
		}
	}
}
