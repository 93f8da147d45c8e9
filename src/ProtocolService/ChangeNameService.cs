/*
 * Defines the ChangeName call, which sends the new name and reads back a status and a name string,
 * through the same four overridden members as the other calls in this namespace.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// 名前変更
/// </summary>
namespace ProtocolService
{
	public class ChangeNameService : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.ChangeName; }
		}
		public override string url { get { return "api/ChangeName"; } }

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
				// Assigning anything other than a Response sets response to null rather than
				// keeping the previous object.
				response = value as Response;
			}
		}
		
		public class Request
		{
			public string name;	// 変更後の名前
		}
		
		public class Response
		{
			public int status;	// ステータス
			public string name;	// 変更後の名前
		}
	}
}
