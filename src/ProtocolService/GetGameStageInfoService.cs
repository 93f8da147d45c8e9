/*
 * Declares the GetGameStageInfo call. It sends a stage id with an array of map info, and it
 * receives a status, the stage's area info and map info.
 */
using UnityEngine;

namespace ProtocolService{
	public class GetGameStageInfoService : ProtocolServiceBase {
		public GetGameStageInfoService.Request request = new GetGameStageInfoService.Request();
		public GetGameStageInfoService.Response response = new GetGameStageInfoService.Response();
		public class Request {
			public int stageId;
			/// <summary>
			/// The maps field appears in both the request and the response, as in GetMapDataService
			/// and GetQuestStageInfoService, so map info travels out and comes back on this call.
			/// </summary>
			public ProtocolStruct.MapInfo[] maps;
		}
		public class Response {
			public int status;
			public ProtocolStruct.AreaInfo[] areas;
			public ProtocolStruct.MapInfo[] maps;			
		}
		override public ProtocolId protocolId{
			get {return ProtocolId.GetGameStageInfo;}
		}		
		override public string url {
			get { return "api/GetGameStageInfo";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// The as cast yields null for any value that is not a Response.
			set { response = value as Response;}
		}
		public GetGameStageInfoService()
		{
		}   
	}
}
