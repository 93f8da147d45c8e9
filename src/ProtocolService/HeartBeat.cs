/*
 * Declares the HeartBeat call, in which an empty request is answered by a status, two recovery
 * values and actPt.
 */
using UnityEngine;

namespace ProtocolService{
	public class HeartBeat : ProtocolServiceBase {
		
		public HeartBeat.Request request = new HeartBeat.Request();
		public HeartBeat.Response response = new HeartBeat.Response();
	
		public class Request {
		}
		public class Response {
			public int status;
			/// <summary>
			/// This is an int, while LoginService and the quest start responses carry
			/// actRecoveryTime as a string, so the two values need different handling.
			/// </summary>
			public int recoveryTime;
			public int recoveryFull;
			public int actPt;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.HeartBeat;}
		}
		
		override public string url {
			get { return "api/HeartBeat";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// A value that is not a Response leaves response null.
			set { response = value as Response;}
		}
		
		public HeartBeat()
		{
		}   
	}
}
