/*
 * Wraps api/TestGenRaid with an empty Request. The reply, set through responseObject, returns a
 * status, a RaidOutbreakInfo as in DominionBattle, and a RaidInfo as in RaidGetInfoService.
 */
using UnityEngine;

namespace ProtocolService {
	public class TestGenRaid : ProtocolServiceBase {
		public Request  request  = new Request ();
		public Response response = new Response ();
		
		public override ProtocolId protocolId {
			get { return ProtocolId.TestGenRaid; }
		}
		
		public override string url {
			get { return "api/TestGenRaid"; }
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
			public ProtocolStruct.RaidOutbreakInfo raidOutbreakInfo;
			public ProtocolStruct.RaidInfo raidInfo;
		}
	}
}
