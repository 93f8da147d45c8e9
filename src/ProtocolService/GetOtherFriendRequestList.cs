/*
 * Defines the GetOtherFriendRequestList call: an empty request, and a status plus OtherPlayerInfo
 * entries in reply. Only protocolId and url set it apart from GetMyFriendRequestList, since both
 * Response types hold the same fields.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// 自分にフレンドリクエストを送った人リストを取得
/// </summary>
namespace ProtocolService
{
	public class GetOtherFriendRequestList : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetOtherFriendRequestList; }
		}
		public override string url { get { return "/api/GetOtherFriendRequestList"; } }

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
			
			public ProtocolStruct.OtherPlayerInfo[] otherUserInfo;

		}
	}
}
