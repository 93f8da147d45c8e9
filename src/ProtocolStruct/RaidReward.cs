/*
 * Element of RaidInfo.nextRewards: a rewardId, killCount, type, value and count.
 */
namespace ProtocolStruct {
	public class RaidReward {
		public int rewardId;
		public int killCount;
		public int type;
		public int value;
		public int count;
	}
}
