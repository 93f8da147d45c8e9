/*
 * Wraps api/RaidGetBossLog. The request sends a seqId, and the reply, set through responseObject,
 * returns a status, an mvpName and the RaidLog entries.
 */
using UnityEngine;

namespace ProtocolService {
	public class RaidGetBossLogService : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.RaidGetBossLog; }
		}
		
		public override string url {
			get { return "api/RaidGetBossLog"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response; }
		}
		
		public class Request {
			public int seqId;
		}
		public class Response {
			public int status;
			public string mvpName;
			public ProtocolStruct.RaidLog[] logs;
		}
	}
}
