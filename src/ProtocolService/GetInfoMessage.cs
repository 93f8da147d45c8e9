/*
 * Declares the GetInfoMessage call, in which an empty request is answered by a status, a message
 * text with its date string and an array of notify entries.
 */
using UnityEngine;

namespace ProtocolService{
	public class GetInfoMessage : ProtocolServiceBase {
		
		public GetInfoMessage.Request request = new GetInfoMessage.Request();
		public GetInfoMessage.Response response = new GetInfoMessage.Response();
	
		public class Request {
		}
		public class Response {
			public int status;
			/// <summary>
			/// The message, msgDate and notify fields have the same names and types as in
			/// LoginService's response.
			/// </summary>
			public string message;
			public string msgDate;
			public ProtocolStruct.NotifyInfo[] notify;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.GetInfoMessage;}
		}
		
		override public string url {
			get { return "api/GetInfoMessage";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Any value that is not a Response leaves response null.
			set { response = value as Response;}
		}
		
		public GetInfoMessage()
		{
		}   
	}
}
