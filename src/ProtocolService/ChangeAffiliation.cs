/*
 * Declares the api/ChangeAffiliation call, exposing a Request that carries an affiliation number
 * through requestObject and taking the reply through responseObject as a Response with a status
 * and UserInfo.
 */
using UnityEngine;
using ProtocolService;


namespace ProtocolService
{
	public class ChangeAffiliation : ProtocolServiceBase
	{
		public Request request  = new Request();
		public Response response = new Response();

		public ChangeAffiliation()
		{
		}

		public override ProtocolId protocolId { get { return ProtocolId.ChangeAffiliation; }}
		public override string url { get { return "api/ChangeAffiliation"; }}	
		
		public override object requestObject { get { return request; }}
		/// <summary>
		/// The as cast leaves response null when the assigned value is not a Response.
		/// </summary>
		public override object responseObject { get { return response; } set { response = value as Response; } }
		
		public class Request
		{
			public int affiliation;
		}
		public class Response
		{
			public int status;
			public ProtocolStruct.UserInfo userInfo;
		}
	}
}
