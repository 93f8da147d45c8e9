/*
 * Declares the GetCards call. An empty request is answered by the card list, and protocolId and
 * url bind the pair to the server route.
 */
using UnityEngine;

namespace ProtocolService{
	public class GetCards : ProtocolServiceBase {
		
		public GetCards.Request request = new GetCards.Request();
		public GetCards.Response response = new GetCards.Response();
	
		public class Request {
		}
		/// <summary>
		/// Unlike most responses in this namespace it has no status field, so callers cannot read a
		/// status from this object.
		/// </summary>
		public class Response {
			public ProtocolStruct.CardInfo[] cards;		
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.GetCards;}
		}
		
		override public string url {
			get { return "api/GetCards";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			set { response = value as Response;}
		}
		
		public GetCards()
		{
		}   
	}
}
