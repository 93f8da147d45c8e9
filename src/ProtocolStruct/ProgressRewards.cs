/*
 * Adds a rewardId to the four fields it inherits from stageRewards.
 */
namespace ProtocolStruct {
	public class ProgressRewards : stageRewards {
		public int rewardId;
	}
}
