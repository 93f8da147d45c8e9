/*
 * Defines the PlayStepupGacha call, which names the draw by step-up gacha id and step id instead
 * of a count and gacha id. The reply has the same fields as the other gacha replies.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// ステップアップガチャプレイ
/// </summary>
namespace ProtocolService
{
	public class PlayStepupGacha : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.PlayStepupGacha; }
		}
		public override string url { get { return "/api/PlayStepupGacha"; } }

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
			/// Same field names as in GetGacyaPrice's StepupPriceInfo.
			/// </summary>
			public int stepupGachaId;
			public int stepupStepId;
		}
		
		public class Response
		{
			public int status;
			
			public ProtocolStruct.CardInfo[] cardInfo;
			public RemainCash remainCash;
			public ProtocolStruct.GachaPresent[] presents;
			
			public override string ToString ()
			{
				return string.Format ("status={0}", status);
			}
		}
	}
}
