/*
 * Declares the GetQuestStageInfo call, which sends map info and receives a status, stage info and
 * map info. It has the same shape as GetGameStageInfoService, except that it sends no stage id and
 * returns stages instead of areas.
 */
using UnityEngine;

namespace ProtocolService{
	public class GetQuestStageInfoService : ProtocolServiceBase {
		
		public GetQuestStageInfoService.Request request = new GetQuestStageInfoService.Request();
		public GetQuestStageInfoService.Response response = new GetQuestStageInfoService.Response();
	
		public class Request {
			public ProtocolStruct.MapInfo[] maps;
		}
		public class Response {
			public int status;
			public ProtocolStruct.StageInfo[] stages;
			public ProtocolStruct.MapInfo[] maps;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.GetQuestStageInfo;}
		}
		
		override public string url {
			get { return "api/GetQuestStageInfo";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// A mismatched value stores null.
			set { response = value as Response;}
		}
		
		public GetQuestStageInfoService()
		{
		}   
	}
}
