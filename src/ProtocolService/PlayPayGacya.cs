/*
 * Defines the PlayPayGacya call, which sends a count and gacha id and reads back the drawn cards,
 * the remaining currency and any gacha presents.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// 有料ガチャ（一般,プラチナ）プレイ
/// </summary>
namespace ProtocolService
{
	public class PlayPayGacya : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.PlayPayGacya; }
		}
		public override string url { get { return "/api/PlayPayGacya"; } }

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
		}
		
		public class Response
		{
			public int status;
			public ProtocolStruct.CardInfo[] cardInfo;
			/// <summary>
			/// RemainCash pairs a currency type with a cash amount.
			/// </summary>
			public RemainCash remainCash;
			public ProtocolStruct.GachaPresent[] presents;
			public override string ToString ()
			{
				return string.Format ("status={0}", status);
			}
		}
	}
}
