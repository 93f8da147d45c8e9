/*
 * Gathers the main page data in one round trip. The request sends map info, and the response
 * returns user info, feeds, events, map info, app serials, endless and raid data, along with a set
 * of int counts and flags. Unlike most responses in this namespace, this Response has no status
 * field.
 */
using UnityEngine;

namespace ProtocolService{
	public class GetMyPageInfo : ProtocolServiceBase {
		public GetMyPageInfo.Request request = new GetMyPageInfo.Request();
		public GetMyPageInfo.Response response = new GetMyPageInfo.Response();
		public class Request {
			public ProtocolStruct.MapInfo[] maps;
		}
		public class Response {
			public ProtocolStruct.UserInfo userInfo;
			public ProtocolStruct.Feed[] feeds;
			/// <summary>
			/// An int field that is never filled keeps its default of 0, so in this class a zero
			/// count and an unset count look the same.
			/// </summary>
			public int numPresent;
			public ProtocolStruct.Event[] events;
			public int loginBonus;
			public int friendReq;
			public int numScenario;
			public ProtocolStruct.MapInfo[] maps;
			public int topEventId;
			public ProtocolStruct.AppserialInfo[] appserials;
			public int numInfo;
			public ProtocolStruct.Endless endless;
			public ProtocolStruct.Raid raid;
			public int numCollabo;
			public int numMission;
			public int ruru;
			public int numPossessItem;
		}
		override public ProtocolId protocolId{
			get {return ProtocolId.GetMyPageInfo;}
		}
		override public string url {
			get { return "api/GetMyPageInfo";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Replaces response; a value that is not a Response makes it null.
			set { response = value as Response;}
		}
		public GetMyPageInfo()
		{
		}   
	}
}
