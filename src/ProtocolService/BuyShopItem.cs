/*
 * Binds the BuyShopItem route to a request naming a deck id and its cards. The Response that comes
 * back holds a status, a deck id and cards, and it is stored through the responseObject setter.
 */
using UnityEngine;

namespace ProtocolService{
	/// <summary>
	/// Has the same request and response fields as CreateDeck.
	/// </summary>
	public class BuyShopItem : ProtocolServiceBase {
		
		public BuyShopItem.Request request = new BuyShopItem.Request();
		public BuyShopItem.Response response = new BuyShopItem.Response();
	
		public class Request {
			public int deckId;
			public ProtocolStruct.DeckCard[] cards;
		}
		public class Response {
			public int status;
			public int deckId;
			public ProtocolStruct.DeckCard[] cards;	
			/// <summary>
			/// Only the status appears in the text, so logging a Response shows neither the deck id
			/// nor the contents of the cards array.
			/// </summary>
			public override string ToString ()
			{
				return string.Format ("status={0}", status);
			}
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.BuyShopItem;}
		}
		
		override public string url {
			get { return "/api/BuyShopItem";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Assigning anything other than a Response sets response to null, because as yields
			// null instead of throwing.
			set { response = value as Response;}
		}		
		public BuyShopItem()
		{
		}   
	}
}
