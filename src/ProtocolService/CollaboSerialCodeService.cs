/*
 * Holds one api/CollaboSerialCode call: the request sends a code and an access token, and a reply
 * assigned through responseObject fills a status and an array of Collaboitems.
 */
using UnityEngine;

namespace ProtocolService {
	public class CollaboSerialCodeService : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.CollaboSerialCode; }
		}

		public override string url {
			get { return "api/CollaboSerialCode"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response; }
		}

		public class Request {
			public string code;
			/// <summary>
			/// Evaluated when this Request is constructed, and the request field builds one
			/// together with the service, so the token is the one current at that moment.
			/// </summary>
			public string accessToken = TDNativePlugin.getAccessToken();
		}

		public class Response {
			public int status;
			public ProtocolStruct.Collaboitems[] items;
		}
	}
}
