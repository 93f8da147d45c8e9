/*
 * Binds api/RaidGetInfo to an empty Request. The reply, set through responseObject, holds a status
 * and one RaidInfo, the type the battle, reward and test-raid replies also carry.
 */
using UnityEngine;

namespace ProtocolService {
	public class RaidGetInfoService : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.RaidGetInfo; }
		}
		
		public override string url {
			get { return "api/RaidGetInfo"; }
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
			public ProtocolStruct.RaidInfo raidInfo;
		}
	}
}
