/*
 * Declares the RegistryUser call. The request sends the access token with a nickname and an int
 * affiliation, and the response returns a status, user info, cards and items.
 */
using UnityEngine;

namespace ProtocolService{
	public class RegistryUser : ProtocolServiceBase {
		
		public RegistryUser.Request request = new RegistryUser.Request();
		public RegistryUser.Response response = new RegistryUser.Response();
		
		public class Request {
			/// <summary>
			/// As with LoginService's token, this is read once when the RegistryUser is
			/// constructed, so it holds whatever value the native plugin returned at that moment.
			/// </summary>
			public string accessToken = TDNativePlugin.getAccessToken();
			public string nickname;
			public int affiliation;		
		}
		public class Response {
			public int status;
			public ProtocolStruct.UserInfo userInfo;
			public ProtocolStruct.CardInfo[] cards;
			public ProtocolStruct.ItemInfo[] items;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.RegistryUser;}
		}
		
		override public string url {
			get { return "api/RegistryUser";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Stores null if the value is not a Response.
			set { response = value as Response;}
		}
		
		public RegistryUser()
		{
		}   
	}
}
