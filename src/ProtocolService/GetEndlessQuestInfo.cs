/*
 * Declares the GetEndlessQuestInfo call, in which an empty request returns a status and an array
 * of endless quest info.
 */
using UnityEngine;

namespace ProtocolService {
	public class GetEndlessQuestInfo : ProtocolServiceBase {
		public GetEndlessQuestInfo.Request request = new GetEndlessQuestInfo.Request();
		public GetEndlessQuestInfo.Response response = new GetEndlessQuestInfo.Response();
		public class Request {
		}
		public class Response {
			public int status;
			public ProtocolStruct.EndlessQuestInfo[] questInfo;
		}
		override public ProtocolId protocolId {
			get { return ProtocolId.GetEndlessQuestInfo;}
		}
		override public string url {
			get { return "api/GetEndlessQuestInfo";}
		}
		override public object requestObject {
			get { return request;}
		}		
		override public object responseObject {
			// The setter replaces response as a whole, and a value that is not a Response makes it
			// null, so code that reads questInfo should check response first.
			set { response = value as Response;}
			get { return response;}
		}
		public GetEndlessQuestInfo() {
		}
	}
}
