/*
 * Starts an endless quest by sending a quest id and a guest id. The reply holds a status, quest
 * and script ids, contFlag, actPt, other players' info, the recovery time as a string, clearVm,
 * quest items, and arrays of EndInfo and LimitInfo.
 */
using UnityEngine;

namespace ProtocolService {
	public class StartEndlessQuest : ProtocolServiceBase {
		public StartEndlessQuest.Request request = new StartEndlessQuest.Request();
		public StartEndlessQuest.Response response = new StartEndlessQuest.Response();
		public class Request {
			public int questId;
			/// <summary>
			/// This is a long, the same type as StartQuestService's guestId.
			/// </summary>
			public long guestId;
		}
		public class Response {
			public int status;
			public int questId;
			public int scriptId;
			public int contFlag;
			public int actPt;
			public ProtocolStruct.OtherPlayerInfo[] otherPlayerInfo;
			public string actRecoveryTime;
			public int clearVm;
			public ProtocolStruct.QuestGetItemInfo[] items;
			/// <summary>
			/// EndInfo and LimitInfo are not qualified with ProtocolStruct, unlike the other
			/// structs here, so they resolve by ordinary name lookup.
			/// </summary>
			public EndInfo[] endInfo;
			public LimitInfo[] limitInfo;
		}
		override public ProtocolId protocolId {
			get { return ProtocolId.StartEndlessQuest;}
		}
		override public string url {
			get { return "api/StartEndlessQuest";}
		}
		override public object requestObject {
			get { return request;}
		}		
		override public object responseObject {
			// A value that is not a Response leaves response null.
			set { response = value as Response;}
			get { return response;}
		}
		public StartEndlessQuest() {
		}
	}
}
