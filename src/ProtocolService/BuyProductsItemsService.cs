/*
 * Defines the BuyProductsItems call: the request names an item by id and category, and the reply
 * brings back a status, the product list and the user's info. The call is exposed through the
 * overridden protocolId, url, requestObject and responseObject members.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;
using Toast;

/// <summary>
/// 商品購入
/// </summary>
namespace ProtocolService
{
	public class BuyProductsItemsService : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.BuyProductsItems; }
		}
		public override string url { get { return "api/BuyProductsItems"; } }

		/// <summary>
		/// requestObject returns this same instance, so fields set here before the call are what it
		/// exposes.
		/// </summary>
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
				// The as cast does not throw: assigning null or any non-Response object leaves
				// response null.
				response = value as Response;
			}
		}
		
		public class Request
		{
			public int itemId;	// 購入するアイテムのID
			
			public int category;	// 購入するアイテムのカテゴリ
		}
		
		public class Response
		{
			public int status;
			
			public ProtocolStruct.ProductItems[] productItems;	// ショップ情報
			
			public ProtocolStruct.UserInfo userInfo;
		}
	}
}
