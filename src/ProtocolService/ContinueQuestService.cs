/*
 * Declares the ContinueQuest call. The Request carries no fields, and the Response returns a
 * status and an orb count; protocolId and url tie the pair to the server route.
 */
using UnityEngine;

namespace ProtocolService{
	public class ContinueQuestService : ProtocolServiceBase {
		
		public ContinueQuestService.Request request = new ContinueQuestService.Request();
		public ContinueQuestService.Response response = new ContinueQuestService.Response();
	
		/// <summary>
		/// Has no fields, so every call sends the same request content.
		/// </summary>
		public class Request {
		}
		public class Response {
			public int status;
			public int orb;		
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.ContinueQuest;}
		}
		
		override public string url {
			get { return "api/ContinueQuest";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// A null value, or one that is not a Response, leaves response null.
			set { response = value as Response;}
		}
		
		public ContinueQuestService()
		{
		}   
	}
}
