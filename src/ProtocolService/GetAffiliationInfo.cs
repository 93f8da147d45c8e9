/*
 * Declares the api/GetAffiliationInfo call, which sends an empty Request and takes a Response
 * whose affiliations array lists each affiliat value with its people count.
 */
using UnityEngine;
using ProtocolService;


namespace ProtocolService
{
	public class GetAffiliationInfo : ProtocolServiceBase
	{
		public Request request  = new Request();
		public Response response = new Response();

		public GetAffiliationInfo()
		{
		}

		public override ProtocolId protocolId { get { return ProtocolId.GetAffiliationInfo; }}
		public override string url { get { return "api/GetAffiliationInfo"; }}	
		
		public override object requestObject { get { return request; }}
		/// <summary>
		/// The as cast leaves response null when the assigned value is not a Response.
		/// </summary>
		public override object responseObject { get { return response; } set { response = value as Response; } }
		
		/// <summary>
		/// Has no fields, so the request object carries no parameters.
		/// </summary>
		public class Request
		{
		}
		public class Response
		{
			public int status;
			public AffiliatInfo[] affiliations;
		}
		
		public class AffiliatInfo
		{
			public int affiliat;
			public int people;
		}
		
	}
}
