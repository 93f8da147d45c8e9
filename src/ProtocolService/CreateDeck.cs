/*
 * Declares the CreateDeck call. The request names a deck id and its cards, and the response
 * returns a status, a deck id and a card list through the responseObject setter.
 */
using UnityEngine;

namespace ProtocolService{
	public class CreateDeck : ProtocolServiceBase {
		
		public CreateDeck.Request request = new CreateDeck.Request();
		public CreateDeck.Response response = new CreateDeck.Response();
	
		public class Request {
			public int deckId;
			public ProtocolStruct.DeckCard[] cards;
		}
		public class Response {
			public int status;
			public int deckId;
			public ProtocolStruct.DeckCard[] cards;	
			/// <summary>
			/// Only the status appears in the text, so log lines stay short even when the cards
			/// array is large.
			/// </summary>
			public override string ToString ()
			{
				return string.Format ("status={0}", status);
			}
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.CreateDeck;}
		}
		
		override public string url {
			get { return "api/CreateDeck";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// A value that is not a Response makes response null rather than raising an exception.
			set { response = value as Response;}
		}		
		public CreateDeck()
		{
		}   
	}
}
