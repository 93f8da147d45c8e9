/*
 * Defines the GetScenarioList call, whose empty request returns ScenarioInfo entries that each
 * hold only a scenario id, the same int type FinishReadingScenario sends.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// シナリオ情報一覧取得
/// </summary>
namespace ProtocolService
{
	public class GetScenarioList : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetScenarioList; }
		}
		public override string url { get { return "api/GetScenarioList"; } }

		public Request request = new Request();

		public override object requestObject
		{
			get { return request; }
		}

		public Response response = new Response();

		public override object responseObject
		{
			get { return response; }
			set
			{
				response = value as Response;
			}
		}
		
		public class Request
		{
		}
		
		public class Response
		{
			public int status;
			
			public ScenarioInfo[] scenarios;	// シナリオ情報一覧
	    }

		/// <summary>
		/// Nested here, so outside code names it GetScenarioList.ScenarioInfo.
		/// </summary>
		public class ScenarioInfo
		{
			public int scenarioId;
		}
	}
}
