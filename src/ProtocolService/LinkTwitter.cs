/*
 * Declares the LinkTwitter call, which sends an empty request and receives a response that holds
 * only a status.
 */
using UnityEngine;

namespace ProtocolService{
	public class LinkTwitter : ProtocolServiceBase {
		
		public LinkTwitter.Request request = new LinkTwitter.Request();
		public LinkTwitter.Response response = new LinkTwitter.Response();
	
		public class Request {
		}
		public class Response {
			public int status;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.LinkTwitter;}
		}
		
		override public string url {
			get { return "api/LinkTwitter";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Anything that is not a Response is stored as null.
			set { response = value as Response;}
		}
		
		public LinkTwitter()
		{
		}   
	}
}
