/*
 * Declares the StartQuest call. It sends a stage id, an area id and a guest id, and it receives a
 * status, actPt, other players' info, items the quest can yield, the recovery time and clearVm.
 */
using UnityEngine;

namespace ProtocolService{
	public class StartQuestService : ProtocolServiceBase {
		
		public StartQuestService.Request request = new StartQuestService.Request();
		public StartQuestService.Response response = new StartQuestService.Response();
	
		public class Request {
			public int stageId;
			public int areaId;
			/// <summary>
			/// This is a long, while UpdateQuestInfoService sends guestId as an int, so passing the
			/// value there needs an explicit conversion.
			/// </summary>
			public long guestId;
		}
		public class Response {
			public int status;
			public int actPt;
			public ProtocolStruct.OtherPlayerInfo[] otherPlayerInfo;
			public ProtocolStruct.QuestGetItemInfo[] items;
			/// <summary>
			/// This is a string, while HeartBeat returns its recovery value as an int.
			/// </summary>
			public string actRecoveryTime;
			public int clearVm;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.StartQuest;}
		}
		
		override public string url {
			get { return "api/StartQuest";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Any value that is not a Response is stored as null.
			set { response = value as Response;}
		}
		
		public StartQuestService()
		{
		}   
	}
}
