/*
 * Reports the end of an endless quest run. The request carries a clear code and rank, int arrays
 * for cards, skills and items, several int totals and reach. The response returns round and
 * progress, the gained amounts, updated user, card and item data, progress rewards with their
 * cards, endless user info and raid outbreak info. The shape matches FinishQuestService, apart
 * from reach, round, progress and endlessUserInfo, and progress rewards take the place of stage
 * rewards.
 */
using UnityEngine;

namespace ProtocolService {
	public class FinishEndlessQuest : ProtocolServiceBase {
		public FinishEndlessQuest.Request request = new FinishEndlessQuest.Request();
		public FinishEndlessQuest.Response response = new FinishEndlessQuest.Response();
		public class Request {
			public int clearCode;
			public int clearRank;
			/// <summary>
			/// The cards, skills and items go out as int arrays, while the response returns cards
			/// as CardInfo objects.
			/// </summary>
			public int[] cards;
			public int[] skills;
			public int[] items;
			public int vm;
			public int ep;
			public int lp;
			public int fp;
			public int reach;
		}
		public class Response {
			public int status;
			public int round;
			public int progress;
			public int level;
			public int getExp;
			public int getVM;
			public int getFP;
			public int getEvPt;
			public int getLivePt;
			public ProtocolStruct.UserInfo userInfo;
			public ProtocolStruct.CardInfo[] cards;
			public ProtocolStruct.ItemInfo[] getItems;
			public ProtocolStruct.ProgressRewards[] progressRewards;
			public ProtocolStruct.CardInfo[] progressRewardCards;
			public ProtocolStruct.EndlessUserInfo endlessUserInfo;
			public ProtocolStruct.RaidOutbreakInfo raidOutbreakInfo;
		}
		override public ProtocolId protocolId {
			get { return ProtocolId.FinishEndlessQuest;}
		}
		override public string url {
			get { return "api/FinishEndlessQuest";}
		}
		override public object requestObject {
			get { return request;}
		}		
		override public object responseObject {
			// Replaces response as a whole; any value that is not a Response leaves it null.
			set { response = value as Response;}
			get { return response;}
		}
		public FinishEndlessQuest() {
		}
	}
}
