/*
 * Defines the GetPossessedItems call, which returns the held items as PossessedItems entries with
 * a status. OpenSetItemsService and UsePossessedItemsService also return this array type in their
 * replies.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// 保持アイテム
/// </summary>
namespace ProtocolService
{
	public class GetPossessedItemsService : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetPossessedItems; }
		}
		public override string url { get { return "api/GetPossessedItems"; } }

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
			
			public ProtocolStruct.PossessedItems[] possessedItems;	// 保持アイテム
		}
	}
}
