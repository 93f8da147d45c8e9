/*
 * Holds one api/InviteEntry call: the request sends an inviteId, and the reply, set through
 * responseObject, returns a status and an inviteId.
 */
using UnityEngine;

namespace ProtocolService {
	public class InviteEntryService : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.InviteEntry; }
		}

		public override string url {
			get { return "api/InviteEntry"; }
		}

		public override object requestObject {
			get { return request; }
		}

		public override object responseObject {
			get { return response; }
			// A value that is not this Response sets response to null through the as cast.
			set { response = value as Response; }
		}

		public class Request {
			public string inviteId;
		}
		public class Response {
			public int status;
			public string inviteId;
		}
	}
}
