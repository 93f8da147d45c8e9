/*
 * Record of a campaign id, a campaign type and a link string.
 */
namespace ProtocolStruct {
	public class CampaignInfo {
		public int campaignId;
		public int campaignType;
		public string link;
	}
}
