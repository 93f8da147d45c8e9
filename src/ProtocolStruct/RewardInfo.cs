/*
 * Partial class listed in EndlessQuestInfo. The @ in @get is not part of the field's name.
 */
namespace ProtocolStruct {
	public partial class RewardInfo {
		public int rewardId;
		public int cond;
		public int progress;
		public int @get;
		public int show;
		public int type;
		public int id;
		public int value;
	}
}
