/*
 * Pairs a Request holding one int type with a Response carrying a status and the user's info;
 * protocolId and url bind this pair to the BuyImmediateEffect server route, and requestObject and
 * responseObject expose it as plain objects.
 */
using UnityEngine;

namespace ProtocolService{
	public class BuyImmediateEffect : ProtocolServiceBase {
		
		public BuyImmediateEffect.Request request = new BuyImmediateEffect.Request();
		public BuyImmediateEffect.Response response = new BuyImmediateEffect.Response();
	
		public class Request {
			public int type;
		}
		public class Response {
			public int status;
			public ProtocolStruct.UserInfo userInfo;
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.BuyImmediateEffect;}
		}
		
		override public string url {
			get { return "/api/BuyImmediateEffect";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// The as cast stores null when the assigned object is not a Response, so code that
			// reads response afterwards should check it first.
			set { response = value as Response;}
		}
		
		public BuyImmediateEffect()
		{
		}   
	}
}
