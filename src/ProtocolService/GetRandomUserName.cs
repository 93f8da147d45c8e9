/*
 * Declares the GetRandomUserName call, in which an empty request is answered by a status and an
 * array of name strings.
 */
using UnityEngine;

namespace ProtocolService{
	public class GetRandomUserName : ProtocolServiceBase {
		
		public GetRandomUserName.Request request = new GetRandomUserName.Request();
		public GetRandomUserName.Response response = new GetRandomUserName.Response();
	
		public class Request {
		}
		public class Response {
			public int status;
			/// <summary>
			/// Although the name is singular, this is an array that can offer several names, so
			/// code reading it must handle a null or empty array.
			/// </summary>
			public string[] name;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.GetRandomUserName;}
		}
		
		override public string url {
			get { return "api/GetRandomUserName";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Any value that is not a Response sets response to null.
			set { response = value as Response;}
		}
		
		public GetRandomUserName()
		{
		}   
	}
}
