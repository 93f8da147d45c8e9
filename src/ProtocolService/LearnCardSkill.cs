/*
 * Declares the LearnCardSkill call. It sends a card sequence id and an item id, and it receives a
 * status, both ids returned again and a skill id.
 */
using UnityEngine;

namespace ProtocolService{
	public class LearnCardSkill : ProtocolServiceBase {
		
		public LearnCardSkill.Request request = new LearnCardSkill.Request();
		public LearnCardSkill.Response response = new LearnCardSkill.Response();
	
		public class Request {
			public int seqId;
			public int itemId;
		}
		public class Response {
			public int status;
			/// <summary>
			/// Because seqId and itemId come back alongside skillId, a handler can match the reply
			/// to the card and item without reading request.
			/// </summary>
			public int seqId;
			public int itemId;
			public int skillId;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.LearnCardSkill;}
		}
		
		override public string url {
			get { return "api/LearnCardSkill";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// The as cast yields null for a mismatched value.
			set { response = value as Response;}
		}
		
		public LearnCardSkill()
		{
		}   
	}
}
