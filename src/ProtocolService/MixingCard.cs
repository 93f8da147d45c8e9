/*
 * Declares the MixingCard call. It sends a base card id with an array of material card ids, and it
 * receives a status, the resulting card info, a vm value, the material ids and successLv.
 */
using UnityEngine;

namespace ProtocolService {
	public class MixingCard : ProtocolServiceBase {
		
		public MixingCard.Request request = new MixingCard.Request();
		public MixingCard.Response response = new MixingCard.Response();
	
		public class Request {
			public int baseId;
			/// <summary>
			/// Unlike EvolutionCard's single matId, this is an array, and MixingCardGetExp sends
			/// the same two fields.
			/// </summary>
			public int[] matIds;
		}
		public class Response {
			public int status;
			public ProtocolStruct.CardInfo card;
			public int vm;
			public int[] matIds;
			public int successLv;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.MixingCard;}
		}
		override public string url {
			get { return "api/MixingCard";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// A value that is not a Response is stored as null.
			set { response = value as Response;}
		}
		public MixingCard()
		{
		}
	}
}
