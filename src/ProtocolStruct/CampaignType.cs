namespace ProtocolStruct {
	/// <summary>
	/// CampaignInfo.campaignType: a text banner or an image banner. The value is also part of the
	/// banner's asset name ("campaign_00042_1").
	/// </summary>
	public enum CampaignType {
		Text  = 1,
		Image = 2,
	}
}
