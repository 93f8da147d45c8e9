/*
 * Wraps api/DominionEnemyList with an empty Request. The reply, assigned through responseObject,
 * lists Enemy entries, each an OtherPlayerInfo with its own win and lose counts, beside the
 * player's overall winCnt and loseCnt.
 */
using UnityEngine;

namespace ProtocolService {
	public class DominionEnemyList : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get {
				return ProtocolId.DominionEnemyList;
			}
		}

		public override string url {
			get {
				return "api/DominionEnemyList";
			}
		}
		
		public override object requestObject {
			get {
				return request;
			}
		}
		
		public override object responseObject {
			get {
				return response;
			}
			set {
				response = value as Response;
			}
		}

		public class Request {
		}

		public class Response {
			public int status;
			public Enemy[] enemies;
			public int winCnt;
			public int loseCnt;
		}

		public class Enemy {
			public ProtocolStruct.OtherPlayerInfo userInfo;
			public int winCnt;
			public int loseCnt;
		}
	}
}
