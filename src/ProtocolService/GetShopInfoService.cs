/*
 * Defines the GetShopInfo call: an empty request returns the shop level, the level-up rewards,
 * shop info per category and the product list. BuyProductsItemsService returns the same
 * ProductItems array type.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;
using Toast;

/// <summary>
/// ショップ情報を取得
/// </summary>
namespace ProtocolService
{
	public class GetShopInfoService : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetShopInfo; }
		}
		public override string url { get { return "api/GetShopInfo"; } }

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
			
			public int level;	// ショップのレベル
			
			public ProtocolStruct.shopPresents[] shopPresents;	// ショップのレベルアップ報酬
			
			public ProtocolStruct.shopInfo shopInfo;	// カテゴリ毎のショップ情報
			
			public ProtocolStruct.ProductItems[] productItems;	// ショップの商品一覧
		}
	}
}
