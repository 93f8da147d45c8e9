/*
 * Binds api/DominionDailyResult to an empty Request and a flat Response of integers: a status,
 * day, week and total bp, battle, win and lose counts, rank, previous and current grade ids and a
 * weekFlag, filled through responseObject.
 */
using UnityEngine;

namespace ProtocolService {
	public class DominionDailyResult : ProtocolServiceBase {
		public Request request = new Request();
		public Response response = new Response();

		public override ProtocolId protocolId {
			get { return ProtocolId.DominionDailyResult; }
		}

		public override string url {
			get { return "api/DominionDailyResult"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response; }
		}

		public class Request {
		}

		public class Response {
			public int status;
			public int dayBp;
			public int weekBp;
			public int totalBp;
			public int battleCnt;
			public int winCnt;
			public int loseCnt;
			public int rank;
			public int prevGradeId;
			public int currentGradeId;
			public int weekFlag;
		}
	}
}
