/*
 * Defines the GetFriendMsgList call, which reads messages exchanged with one user a page at a time
 * and returns them as MessageInfo records.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// フレンドとのメッセージリスト取得
/// </summary>
namespace ProtocolService
{
	public class GetFriendMsgList : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetFriendMsgList; }
		}
		public override string url { get { return "/api/GetFriendMsgList"; } }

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
			/// idx is the start index and cnt the number to fetch; the reply's idx carries back the
			/// index sent in this call.
			/// </summary>
			public int idx;	// 取得Index
			public int cnt;	// 取得数
		}
		
		public class Response
		{
			public int status;
			public int idx;	// 現在の取得Index ※呼ばれた時のindex
			public MessageInfo[] msgInfoList;	// メッセージリスト
		}
	}
}
