/*
 * Defines the FriendRelease call, which sends the id of the user to unfollow. The reply returns
 * that id with a status and a friend count taken from the server's answer.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// ユーザーアンフォロー
/// </summary>
namespace ProtocolService
{
	public class FriendRelease : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.FriendRelease; }
		}
		public override string url { get { return "/api/FriendRelease"; } }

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
			public long userId;	// ユーザーID
		}
		
		public class Response
		{
			public int status;
			public long userId;	// ユーザーID
			public int friends;	// フレンド数
		}
	}
}
