/*
 * Defines the PaymentRecovery call. Its request carries the same four fields as PaymentComplete's,
 * but its reply holds only a status.
 */
using System;
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

namespace ProtocolService
{
	public class PaymentRecovery : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.PaymentRecovery; }
		}
		public override string url { get { return "/api/PaymentRecovery"; } }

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
//Androidで使用
			public string receipt = String.Empty;
			public string signedData = String.Empty;
			public string signature = String.Empty;
		}
		
		public class Response
		{
			public int status;
		}
	}
}
