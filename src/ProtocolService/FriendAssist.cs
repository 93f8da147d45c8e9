/*
 * Defines the FriendAssist call. Its request has no fields, so only the protocol id and url
 * identify it; the reply gives a status and the assist end time as a string, not a parsed date.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// フレンドアシストON
/// </summary>
namespace ProtocolService
{
	public class FriendAssist : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.FriendAssist; }
		}
		public override string url { get { return "/api/FriendAssist"; } }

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

			public string endDate;	// アシスト終了時間
		}
	}
}
