/*
 * Carries one api/DominionWeeklyResult call with an empty Request. The reply, set through
 * responseObject, holds per-affiliation BattleResult bp values, getBp, getVm, FriendPt and LivePt.
 * Its GetCard and GetItem lists each pair an id with a num.
 */
using UnityEngine;

namespace ProtocolService {
	public class DominionWeeklyResult : ProtocolServiceBase {
		public Request	request = new Request();
		public Response response = new Response();
		
		public override ProtocolId protocolId {
			get { return ProtocolId.DominionWeeklyResult; }
		}
		public override string url {
			get { return "api/DominionWeeklyResult"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response;}
		}

		public class Request {
		}
		
		public class Response {
			public int status;
			public BattleResult[] battleResults;
			public int getBp;
			public int getVm;
			public GetCard[] getCards;
			public GetItem[] getItems;

			public int FriendPt;
			public int LivePt;
		}
		
		/// <summary>
		/// Distinct from DominionTopInfo.BattleResult, whose second field is weeklyBp, not bp.
		/// </summary>
		public class BattleResult {
			public int affiliation;
			public int bp;
		}

		public class GetCard {
			public int cardId;
			public int num;
		}

		public class GetItem {
			public int itemId;
			public int num;
		}
	}
}
