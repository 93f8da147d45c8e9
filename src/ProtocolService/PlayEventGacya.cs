/*
 * Defines the PlayEventGacya call, which sends a count, gacha id and point type and gets back the
 * drawn CardInfo entries, the remaining currency as a RemainCash and any GachaPresent entries.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// イベントガチャプレイ
/// </summary>
namespace ProtocolService
{
	public class PlayEventGacya : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.PlayEventGacya; }
		}
		public override string url { get { return "/api/PlayEventGacya"; } }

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
			public int count;
			public int gachaId;
			/// <summary>
			/// Only this gacha request has pointType; the friendship and pay versions send count
			/// and gachaId alone.
			/// </summary>
			public int pointType;
		}
		
		public class Response
		{
			public int status;
			
			public ProtocolStruct.CardInfo[] cardInfo;
			public RemainCash remainCash;
			public ProtocolStruct.GachaPresent[] presents;
			
			public override string ToString ()
			{
				return string.Format ("status={0}", status);
			}
		}
	}
}
