/*
 * Carries api/RaidGetMemberRanking with an empty Request. The reply, set through responseObject,
 * returns a status and RaidRankingInfo rows, the element type that RaidGetTeamRankingService also
 * uses.
 */
using UnityEngine;

namespace ProtocolService {
	public class RaidGetMemberRankingService : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.RaidGetMemberRanking; }
		}

		public override string url {
			get { return "api/RaidGetMemberRanking"; }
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
			public ProtocolStruct.RaidRankingInfo[] raidRankingInfo;
		}
	}
}
