/*
 * Binds api/RaidReliefRequest: the request sends one seqId, and the reply, set through
 * responseObject, holds only a status.
 */
using UnityEngine;

namespace ProtocolService {
	public class RaidReliefRequestService : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();
		
		public override ProtocolId protocolId {
			get { return ProtocolId.RaidReliefRequest; }
		}
		
		public override string url {
			get { return "api/RaidReliefRequest"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			// Any other type sets response to null through the as cast.
			set { response = value as Response; }
		}
		
		public class Request {
			public int seqId;
		}
		public class Response {
			public int status;
		}
	}
}
