/*
 * Declares the LoginService call. The Request fills in its access token, device model and OS in
 * field initializers, so each value is read once, when the LoginService and its Request are built;
 * maps stays null until it is set. The response returns user info, cards, items, the recovery
 * time, message, map and notify data, the login bonus and an option setting.
 */
using UnityEngine;

namespace ProtocolService{
	public class LoginService : ProtocolServiceBase {
		
		public LoginService.Request request = new LoginService.Request();
		public LoginService.Response response = new LoginService.Response();
		
		public class Request {
			/// <summary>
			/// This runs at construction, not at send time, so a token that changes later is only
			/// picked up if the field is reassigned or a new LoginService is created.
			/// </summary>
			public string accessToken = TDNativePlugin.getAccessToken();
			/// <summary>
			/// Unity's SystemInfo supplies the device model and operating system strings.
			/// </summary>
			public string model = SystemInfo.deviceModel;
			public string os = SystemInfo.operatingSystem;
			public ProtocolStruct.MapInfo[] maps;
		}
		public class Response {
			public int status;
			public ProtocolStruct.UserInfo userInfo;
			public ProtocolStruct.CardInfo[] cards;
			public ProtocolStruct.ItemInfo[] items;
			public string actRecoveryTime;
			public string message;
			public string msgDate;
			public ProtocolStruct.MapInfo[] maps;
			public ProtocolStruct.NotifyInfo[] notify;
			public int loginBonus;
			public int optionSetting;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.LoginService;}
		}
		
		override public string url {
			get { return "api/LoginService";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// The as cast leaves response null when the assigned value is not a Response.
			set { response = value as Response;}
		}
		
		public LoginService()
		{
		}   
	}
}
