/*
 * Defines the ReceivePresent call, which sends one presentId and gets back any cards and items,
 * along with the vm, friendPt, orbCnt, eventPt and livePt counts.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// プレゼント受け取り
/// </summary>
namespace ProtocolService
{
	public class ReceivePresent : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.ReceivePresent; }
		}
		public override string url { get { return "api/ReceivePresent"; } }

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
			/// Same long type as PresentInfo.presentId from GetPresentList.
			/// </summary>
			public long presentId;	// プレゼントID
		}
		
		public class Response
		{
			public int status;
			
			public ProtocolStruct.CardInfo[] cardInfo;
			public ProtocolStruct.ItemInfo[] itemInfo;
			public int vm;
			public int friendPt;
			public int orbCnt;
			public int eventPt;
			public int livePt;

		}
	}
}
