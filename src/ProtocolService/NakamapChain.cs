/*
 * Declares the NakamapChain call, in which an empty request is answered by a response carrying
 * only a status.
 */
using UnityEngine;

namespace ProtocolService{
	public class NakamapChain : ProtocolServiceBase {
		
		public NakamapChain.Request request = new NakamapChain.Request();
		public NakamapChain.Response response = new NakamapChain.Response();
	
		public class Request {
		}
		public class Response {
			public int status;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.NakamapChain;}
		}
		
		override public string url {
			get { return "api/NakamapChain";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// Any value that is not a Response leaves response null.
			set { response = value as Response;}
		}
		
		public NakamapChain()
		{
		}   
	}
}
