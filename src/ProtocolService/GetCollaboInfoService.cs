/*
 * Holds one api/GetCollaboInfo call. The request names a filename and timestamp. The reply, set
 * through responseObject, returns a status, the filename and timestamp, a script string and a
 * serialCode.
 */
using UnityEngine;

namespace ProtocolService {
	public class GetCollaboInfoService : ProtocolServiceBase {
		public Request	request  = new Request ();
		public Response response = new Response ();
		
		public override ProtocolId protocolId {
			get { return ProtocolId.GetCollaboInfo; }
		}
		public override string url {
			get { return "api/GetCollaboInfo"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response;}
		}
		
		public class Request {
			public string	filename;
			public string	timestamp;	
		}
		public class Response {
			public int status;
			public string filename;
			public string timestamp;
			public string script;
			public string serialCode;
		}

		/// <summary>
		/// Values for the reply's status. That field is a plain int, so compare it against a cast
		/// value.
		/// </summary>
		public enum Status {
			Success = 0,
			NotFound = 1,
			LoadAsset = 2,
		}
	}
}
