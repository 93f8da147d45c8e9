/*
 * Defines the FinishReadingScenario call, which sends one scenarioId and gets back only a status
 * code. Request and response are created with the object, so neither is null until responseObject
 * is assigned.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// シナリオ読了設定
/// </summary>
namespace ProtocolService
{
	public class FinishReadingScenario : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.FinishReadingScenario; }
		}
		public override string url { get { return "api/FinishReadingScenario"; } }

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
			/// <summary>
			/// Same int type as the ids GetScenarioList returns.
			/// </summary>
			public int scenarioId;
		}
		
		public class Response
		{
			public int status;
		}
	}
}
