/*
 * Defines the FriendMsgSend call, which sends a target user id and the message text. The reply's
 * msgInfo uses the MessageInfo type declared beside GetFriendList in this namespace.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// メッセージ送信
/// </summary>
namespace ProtocolService
{
	public class FriendMsgSend : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.FriendMsgSend; }
		}
		public override string url { get { return "/api/FriendMsgSend"; } }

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
			public string msg;	// メッセージテキスト
		}
		
		public class Response
		{
			public int status;
			
			/// <summary>
			/// Holds one MessageInfo, not an array.
			/// </summary>
			public MessageInfo msgInfo;	// メッセージリスト
		}
	}
}
