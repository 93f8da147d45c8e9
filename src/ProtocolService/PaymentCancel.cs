/*
 * Defines the PaymentCancel call, which sends a checkId with a saveMsg string and gets back the
 * checkId, a condition code and a status. The checkId is the same string type PaymentStart
 * returns.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

namespace ProtocolService
{
	public class PaymentCancel : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.PaymentCancel; }
		}
		public override string url { get { return "/api/PaymentCancel"; } }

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
			public string checkId;
			public string saveMsg;
		}
		
		public class Response
		{
			public int status;
			public string checkId;
			public int condition;
		}
	}
}
