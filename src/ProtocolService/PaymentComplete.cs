/*
 * Defines the PaymentComplete call, which sends a checkId with receipt, signedData and signature
 * strings. The reply gives the checkId, a condition code, a receiptResult string and an orb count
 * beside the status.
 */
using System;
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

namespace ProtocolService
{
	public class PaymentComplete : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.PaymentComplete; }
		}
		public override string url { get { return "/api/PaymentComplete"; } }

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
			public string checkId;
			public int condition;
			public string receiptResult;
			public int orb;
		}
	}
}
