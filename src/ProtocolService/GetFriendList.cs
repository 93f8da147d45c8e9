/*
 * Declares MessageInfo, the message record also used by FriendMsgSend and GetFriendMsgList, and
 * the GetFriendList call, whose empty request returns friends as OtherPlayerInfo entries with a
 * friend count and status.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// フレンド一覧の取得
/// </summary>
namespace ProtocolService
{
	public class MessageInfo
	{
		public long userId;
		public long targetId;
		/// <summary>
		/// time and msg start as empty strings, so a fresh instance has no null text; userId and
		/// targetId start at zero.
		/// </summary>
		public string time = string.Empty;
		public string msg = string.Empty;
	}
	
	public class GetFriendList : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetFriendList; }
		}
		public override string url { get { return "/api/GetFriendList"; } }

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
			public int friends;
			public override string ToString ()
			{
				// Only status is printed; the friend array and count are left out.
				return string.Format ("status={0}", status);
			}
		}
	}
}
