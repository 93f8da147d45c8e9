/*
 * Defines the UpdateComment call, which sends a comment string and gets back a status and a
 * comment string.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// コメント登録
/// </summary>
namespace ProtocolService
{
	public class UpdateComment : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.UpdateComment; }
		}
		public override string url { get { return "/api/UpdateComment"; } }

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
			public string comment;	// コメント
		}
		
		public class Response
		{
			public int status;
		
			/// <summary>
			/// Holds the comment string sent back in the reply.
			/// </summary>
			public string comment;
		}
	}
}
