/*
 * Declares the GetMapData call, which sends an array of map info and receives a status and an
 * array of map info back.
 */
using UnityEngine;

namespace ProtocolService{
	public class GetMapDataService : ProtocolServiceBase {
		
		public GetMapDataService.Request request = new GetMapDataService.Request();
		public GetMapDataService.Response response = new GetMapDataService.Response();
	
		public class Request {
			/// <summary>
			/// Defaults to null and stays null unless the caller assigns it before sending.
			/// </summary>
			public ProtocolStruct.MapInfo[] maps;
		}
		public class Response {
			public int status;
			public ProtocolStruct.MapInfo[] maps;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.GetMapData;}
		}
		
		override public string url {
			get { return "api/GetMapData";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// The as cast stores null when given something other than a Response.
			set { response = value as Response;}
		}
		
		public GetMapDataService()
		{
		}   
	}
}
