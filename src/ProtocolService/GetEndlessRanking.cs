/*
 * Requests one quest's ranking between two rank sequence positions. The reply holds the ranking
 * entries, a date string, the caller's own rank number and sequence, and the total rank count.
 */
using UnityEngine;

namespace ProtocolService {
	public class GetEndlessRanking : ProtocolServiceBase {
		public GetEndlessRanking.Request request = new GetEndlessRanking.Request();
		public GetEndlessRanking.Response response = new GetEndlessRanking.Response();
		public class Request {
			public int questId;
			/// <summary>
			/// The two sequence values select the slice of the ranking to fetch; both are plain
			/// ints that default to 0.
			/// </summary>
			public int minRankSeq;
			public int maxRankSeq;
		}
		public class Response {
			public int status;
			/// <summary>
			/// The date is kept as a string, so no date parsing happens in this class.
			/// </summary>
			public string date;
			public ProtocolStruct.RankingInfo[] rankingInfo;
			public int myRankNo;
			public int maxRankCnt;
			public int myRankSeq;
		}
		override public ProtocolId protocolId {
			get { return ProtocolId.GetEndlessRanking;}
		}
		override public string url {
			get { return "api/GetEndlessRanking";}
		}
		override public object requestObject {
			get { return request;}
		}		
		override public object responseObject {
			// A mismatched value leaves response null.
			set { response = value as Response;}
			get { return response;}
		}
		public GetEndlessRanking() {
		}
	}
}
