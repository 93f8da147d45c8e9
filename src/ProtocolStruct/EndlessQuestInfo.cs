/*
 * Quest record whose end_d is a string. It nests CampaignInfo and RewardInfo arrays and a single
 * EndlessUserInfo.
 */
namespace ProtocolStruct {
	public class EndlessQuestInfo {
		public int questId;
		public int questType;
		public string name;
		public int roundCount;
		public int progressMod;
		public int rankingCount;
		public string end_d;
		public int targetID;
		public int playable;
		public CampaignInfo[] campaignInfo;
		public RewardInfo[] rewardInfo;
		public EndlessUserInfo endlessUserInfo;
	}
}
