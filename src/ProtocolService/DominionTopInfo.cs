/*
 * Binds api/DominionTopInfo to an empty Request. Its reply, set through responseObject, holds
 * getBp, firstDominion and BattleResult entries that pair an affiliation with its weeklyBp.
 */
using UnityEngine;

namespace ProtocolService {
	public class DominionTopInfo : ProtocolServiceBase {
		public Request	request  = new Request ();
		public Response response = new Response ();
		
		public override ProtocolId protocolId {
			get { return ProtocolId.DominionTopInfo; }
		}
		public override string url {
			get { return "api/DominionTopInfo"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			// A value of another type leaves response null.
			set { response = value as Response;}
		}

		public class Request {
		}

		public class Response {
			public int status;
			public int getBp;
			public int firstDominion;
			public BattleResult[] battleResults;
		}

		public class BattleResult {
			public int affiliation;
			public int weeklyBp;
		}
	}
}
