/*
 * Holds one api/RaidBattle call. The request sends a seqId and a commandId. The reply, set through
 * responseObject, returns the battle result, combo and combo bonus, unit status, direction,
 * rewards and reward cards, updated user and raid info, and a destroy bonus.
 */
using UnityEngine;

namespace ProtocolService {
	public class RaidBattleService : ProtocolServiceBase {
		public Request  request  = new Request ();
		public Response response = new Response ();
		
		public override ProtocolId protocolId {
			get { return ProtocolId.RaidBattle; }
		}
		public override string url {
			get { return "api/RaidBattle"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response; }
		}

		public class Request {
			/// <summary>
			/// The same seqId field keys the RaidGetBossLog and RaidReliefRequest requests.
			/// </summary>
			public int seqId;
			public int commandId;
		}
		public class Response {
			public int status;
			public int battleResult;
			public int combo;
			public int comboBonus;
			public ProtocolStruct.RaidUnitStatus[] raidUnitStatus;
			public ProtocolStruct.RaidDirection raidDirection;
			public ProtocolStruct.RaidBattleReward[] rewards;
			public ProtocolStruct.CardInfo[] rewardCards;
			public ProtocolStruct.UserInfo userInfo;
			public ProtocolStruct.RaidInfo raidInfo;
			public ProtocolStruct.DestroyBonus destroyBonus;
		}
	}
}
