/*
 * Defines the GetCardLibrary call: an empty request, and a reply holding Card entries that each
 * pair a card id with a CardLibraryType and a creation time string. Unlike most replies here, this
 * Response has no status field.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// カードライブラリ一覧取得
/// </summary>
namespace ProtocolService
{
	public class GetCardLibrary : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetCardLibrary; }
		}
		public override string url { get { return "api/GetCardLibrary"; } }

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
			/// <summary>
			/// Despite the name, each element is a full Card record, not a bare id.
			/// </summary>
			public Card[] cardIds;
		}

		public class Card
		{
			public int cardId;
			public CardLibraryType type;
			public string createTime;
		}

	}

}
