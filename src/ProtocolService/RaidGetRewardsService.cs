/*
 * Wraps api/RaidGetRewards with an empty Request. The reply, set through responseObject, returns
 * friend and boss names, plus the reward, reward-card, user, raid and destroy-bonus fields that
 * RaidBattleService's reply also carries.
 */
using UnityEngine;

namespace ProtocolService {
	public class RaidGetRewardsService : ProtocolServiceBase {
		public Request  request  = new Request ();
		public Response response = new Response ();
		
		public override ProtocolId protocolId {
			get { return ProtocolId.RaidGetRewards; }
		}
		public override string url {
			get { return "api/RaidGetRewards"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response; }
		}

		public class Request {
		}
		public class Response {
			public int status;
			public string friendName;
			public string bossName;
			public ProtocolStruct.RaidBattleReward[] rewards;
			public ProtocolStruct.CardInfo[] rewardCards;
			public ProtocolStruct.UserInfo userInfo;
			public ProtocolStruct.RaidInfo raidInfo;
			public ProtocolStruct.DestroyBonus destroyBonus;
		}
	}
}
