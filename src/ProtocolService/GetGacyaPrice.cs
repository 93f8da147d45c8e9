/*
 * Declares the price records for gacha listings and the GetGacyaPrice call: a request carrying a
 * version number returns PriceInfo entries for plain gachas and StepupPriceInfo entries for
 * step-up ones. RemainCash, a type and cash pair, is declared here but used by the gacha play
 * replies.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// ガチャの価格取得
/// </summary>
namespace ProtocolService
{
	public class PriceInfo
	{
		public int gachaType;
		public int gachaId;
		public int buyType;
		public int price;
		public string title;
		public string comment;
		public int[] samples;
	}
	
	public class StepupPriceInfo
	{
		public int gachaType;
		public int stepupGachaId;
		/// <summary>
		/// Step-up entries add a step id, step count, card count and inner gacha id to the plain
		/// price fields.
		/// </summary>
		public int stepupStepId;
		public int stepCount;
		public int cardCount;
		public int innerGachaId;
		public int buyType;
		public int[] samples;
		public string comment;
		public int price;
		public string title;
	}
	
	public class RemainCash
	{
		public int type;
		public int cash;
	}
	
	public class GetGacyaPrice : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetGacyaPrice; }
		}
		public override string url { get { return "/api/GetGacyaPrice"; } }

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
			public int version;
		}
		
		public class Response
		{
			public int status;
			public PriceInfo[] priceInfo;
			public StepupPriceInfo[] stepupPriceInfo;
			public override string ToString ()
			{
				// Only status appears; both price arrays are left out of the text.
				return string.Format ("status={0}", status);
			}
		}
	}
}
