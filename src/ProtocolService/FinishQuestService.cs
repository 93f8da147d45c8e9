/*
 * Declares the FinishQuest call for a normal quest. The request reports a clear code and rank, int
 * arrays for cards, skills and items, and vm, ep, lp and fp. The response returns the level, the
 * gained amounts, updated user, card and item data, stage rewards with their cards and raid
 * outbreak info.
 */
using UnityEngine;

namespace ProtocolService{
	public class FinishQuestService : ProtocolServiceBase {
		
		public FinishQuestService.Request request = new FinishQuestService.Request();
		public FinishQuestService.Response response = new FinishQuestService.Response();
	
		public class Request {
			public int clearCode;
			public int clearRank;
			public int[] cards;
			public int[] skills;
			public int[] items;
			public int vm;
			public int ep;
			public int lp;
			public int fp;
		}
		public class Response {
			public int status;
			public int level;
			public int getExp;
			public int getVM;
			public int getFP;
			public int getEvPt;
			public int getLivePt;
			public ProtocolStruct.UserInfo userInfo;
			public ProtocolStruct.CardInfo[] cards;
			public ProtocolStruct.ItemInfo[] getItems;
			/// <summary>
			/// The struct name is the lowercase stageRewards, unlike ProgressRewards in
			/// FinishEndlessQuest, so references must use that exact spelling.
			/// </summary>
			public ProtocolStruct.stageRewards[] stageRewards;
			public ProtocolStruct.CardInfo[] stageRewardCards;
			public ProtocolStruct.RaidOutbreakInfo raidOutbreakInfo;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.FinishQuest;}
		}
		
		override public string url {
			get { return "api/FinishQuest";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Anything that is not a Response is stored as null.
			set { response = value as Response;}
		}
		
		public FinishQuestService()
		{
		}   
	}
}
