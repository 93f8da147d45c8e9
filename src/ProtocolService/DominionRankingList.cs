/*
 * Holds one api/DominionRankingList call. The request gives a rank range and a weekFlag. The
 * reply, assigned through responseObject, echoes the range and adds myRank, maxRankCnt and the
 * Ranker rows.
 */
using UnityEngine;

namespace ProtocolService {
	public class DominionRankingList : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get {
				return ProtocolId.DominionRankingList;
			}
		}

		public override string url {
			get {
				return "api/DominionRankingList";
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
			public int minRankNo;
			public int maxRankNo;
			public int weekFlag;
		}
		public class Response {
			public int status;
			public int myRank;
			public int minRankNo;
			public int maxRankNo;
			public int maxRankCnt;
			public Ranker[] ranks;
		}

		/// <summary>
		/// One row of ranks: a rank number, the player's OtherPlayerInfo, and that player's win and
		/// lose counts.
		/// </summary>
		public class Ranker {
			public int rank;
			public ProtocolStruct.OtherPlayerInfo userInfo;
			public int winCnt;
			public int loseCnt;
		}
	}
}
