// Stand-in for the Twitter plug-in's API half (its data classes are TwitterData.cs): a social sign-in is
// not rebuilt. Each call posts its parameters to the plug-in's address as a plain form (no OAuth signing),
// which WWW sends to the game server like every URL, and reads an "a=1&b=2" answer; an error or an answer
// without the fields is a failure, as the plug-in reports it.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Twitter
{
	public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
	public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
	public delegate void PostTweetCallback(bool success);

	public static class API
	{
		private const string RequestTokenURL = "https://api.twitter.com/oauth/request_token";
		private const string AuthorizeURL = "https://api.twitter.com/oauth/authorize";
		private const string AccessTokenURL = "https://api.twitter.com/oauth/access_token";
		private const string PostTweetURL = "https://api.twitter.com/1.1/statuses/update.json";

		public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
		{
			WWW web = Post(RequestTokenURL, "oauth_consumer_key", consumerKey, "oauth_callback", "oob");
			yield return web;
			Dictionary<string, string> reply = Reply(web, "oauth_token", "oauth_token_secret");
			callback(reply != null, reply == null ? null : new RequestTokenResponse { Token = reply["oauth_token"], TokenSecret = reply["oauth_token_secret"] });
		}

		public static void OpenAuthorizationPage(string requestToken)
		{
			Application.OpenURL(AuthorizeURL + "?oauth_token=" + WWW.EscapeURL(requestToken));
		}

		public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
		{
			WWW web = Post(AccessTokenURL, "oauth_consumer_key", consumerKey, "oauth_token", requestToken, "oauth_verifier", pin);
			yield return web;
			Dictionary<string, string> reply = Reply(web, "oauth_token", "oauth_token_secret", "user_id", "screen_name");
			callback(reply != null, reply == null ? null : new AccessTokenResponse { Token = reply["oauth_token"], TokenSecret = reply["oauth_token_secret"],
				UserId = reply["user_id"], ScreenName = reply["screen_name"] });
		}

		public static IEnumerator PostTweet(string text, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback)
		{
			WWW web = Post(PostTweetURL, "oauth_consumer_key", consumerKey, "oauth_token", response.Token, "status", text);
			yield return web;
			callback(web.error == null);
		}

		/// <summary>
		/// Posts the name and value pairs as a form.
		/// </summary>
		private static WWW Post(string url, params string[] pairs)
		{
			WWWForm form = new WWWForm();
			for (int i = 0; i < pairs.Length; i += 2)
			{
				form.AddField(pairs[i], pairs[i + 1] ?? string.Empty);
			}
			return new WWW(url, form.data, null);
		}

		/// <summary>
		/// The answer's "a=1&b=2" pairs; null on an error or when a field is missing.
		/// </summary>
		private static Dictionary<string, string> Reply(WWW web, params string[] fields)
		{
			if (web.error != null)
			{
				Debug.Log("Twitter: " + web.url + " failed: " + web.error);
				return null;
			}
			Dictionary<string, string> reply = new Dictionary<string, string>();
			foreach (string pair in web.text.Split('&'))
			{
				int i = pair.IndexOf('=');
				if (i > 0)
				{
					reply[System.Uri.UnescapeDataString(pair.Substring(0, i))] = System.Uri.UnescapeDataString(pair.Substring(i + 1));
				}
			}
			foreach (string field in fields)
			{
				if (!reply.ContainsKey(field))
				{
					return null;
				}
			}
			return reply;
		}
	}
}
