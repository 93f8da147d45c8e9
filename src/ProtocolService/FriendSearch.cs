/*
 * Defines the FriendSearch call, which looks users up by a code string and returns a status with
 * an array of OtherPlayerInfo, so the reply can hold zero, one or several players.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// ユーザー検索
/// </summary>
namespace ProtocolService
{
	public class FriendSearch : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.FriendSearch; }
		}
		public override string url { get { return "/api/FriendSearch"; } }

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
			public string code;	// ユーザーコード
		}
		
		public class Response
		{
			public int status;
			public ProtocolStruct.OtherPlayerInfo[] otherUserInfo;
		}
	}
}
