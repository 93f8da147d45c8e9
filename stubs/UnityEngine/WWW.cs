// Stand-in for Unity's WWW and WWWForm: real HTTP through one shared HttpClient, file:// (or a bare path) read from disk.
// The environment variable GAME_SERVER (e.g. http://127.0.0.1:5080) sends every http(s) URL to that address,
// path and query kept. To keep runs repeatable a request completes at the start of the next frame (the frame
// loop waits for it, at most 30 s of real time, then the error is "timeout").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		const int TimeoutMilliseconds = 30000;

		static readonly HttpClient _client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		static readonly List<WWW> _inFlight = new List<WWW>();

		sealed class Result
		{
			internal byte[] bytes;
			internal string error;
		}

		readonly string _url;
		readonly Stopwatch _started = Stopwatch.StartNew();
		Task<Result> _task;
		bool _isDone;
		string _error;
		byte[] _bytes;
		string _text;
		AssetBundle _assetBundle;
		Texture2D _texture;

		public WWW(string url) : this(url, null, (Hashtable)null)
		{
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			_url = url;
			Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (headers != null) {
				foreach (DictionaryEntry e in headers) {
					h[e.Key.ToString()] = e.Value == null ? string.Empty : e.Value.ToString();
				}
			}
			Begin(postData, h);
		}

		/// No cache here: a plain download.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public static string EscapeURL(string s)
		{
			return HttpUtility.UrlEncode(s, Encoding.UTF8);
		}

		void Begin(byte[] postData, Dictionary<string, string> headers)
		{
			string url = _url ?? string.Empty;
			_inFlight.Add(this);
			if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) {
				_task = Task.FromResult(ReadFile(url.Substring("file:".Length)));
				return;
			}
			if (Path.IsPathRooted(url) && !url.Contains("://")) {
				// A bare path (Application.streamingAssetsPath + name): read as the player reads its own files.
				_task = Task.FromResult(ReadFile(url));
				return;
			}
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) {
				_task = Task.FromResult(new Result { error = "unsupported URL: " + url });
				return;
			}
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (!string.IsNullOrEmpty(server)) {
				uri = new Uri(server.TrimEnd('/') + uri.PathAndQuery);
			}
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (postData != null) {
				ByteArrayContent content = new ByteArrayContent(postData);
				string contentType;
				if (!headers.TryGetValue("Content-Type", out contentType)) {
					contentType = "application/x-www-form-urlencoded";
				}
				content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				request.Content = content;
			}
			foreach (KeyValuePair<string, string> e in headers) {
				if (!string.Equals(e.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) {
					request.Headers.TryAddWithoutValidation(e.Key, e.Value);
				}
			}
			_task = Send(request);
		}

		static async Task<Result> Send(HttpRequestMessage request)
		{
			try {
				using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false)) {
					Result r = new Result();
					r.bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					int code = (int)response.StatusCode;
					if (code >= 400) {
						r.error = code + " " + response.ReasonPhrase;
					}
					return r;
				}
			} catch (Exception ex) {
				Exception inner = ex;
				while (inner.InnerException != null) {
					inner = inner.InnerException;
				}
				return new Result { error = inner.Message };
			}
		}

		static Result ReadFile(string path)
		{
			path = Uri.UnescapeDataString(path);
			while (path.StartsWith("//")) {
				path = path.Substring(1);
			}
			if (Path.DirectorySeparatorChar == '\\' && path.Length > 2 && path[0] == '/' && path[2] == ':') {
				path = path.Substring(1);
			}
			try {
				return new Result { bytes = File.ReadAllBytes(path) };
			} catch (Exception ex) {
				return new Result { error = "Couldn't open file " + path + ": " + ex.Message };
			}
		}

		/// Start of a frame: every request in flight completes (waiting for it, at most 30 s from its start).
		internal static void CompleteInFlight()
		{
			if (_inFlight.Count == 0) {
				return;
			}
			WWW[] list = _inFlight.ToArray();
			_inFlight.Clear();
			foreach (WWW w in list) {
				w.Complete();
			}
		}

		void Complete()
		{
			Result r = null;
			try {
				int remaining = (int)Math.Max(0, TimeoutMilliseconds - _started.ElapsedMilliseconds);
				if (_task.Wait(remaining)) {
					r = _task.Result;
				}
			} catch (Exception ex) {
				r = new Result { error = ex.Message };
			}
			if (r == null) {
				r = new Result { error = "timeout" };
			}
			_bytes = r.bytes;
			_error = r.error;
			_isDone = true;
		}

		internal static bool anyInFlight { get { return _inFlight.Count > 0; } }

		internal static void ResetStatics()
		{
			_inFlight.Clear();
		}

		public string url { get { return _url; } }
		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1f : 0f; } }

		/// Null on success, else the message (an HTTP status of 400 or more gives e.g. "404 Not Found").
		public string error { get { return _error; } }

		public byte[] bytes { get { return _bytes ?? new byte[0]; } }

		public string text
		{
			get
			{
				if (!_isDone) {
					return string.Empty;
				}
				if (_text == null) {
					_text = new UTF8Encoding(false).GetString(bytes);
					if (_text.Length > 0 && _text[0] == '\uFEFF') {
						_text = _text.Substring(1);
					}
				}
				return _text;
			}
		}

		/// A blank placeholder texture (nothing is decoded).
		public Texture2D texture
		{
			get
			{
				if (_texture == null) {
					_texture = (Texture2D)Placeholders.NewAsset(typeof(Texture2D), _url);
				}
				return _texture;
			}
		}

		/// A bundle of blank placeholder assets, when the download succeeded (a body of text is its main text asset,
		/// a zip archive holds its assets by name).
		public AssetBundle assetBundle
		{
			get
			{
				if (!_isDone || _error != null) {
					return null;
				}
				if (_assetBundle == null) {
					_assetBundle = new AssetBundle(_url, bytes);
				}
				return _assetBundle;
			}
		}

		public void Dispose()
		{
			_inFlight.Remove(this);
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}

		/// The fields as application/x-www-form-urlencoded bytes.
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in _fields) {
					if (sb.Length > 0) {
						sb.Append('&');
					}
					sb.Append(HttpUtility.UrlEncode(f.Key, Encoding.UTF8)).Append('=').Append(HttpUtility.UrlEncode(f.Value, Encoding.UTF8));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
