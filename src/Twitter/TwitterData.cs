/*
 * Property bags for OAuth request-token and access-token replies; public parameterless
 * constructors and setters let them be filled property by property.
 */
using UnityEngine;
using JsonFx.Json;

namespace Twitter
{
	public class RequestTokenResponse
	{
		public RequestTokenResponse() { }
		public string Token { get; set; }
		public string TokenSecret { get; set; }
	}

	public class AccessTokenResponse
	{
		public AccessTokenResponse() { }
		public string Token { get; set; }
		public string TokenSecret { get; set; }
		public string UserId { get; set; }
		public string ScreenName { get; set; }
	}
	
}
