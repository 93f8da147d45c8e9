/*
 * Defines the OpenSetItems call, which sends an item id and category and gets back the opened
 * contents as OpenItems entries plus the held items as PossessedItems entries.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;
using Toast;

/// <summary>
/// アイテム開封
/// </summary>
namespace ProtocolService
{
	public class OpenSetItemsService : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.OpenSetItems; }
		}
		public override string url { get { return "api/OpenSetItems"; } }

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
		
		/// <summary>
		/// Same two fields as UsePossessedItemsService's request.
		/// </summary>
		public class Request
		{
			public int itemId;
			
			public int category;
			
		}
		
		public class Response
		{
			public int status;
			
			public ProtocolStruct.OpenItems[] getOpneItems;	// 開封したキット
			
			public ProtocolStruct.PossessedItems[] possessedItems;	// 保持アイテム
		}
	}
}
