/*
 * Declares PresentInfo, one gift entry with its ids, sender, item type, item id and count, date
 * and reason, and the GetPresentList call, whose empty request returns those entries with a status
 * and an int expireDate.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// プレゼント所有アイテム一覧取得
/// </summary>
namespace ProtocolService
{
	public class PresentInfo
	{
		/// <summary>
		/// presentId is a long, the same type ReceivePresent's request sends.
		/// </summary>
		public long presentId;
		public long id;
		public int userType;
		public string userName;
		public int itemType;
		public int itemId;
		public int itemNum;
		public string date;
		public string reason;
	}
	
	public class GetPresentList : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetPresentList; }
		}
		public override string url { get { return "api/GetPresentList"; } }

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
			
			public PresentInfo[] presentList;	// プレゼント所有アイテム一覧
			/// <summary>
			/// An int, unlike the string date held in each PresentInfo.
			/// </summary>
			public int expireDate;
		}
	}
}
