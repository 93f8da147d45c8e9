/*
 * Defines the UsePossessedItems call, which sends an item id and category and gets back the held
 * items as PossessedItems entries plus a UserInfo, the same user type BuyProductsItemsService
 * returns.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// アイテム使用
/// </summary>
namespace ProtocolService
{
	public class UsePossessedItemsService : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.UsePossessedItems; }
		}
		public override string url { get { return "api/UsePossessedItems"; } }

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
			public int itemId;
			
			public int category;
			
		}
		
		public class Response
		{
			public int status;
			
			public ProtocolStruct.PossessedItems[] possessedItems;	// 保持アイテム
			
			public ProtocolStruct.UserInfo userInfo;
			
		}
	}
}
