/*
 * Carries one api/GetScript call. The request names a filename and timestamp. The reply, set
 * through responseObject, returns a status, the filename, the timestamp and the script text.
 */
using UnityEngine;

namespace ProtocolService {
	public class GetScriptService : ProtocolServiceBase {
		public Request	request  = new Request ();
		public Response response = new Response ();
		
		public override ProtocolId protocolId {
			get { return ProtocolId.GetScript; }
		}
		public override string url {
			get { return "api/GetScript"; }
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
		}

		/// <summary>
		/// Same values as GetCollaboInfoService.Status. The status field is an int, so cast before
		/// comparing.
		/// </summary>
		public enum Status {
			Success = 0,
			NotFound = 1,
			LoadAsset = 2,
		}
	}
}
