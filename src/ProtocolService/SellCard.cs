/*
 * Declares the SellCard call, which sends an int array of cards and receives a status, a vm value
 * and a card array.
 */
using UnityEngine;

namespace ProtocolService{
	public class SellCard : ProtocolServiceBase {
		
		public SellCard.Request request = new SellCard.Request();
		public SellCard.Response response = new SellCard.Response();
	
		public class Request {
			public int[] cards;
		}
		public class Response {
			public int status;
			public int vm;
			/// <summary>
			/// The response's cards field is an int array, the same type as in the request.
			/// </summary>
			public int[] cards;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.SellCard;}
		}
		override public string url {
			get { return "api/SellCard";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// The as cast gives null for a value that is not a Response.
			set { response = value as Response;}
		}
		public SellCard()
		{
		}
	}
}
