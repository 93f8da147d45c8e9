using UnityEngine;

namespace ProtocolService{
	/// <summary>
	/// Declares the OpenReview call, in which an empty request is answered by a response carrying
	/// only a status.
	/// </summary>
	public class OpenReview : ProtocolServiceBase {
		
		public OpenReview.Request request = new OpenReview.Request();
		public OpenReview.Response response = new OpenReview.Response();
	
		public class Request {
		}
		public class Response {
			public int status;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.OpenReview;}
		}
		
		override public string url {
			get { return "api/OpenReview";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// A value that is not a Response is stored as null.
			set { response = value as Response;}
		}
		
		public OpenReview()
		{
		}   
	}
}
