/*
 * Pairs a request and a reply for api/DominionAutoPlacement. The request names the player's deck
 * and an enemy user and deck. The reply, assigned through responseObject, returns unit positions
 * for both sides and a battleId.
 */
using UnityEngine;

namespace ProtocolService {
	public class DominionAutoPlacement : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.DominionAutoPlacement; }
		}

		public override string url {
			get { return "api/DominionAutoPlacement"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			// The as cast yields null for any object that is not this nested Response, so a
			// mismatched reply leaves response null instead of throwing.
			set { response = value as Response; }
		}

		public class Request {
			public int deckId;
			public long enemyUserId;
			public int enemyDeckId;
		}
		public class Response {
			public int status;
			public int deckid;
			public UnitPosition[] unitPositions;
			public UnitPosition[] enemyPositions;
			public int battleId;
		}

		public class UnitPosition {
			public int seqId;
			public int cardId;
			public int x; 
			public int y;
			public int normalSkId;
		}
	}
}
