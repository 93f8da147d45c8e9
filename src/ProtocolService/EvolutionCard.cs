/*
 * Declares the EvolutionCard call. It sends a base card id and one material card id, and it
 * receives a status, the resulting card info, a vm value and the material id.
 */
using UnityEngine;

namespace ProtocolService{
	public class EvolutionCard : ProtocolServiceBase {
		
		public EvolutionCard.Request request = new EvolutionCard.Request();
		public EvolutionCard.Response response = new EvolutionCard.Response();
	
		/// <summary>
		/// Takes exactly one material id, while MixingCard in this namespace sends an array of
		/// them.
		/// </summary>
		public class Request {
			public int baseId;
			public int matId;		
		}
		public class Response {
			public int status;
			public ProtocolStruct.CardInfo card;
			public int vm;
			public int matId;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.EvolutionCard;}
		}
		
		override public string url {
			get { return "api/EvolutionCard";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// The as cast turns a mismatched value into null.
			set { response = value as Response;}
		}
		
		public EvolutionCard()
		{
		}   
	}
}
