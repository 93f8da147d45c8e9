/*
 * Declares the TransformCard call, which sends an int array of cards and receives a status, a ruru
 * value, the card array and ruruTransform.
 */
using UnityEngine;

namespace ProtocolService{
	public class TransformCard : ProtocolServiceBase {
		
		public TransformCard.Request request = new TransformCard.Request();
		public TransformCard.Response response = new TransformCard.Response();
	
		public class Request {
			public int[] cards;
		}
		/// <summary>
		/// The request has the same shape as SellCard's, but this reply reports ruru and
		/// ruruTransform where SellCard reports vm.
		/// </summary>
		public class Response {
			public int status;
			public int ruru;
			public int[] cards;
			public int ruruTransform;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.TransformCard;}
		}
		override public string url {
			get { return "api/TransformCard";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// The as cast leaves response null for a mismatched value.
			set { response = value as Response;}
		}
		public TransformCard()
		{
		}
	}
}
