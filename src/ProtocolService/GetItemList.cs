/*
 * Defines the GetItemList call, whose empty request returns ItemInfo entries.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// アイテム一覧取得
/// </summary>
namespace ProtocolService
{
	public class GetItemList : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetItemList; }
		}
		public override string url { get { return "api/GetItemList"; } }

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
			/// <summary>
			/// This reply reports errCause rather than the status field the other replies carry.
			/// </summary>
			public int errCause;
			
			public ProtocolStruct.ItemInfo[] itemInfo;
	    }
	}
}
