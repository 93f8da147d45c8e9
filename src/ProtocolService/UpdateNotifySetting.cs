/*
 * Declares the UpdateNotifySetting call, which sends a single registId string and receives only a
 * status.
 */
using UnityEngine;

namespace ProtocolService{
	public class UpdateNotifySetting : ProtocolServiceBase {
		
		public UpdateNotifySetting.Request request = new UpdateNotifySetting.Request();
		public UpdateNotifySetting.Response response = new UpdateNotifySetting.Response();
	
		public class Request {
			/// <summary>
			/// This string defaults to null and is sent as whatever the caller assigned.
			/// </summary>
			public string registId;			
		}
		public class Response {
			public int status;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.UpdateNotifySetting;}
		}
		
		override public string url {
			get { return "api/UpdateNotifySetting";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// A value that is not a Response makes response null.
			set { response = value as Response;}
		}
		
		public UpdateNotifySetting()
		{
		}   
	}
}
