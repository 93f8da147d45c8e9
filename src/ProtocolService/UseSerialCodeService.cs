/*
 * Carries api/UseSerialCode with the same request shape as CollaboSerialCodeService. Its reply
 * items are SerialInfo, whose six integer fields match those of Collaboitems.
 */
using UnityEngine;

namespace ProtocolService {
	public class UseSerialCodeService : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.UseSerialCode; }
		}

		public override string url {
			get { return "api/UseSerialCode"; }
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
			/// Read once, when this Request is constructed, so a later token change needs this
			/// field reassigned.
			/// </summary>
			public string accessToken = TDNativePlugin.getAccessToken();
		}

		public class Response {
			public int status;
			public ProtocolStruct.SerialInfo[] items;
		}
	}
}
