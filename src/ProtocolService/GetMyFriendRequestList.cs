/*
 * Defines the GetMyFriendRequestList call. Its empty request returns a status and OtherPlayerInfo
 * entries; GetOtherFriendRequestList has the same shape and differs only in protocol id and url.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// フレンドリクエスト取得
/// </summary>
namespace ProtocolService
{
	public class GetMyFriendRequestList : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetMyFriendRequestList; }
		}
		public override string url { get { return "/api/GetMyFriendRequestList"; } }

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
