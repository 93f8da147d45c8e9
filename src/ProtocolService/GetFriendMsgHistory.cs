/*
 * Defines the GetFriendMsgHistory call. Its empty request returns a status and an array of
 * OtherPlayerInfo, the same player type the friend list, search and request-list replies use.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// フレンド履歴を取得
/// </summary>
namespace ProtocolService
{
	public class GetFriendMsgHistory : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetFriendMsgHistory; }
		}
		public override string url { get { return "/api/GetFriendMsgHistory"; } }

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
