/*
 * Declares the UpdateQuestInfo call. It reports stage and area ids, a guest id, several counts,
 * the items gained and an int date, and it receives only a status.
 */
using UnityEngine;

namespace ProtocolService{
	public class UpdateQuestInfoService : ProtocolServiceBase {
		
		public UpdateQuestInfoService.Request request = new UpdateQuestInfoService.Request();
		public UpdateQuestInfoService.Response response = new UpdateQuestInfoService.Response();
	
		public class Request {
			public int stageId;
			public int areaId;
			/// <summary>
			/// This is an int, while StartQuestService holds guestId as a long, so copying a value
			/// from there needs an explicit cast.
			/// </summary>
			public int guestId;
			public int count;
			public ProtocolStruct.QuestGetItemInfo[] getItems;
			public int summonCount;
			public int leaderSkillCnt;
			/// <summary>
			/// This date is an int, unlike the string date fields in other responses here.
			/// </summary>
			public int date;
		}
		public class Response {
			public int status;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.UpdateQuestInfo;}
		}
		
		override public string url {
			get { return "api/UpdateQuestInfo";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Anything that is not a Response is stored as null.
			set { response = value as Response;}
		}
		
		public UpdateQuestInfoService()
		{
		}   
	}
}
