using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Twitter
{
	public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
	public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
	public delegate void PostTweetCallback(bool success);

	/// <summary>
	/// Twitter の OAuth 1.0a 連動: request token, the PIN authorization page, access token and
	/// posting a tweet. Each request is a coroutine that signs the call (HMAC-SHA1), sends it with
	/// WWW and calls back with success and the parsed reply; an error or an incomplete reply is a
	/// failure.
	/// </summary>
	public static class API
	{
		private const string RequestTokenURL = "https://api.twitter.com/oauth/request_token";
		private const string AuthorizeURL = "https://api.twitter.com/oauth/authorize";
		private const string AccessTokenURL = "https://api.twitter.com/oauth/access_token";
		private const string PostTweetURL = "https://api.twitter.com/1.1/statuses/update.json";

		public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
		{
			var body = new Dictionary<string, string> { { "oauth_callback", "oob" } };
			WWW web = Send(RequestTokenURL, consumerKey, consumerSecret, null, null, body);
			yield return web;

			var reply = web.error == null ? ParseReply(web.text) : null;
			if (reply != null && reply.ContainsKey("oauth_token") && reply.ContainsKey("oauth_token_secret"))
			{
				callback(true, new RequestTokenResponse { Token = reply["oauth_token"], TokenSecret = reply["oauth_token_secret"] });
			}
			else
			{
				Debug.Log("Twitter GetRequestToken failed: " + web.error);
				callback(false, null);
			}
		}

		/// <summary>
		/// Opens the page where the user allows the link and is given the PIN.
		/// </summary>
		public static void OpenAuthorizationPage(string requestToken)
		{
			Application.OpenURL(AuthorizeURL + "?oauth_token=" + Escape(requestToken));
		}

		public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
		{
			var body = new Dictionary<string, string> { { "oauth_verifier", pin } };
			WWW web = Send(AccessTokenURL, consumerKey, consumerSecret, requestToken, null, body);
			yield return web;

			var reply = web.error == null ? ParseReply(web.text) : null;
			if (reply != null && reply.ContainsKey("oauth_token") && reply.ContainsKey("oauth_token_secret")
				&& reply.ContainsKey("user_id") && reply.ContainsKey("screen_name"))
			{
				callback(true, new AccessTokenResponse {
					Token = reply["oauth_token"],
					TokenSecret = reply["oauth_token_secret"],
					UserId = reply["user_id"],
					ScreenName = reply["screen_name"],
				});
			}
			else
			{
				Debug.Log("Twitter GetAccessToken failed: " + web.error);
				callback(false, null);
			}
		}

		public static IEnumerator PostTweet(string text, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback)
		{
			if (string.IsNullOrEmpty(text) || response == null)
			{
				callback(false);
				yield break;
			}
			var body = new Dictionary<string, string> { { "status", text } };
			WWW web = Send(PostTweetURL, consumerKey, consumerSecret, response.Token, response.TokenSecret, body);
			yield return web;

			if (web.error != null)
			{
				Debug.Log("Twitter PostTweet failed: " + web.error);
			}
			callback(web.error == null);
		}

		/// <summary>
		/// POSTs the form body with an OAuth Authorization header signed over the oauth parameters
		/// and the body (the body also carries oauth_callback or oauth_verifier, which OAuth allows).
		/// </summary>
		private static WWW Send(string url, string consumerKey, string consumerSecret, string token, string tokenSecret,
			Dictionary<string, string> body)
		{
			var oauth = new Dictionary<string, string>();
			oauth["oauth_consumer_key"] = consumerKey;
			oauth["oauth_nonce"] = Guid.NewGuid().ToString("N");
			oauth["oauth_signature_method"] = "HMAC-SHA1";
			oauth["oauth_timestamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
			oauth["oauth_version"] = "1.0";
			if (!string.IsNullOrEmpty(token))
			{
				oauth["oauth_token"] = token;
			}

			// 署名ベース文字列: every parameter, escaped and sorted by name then value.
			var all = new List<KeyValuePair<string, string>>();
			foreach (var p in oauth) all.Add(new KeyValuePair<string, string>(Escape(p.Key), Escape(p.Value)));
			foreach (var p in body) all.Add(new KeyValuePair<string, string>(Escape(p.Key), Escape(p.Value)));
			all.Sort((a, b) => a.Key != b.Key ? string.CompareOrdinal(a.Key, b.Key) : string.CompareOrdinal(a.Value, b.Value));
			var parameters = new StringBuilder();
			foreach (var p in all)
			{
				if (parameters.Length > 0) parameters.Append('&');
				parameters.Append(p.Key).Append('=').Append(p.Value);
			}
			string baseString = "POST&" + Escape(url) + "&" + Escape(parameters.ToString());
			string key = Escape(consumerSecret ?? string.Empty) + "&" + Escape(tokenSecret ?? string.Empty);
			using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
			{
				oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
			}

			var header = new StringBuilder("OAuth ");
			bool first = true;
			foreach (var p in oauth)
			{
				if (!first) header.Append(", ");
				header.Append(Escape(p.Key)).Append("=\"").Append(Escape(p.Value)).Append('"');
				first = false;
			}

			var form = new StringBuilder();
			foreach (var p in body)
			{
				if (form.Length > 0) form.Append('&');
				form.Append(Escape(p.Key)).Append('=').Append(Escape(p.Value));
			}

			var headers = new Hashtable();
			headers["Authorization"] = header.ToString();
			headers["Content-Type"] = "application/x-www-form-urlencoded";
			return new WWW(url, Encoding.UTF8.GetBytes(form.ToString()), headers);
		}

		/// <summary>
		/// "a=1&b=2" into a table; null when the text has no pair.
		/// </summary>
		private static Dictionary<string, string> ParseReply(string text)
		{
			if (string.IsNullOrEmpty(text)) return null;
			var reply = new Dictionary<string, string>();
			foreach (string pair in text.Split('&'))
			{
				int i = pair.IndexOf('=');
				if (i > 0)
				{
					reply[Uri.UnescapeDataString(pair.Substring(0, i))] = Uri.UnescapeDataString(pair.Substring(i + 1));
				}
			}
			return reply.Count > 0 ? reply : null;
		}

		/// <summary>
		/// RFC 3986 percent-encoding, as OAuth requires.
		/// </summary>
		private static string Escape(string value)
		{
			return Uri.EscapeDataString(value ?? string.Empty);
		}
	}
}
