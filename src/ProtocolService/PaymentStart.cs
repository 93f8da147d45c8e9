/*
 * Defines the PaymentStart call, which sends a product id and price and gets back a status, a
 * checkId and a condition code. The checkId is the string that the PaymentComplete, PaymentCancel
 * and PaymentRecovery requests also carry.
 */
using ProtocolService;
using ProtocolStruct;
using nsCommonNW;

namespace ProtocolService
{
	public class PaymentStart : ProtocolServiceBase
	{
		public override ProtocolId protocolId
		{
			get { return ProtocolId.PaymentStart; }
		}
		public override string url { get { return "/api/PaymentStart"; } }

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
			public string productId;
			public int price;
		}
		
		public class Response
		{
			public int status;
			public string checkId;
			public int condition;
			//0 : GooglePlay消費実行
			//1 : 復旧開始（GooglePlay購入済み）
			//2 : サーバ消費完了
			//3 : サーバ購入キャンセル
		}
	}
}
