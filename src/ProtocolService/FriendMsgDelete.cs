/*
 * Defines the FriendMsgDelete call, which picks one message by sender id, receiver id and creation
 * time, and gets back only a status.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// フレンドメッセージ1つ削除
/// </summary>
namespace ProtocolService
{
	public class FriendMsgDelete : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.FriendMsgDelete; }
		}
		public override string url { get { return "/api/FriendMsgDelete"; } }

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
			public long senderId;	// 送信者ユーザーID
			public long receiverId;	// 受信者ユーザーID
			/// <summary>
			/// Sent as text; it is not parsed or checked here.
			/// </summary>
			public string msg_date;	// メッセージ作成日時
		}
		
		public class Response
		{
			public int status;
			
		}
	}
}
