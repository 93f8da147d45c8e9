/*
 * Defines the FriendRequest call, which sends a target user id with a follow message. The reply
 * repeats the user id beside the status, so a handler can match the answer to the request it sent.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// ユーザーフォローリクエスト
/// </summary>
namespace ProtocolService
{
	public class FriendRequest : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.FriendRequest; }
		}
		public override string url { get { return "/api/FriendRequest"; } }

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
			public long userId;	// フォローリクエストするユーザーID
			public string msg;	// フォローメッセージ

		}
		
		public class Response
		{
			public int status;
			
			public long userId;	// フォローリクエストするユーザーID

		}
	}
}
