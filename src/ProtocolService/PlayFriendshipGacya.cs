/*
 * Defines the PlayFriendshipGacya call. Its request and reply have the same fields as
 * PlayPayGacya's, so only protocolId and url tell the two apart.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

/// <summary>
/// フレンド交友ガチャ
/// </summary>
namespace ProtocolService
{
	public class PlayFriendshipGacya : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.PlayFriendshipGacya; }
		}
		public override string url { get { return "/api/PlayFriendshipGacya"; } }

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
			public RemainCash remainCash;
			public ProtocolStruct.GachaPresent[] presents;
			public override string ToString ()
			{
				// Only status is printed; cards, cash and presents are omitted.
				return string.Format ("status={0}", status);
			}
		}
	}
}
