/*
 * Declares the UpdateTutorialStep call, which sends tutorialStep and tutorialEnd ints and receives
 * a status with both values returned.
 */
using UnityEngine;

namespace ProtocolService{
	public class UpdateTutorialStep : ProtocolServiceBase {
		
		public UpdateTutorialStep.Request request = new UpdateTutorialStep.Request();
		public UpdateTutorialStep.Response response = new UpdateTutorialStep.Response();
	
		public class Request {
			public int tutorialStep;
			public int tutorialEnd;			
		}
		public class Response {
			public int status;
			/// <summary>
			/// The returned step and end values let the caller use the server's values rather than
			/// the ones it sent.
			/// </summary>
			public int tutorialStep;
			public int tutorialEnd;			
		}
	
		override public ProtocolId protocolId{
			get {return ProtocolId.UpdateTutorialStep;}
		}
		
		override public string url {
			get { return "api/UpdateTutorialStep";}
		}
		override public object requestObject{
			get { return request;}
		}		
		override public object responseObject{
			get { return response;}
			// A value that is not a Response leaves response null.
			set { response = value as Response;}
		}
		
		public UpdateTutorialStep()
		{
		}   
	}
}
