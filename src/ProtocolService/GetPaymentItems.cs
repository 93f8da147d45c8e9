/*
 * Defines the GetPaymentItems call. Its empty request returns a status and PaymentItem entries,
 * and the reply's ToString prints only the status, leaving the item list out.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

namespace ProtocolService
{
	public class GetPaymentItems : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.GetPaymentItems; }
		}
		public override string url { get { return "/api/GetPaymentItems"; } }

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
			
			public ProtocolStruct.PaymentItem[] paymentItems;
			
			public override string ToString ()
			{
				return string.Format ("status={0}", status);
			}
		}
	}
}
