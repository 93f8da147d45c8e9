/*
 * Binds api/GetMissionReward. The request sends seetNum, rewardGetFlag, ClearFlag and missionId.
 * The reply, set through responseObject, holds the same four fields and no status.
 */
using UnityEngine;

namespace ProtocolService {
		public class GetMissionReward : ProtocolServiceBase {
		public Request request = new Request ();
		public Response response = new Response ();
		
		public override ProtocolId protocolId {
			get { return ProtocolId.GetMissionReward; }
		}
		public override string url {
			get { return "api/GetMissionReward"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response; }
		}
		
		public class Request {
			public int seetNum;
			public int rewardGetFlag;
			/// <summary>
			/// Capitalized here, while missionPanel and missionReward spell this field clearFlag.
			/// </summary>
			public int ClearFlag;
			public int missionId;
		}
		
		public class  Response {
			public int seetNum;
			public int rewardGetFlag;
			public int ClearFlag;
			public int missionId;

		}
		
	}
}
