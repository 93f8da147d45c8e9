/*
 * Declares the MixingCardGetExp call. It sends the same base id and material ids as MixingCard but
 * receives only a status, mixVm and getExp, with no card data.
 */
using UnityEngine;

namespace ProtocolService{
	public class MixingCardGetExp : ProtocolServiceBase {
		
		public MixingCardGetExp.Request request = new MixingCardGetExp.Request();
		public MixingCardGetExp.Response response = new MixingCardGetExp.Response();
	
		public class Request {
			public int baseId;
			public int[] matIds;
		}
		/// <summary>
		/// The reply carries only numbers and no CardInfo, so nothing in it can update the card
		/// itself.
		/// </summary>
		public class Response {
			public int status;
			public int mixVm;
			public int getExp;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.MixingCardGetExp;}
		}
		
		override public string url {
			get { return "api/MixingCardGetExp";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// The as cast yields null on a mismatched value.
			set { response = value as Response;}
		}
		
		public MixingCardGetExp()
		{
		}   
	}
}
