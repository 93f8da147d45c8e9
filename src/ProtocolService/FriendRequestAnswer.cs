/*
 * Defines the FriendRequestAnswer call, which answers a pending friend request from one user. The
 * reply echoes both the user id and the answer.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// フレンドリクエスト回答
/// </summary>
namespace ProtocolService
{
	public class FriendRequestAnswer : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.FriendRequestAnswer; }
		}
		public override string url { get { return "/api/FriendRequestAnswer"; } }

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
			/// <summary>
			/// Example: 1 accepts the request from userId and 0 refuses it, with msg sent
			/// alongside.
			/// </summary>
			public int answer;	// 回答：0不許可 1許可
			public string msg;	// フォロー回避理由
		}
		
		public class Response
		{
			public int status;
			
			public long userId;	// ユーザーID
			
			public int answer;	// 回答：0不許可 1許可
		}
	}
}
