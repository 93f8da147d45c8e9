/*
 * Declares the GetGuestUser call, in which the request's int type selects the kind of guest list.
 * The response returns a status with an array of other players' info.
 */
using UnityEngine;

namespace ProtocolService{
	public class GetGuestUserService : ProtocolServiceBase {
		/// <summary>
		/// These are static readonly rather than const, so they cannot be used as case labels in a
		/// switch, and request.type is a plain int that accepts any value.
		/// </summary>
		public static readonly int Type_Random = 1;
		public static readonly int Type_Friend = 2;
		public GetGuestUserService.Request request = new GetGuestUserService.Request();
		public GetGuestUserService.Response response = new GetGuestUserService.Response();
	
		public class Request {
			public int type;
		}
		public class Response {
			public int status;
			public ProtocolStruct.OtherPlayerInfo[] guests;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.GetGuestUser;}
		}	
		override public string url {
			get { return "api/GetGuestUser";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// A value that is not a Response is stored as null.
			set { response = value as Response;}
		}
		
		public GetGuestUserService()
		{
		}   
	}
}
