/*
 * Holds one api/RaidGetTeamRanking call. The request bounds the rows by minRankSeq and maxRankSeq.
 * The reply, set through responseObject, returns a date string, RaidRankingInfo rows, and the
 * team's rank number, count and sequence.
 */
using UnityEngine;

namespace ProtocolService {
	public class RaidGetTeamRankingService : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.RaidGetTeamRanking; }
		}
		
		public override string url {
			get { return "api/RaidGetTeamRanking"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response; }
		}
		
		public class Request {
			public int minRankSeq;
			public int maxRankSeq;
		}
		public class Response {
			public int status;
			public string date;
			public ProtocolStruct.RaidRankingInfo[] raidRankingInfo;
			public int teamRankNo;
			public int teamRankCnt;
			public int teamRankSeq;
		}
	}
}
