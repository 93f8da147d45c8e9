/*
 * Wraps api/GetMissionInfo with an empty Request. The reply, set through responseObject, carries
 * seetNum, two name strings, missionStatus and isComplete, plus arrays of missionPanel and
 * seetComplete entries.
 */
using UnityEngine;

namespace ProtocolService {
		public class GetMissionInfo : ProtocolServiceBase {
			public Request request = new Request ();
			public Response response = new Response ();

			public override ProtocolId protocolId {
				get { return ProtocolId.GetMissionInfo; }
			}
			public override string url {
				get { return "api/GetMissionInfo"; }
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

			/// <summary>
			/// Like GetMissionReward's reply, this one has no status field.
			/// </summary>
			public class  Response {
			public int seetNum;
			public string seetName;
			public string completeName;
			public int missionStatus;
			public int isComplete;
			public ProtocolStruct.missionPanel[] missionPanel;
			public ProtocolStruct.seetComplete[] seetComplete;
			}
		
	}
}
