/*
 * Defines the BuyShopItemOne call, which exchanges one item. The request's BuyInfo is created up
 * front so callers can fill its fields directly, and the reply returns a BuyInfo with a status.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// 1アイテム交換
/// </summary>
namespace ProtocolService
{
	public class BuyShopItemOne : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.BuyShopItemOne; }
		}
		public override string url { get { return "/api/BuyShopItemOne"; } }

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
			public ProtocolStruct.BuyInfo buyInfo = new ProtocolStruct.BuyInfo();
		}
		
		public class Response
		{
			public int status;

			public ProtocolStruct.BuyInfo buyInfo;
		
			/// <summary>
			/// Only status is printed; buyInfo is left out of the text.
			/// </summary>
			public override string ToString ()
			{
				return string.Format ("status={0}", status);
			}
		}
	}
}
