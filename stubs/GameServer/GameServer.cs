// Stand-in for the game's servers: a small HTTP server on 127.0.0.1 that answers
//   POST .../api/<Name>            the protocol (form field "data" = ProtocolRequest JSON -> ProtocolResponse JSON),
//   GET  .../download/map/<l>/<f>  the master-data map files, encoded as TDFileUtility.Decode reads them,
//   GET  .../download/...          other downloads: the files under Data/download/ by name, else blank bodies,
//   GET  .../login_sdk/<page>      the sign-in SDK's web pages, answering with a uniwebview:// message.
// The path before these parts is ignored, so any server or download URL of the game, redirected here with its
// path kept, lands on the right route. Not a rebuilt server: it keeps what the client sends, nothing more.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	private HttpListener _listener;
	private Thread _thread;
	private readonly object _lock = new object();

	/// <summary>
	/// Test only (a test sets it through reflection; the Player never does): the text that the next protocol
	/// answer carries instead of the served one, e.g. a body that is no JSON. Cleared once used.
	/// </summary>
	public static string testNextAnswer;

	/// <summary>
	/// "http://127.0.0.1:PORT/", ending with a slash.
	/// </summary>
	public string baseUrl { get; private set; }

	/// <summary>
	/// Starts the server on a free port of 127.0.0.1, seeded from dataDirectory (default: the Data folder
	/// next to this assembly); with a statePath, its state is read from that file and kept there.
	/// </summary>
	public static GameServer Start(string dataDirectory = null, string statePath = null)
	{
		if (dataDirectory == null)
		{
			dataDirectory = Path.Combine(AppContext.BaseDirectory, "Data");
		}
		GameServer server = new GameServer();
		server.LoadData(dataDirectory, statePath);
		for (int attempt = 0; ; attempt++)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try
			{
				listener.Start();
			}
			catch (HttpListenerException)
			{
				listener.Close();
				if (attempt >= 10)
				{
					throw;
				}
				continue;
			}
			server._listener = listener;
			server.baseUrl = "http://127.0.0.1:" + port + "/";
			break;
		}
		server._thread = new Thread(server.Run);
		server._thread.IsBackground = true;
		server._thread.Name = "GameServer";
		server._thread.Start();
		return server;
	}

	public void Stop()
	{
		if (_listener == null)
		{
			return;
		}
		HttpListener listener = _listener;
		_listener = null;
		try
		{
			listener.Stop();
			listener.Close();
		}
		catch (ObjectDisposedException)
		{
		}
		_thread.Join(2000);
	}

	private void Run()
	{
		while (true)
		{
			HttpListener listener = _listener;
			if (listener == null)
			{
				return;
			}
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				// Stop() closed the listener.
				return;
			}
			try
			{
				lock (_lock)
				{
					Handle(context);
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("GameServer: " + ex);
				try
				{
					Answer(context, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
				}
				catch (Exception)
				{
				}
			}
		}
	}

	private void Handle(HttpListenerContext context)
	{
		// RawUrl, not Url: the game's URLs may hold "//", which Uri would read as a host.
		string raw = context.Request.RawUrl;
		string query = string.Empty;
		int q = raw.IndexOf('?');
		if (q >= 0)
		{
			query = raw.Substring(q + 1);
			raw = raw.Substring(0, q);
		}
		while (raw.Contains("//"))
		{
			raw = raw.Replace("//", "/");
		}
		string path = Uri.UnescapeDataString(raw);

		int at;
		if ((at = path.IndexOf("/api/", StringComparison.Ordinal)) >= 0 && context.Request.HttpMethod == "POST")
		{
			string name = path.Substring(at + 5).Trim('/');
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			string data;
			ParseForm(body).TryGetValue("data", out data);
			byte[] answer = Encoding.UTF8.GetBytes(HandleProtocol(name, data));
			SaveState();
			Answer(context, 200, "application/json; charset=utf-8", answer);
		}
		else if ((at = path.IndexOf("/download/map/", StringComparison.Ordinal)) >= 0)
		{
			// <lang>/<file>: one map set serves every language.
			string file = Path.GetFileName(path);
			string json = ReadMapJson(file);
			if (json == null)
			{
				Answer(context, 404, "text/plain", Encoding.UTF8.GetBytes("404 Not Found"));
				return;
			}
			Answer(context, 200, "text/plain", Encoding.ASCII.GetBytes(EncodeMap(json)));
		}
		else if ((at = path.IndexOf("/download/", StringComparison.Ordinal)) >= 0)
		{
			// Asset bundles, movies, textures, lists: the file of that name under Data/download/, else blank;
			// a bundle whose folder stands under Data/bundles/ is a zip of its files (texts, blank sounds), each by its name;
			// a picture bundle (cards, banners, gacha and stage art, raid bosses: names as TDAssetName and the callers give
			// them) is a zip of one blank image of its name.
			string file = Path.Combine(_dataDirectory, "download", Path.GetFileName(path));
			string bundle = Path.Combine(_dataDirectory, "bundles", Path.GetFileNameWithoutExtension(path));
			byte[] bytes = File.Exists(file) ? File.ReadAllBytes(file) : Directory.Exists(bundle) ? ZipBundle(bundle)
				: Regex.IsMatch(Path.GetFileName(bundle), PictureBundle) ? ZipImage(Path.GetFileName(bundle) + ".png") : new byte[0];
			Answer(context, 200, "application/octet-stream", bytes);
		}
		else if ((at = path.IndexOf("/login_sdk/", StringComparison.Ordinal)) >= 0)
		{
			string page = path.Substring(at + 11).Trim('/');
			Answer(context, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(HandleSignInPage(page)));
		}
		else
		{
			Answer(context, 404, "text/plain", Encoding.UTF8.GetBytes("404 Not Found"));
		}
	}

	/// <summary>
	/// A bundle of the folder's files: a zip with an entry for each, named after the file.
	/// </summary>
	private static byte[] ZipBundle(string folder)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
			{
				foreach (string file in Directory.GetFiles(folder))
				{
					using (Stream entry = zip.CreateEntry(Path.GetFileName(file)).Open())
					{
						byte[] content = File.ReadAllBytes(file);
						entry.Write(content, 0, content.Length);
					}
				}
			}
			return stream.ToArray();
		}
	}

	const string PictureBundle = @"^(Card_\d{5}[SMLX]|banner_(\d{5}|ralbenor)|Event_\d{5}|Quest_\d{6}|Gacha(BG|POP|Pack)_\d{5}"
		+ @"|RaidBossImage_\d{5}|RaidBossTexture_\d{5}_\d+|campaign_\d{5}_\w+)$";

	/// <summary>
	/// A bundle of one blank image: a zip with an empty entry of that name.
	/// </summary>
	private static byte[] ZipImage(string entryName)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
			{
				zip.CreateEntry(entryName);
			}
			return stream.ToArray();
		}
	}

	private static Dictionary<string, string> ParseForm(string body)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in body.Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0)
			{
				form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}
		return form;
	}

	private static void Answer(HttpListenerContext context, int status, string contentType, byte[] body)
	{
		HttpListenerResponse response = context.Response;
		response.StatusCode = status;
		response.ContentType = contentType;
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
		response.OutputStream.Close();
	}

	/// <summary>
	/// The map file's text as TDFileUtility.Decode reads it: zlib, the first bytes XORed with the game's
	/// scramble array (XOR undoes itself), then Base64.
	/// </summary>
	private static string EncodeMap(string json)
	{
		byte[] bytes;
		using (MemoryStream buffer = new MemoryStream())
		{
			using (ZLibStream zlib = new ZLibStream(buffer, CompressionLevel.Optimal, true))
			{
				byte[] utf8 = Encoding.UTF8.GetBytes(json);
				zlib.Write(utf8, 0, utf8.Length);
			}
			bytes = buffer.ToArray();
		}
		byte[] scramble = TDFileUtility.DefaultScranbleArray;
		for (int i = 0, j = 0; i < bytes.Length && i < scramble.Length; ++i)
		{
			bytes[i] = (byte)(bytes[i] ^ scramble[j]);
			j = (j + 1) % 3;
		}
		return Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// Answers one protocol request: the ProtocolResponse JSON as TDProtocolManager parses it.
	/// </summary>
	private string HandleProtocol(string name, string data)
	{
		string testAnswer = testNextAnswer;
		if (testAnswer != null)
		{
			testNextAnswer = null;
			return testAnswer;
		}
		ProtocolResponse response = new ProtocolResponse();
		response.date = Now();
		response.serverVer = _settings.serverVer;
		response.materialVer = _settings.materialVer;
		response.iphoneVer = _settings.clientVer;
		response.androidVer = _settings.clientVer;

		JObject request = null;
		try
		{
			request = JObject.Parse(data);
		}
		catch (Exception)
		{
		}
		Type service;
		if (request == null || !_services.TryGetValue(name, out service))
		{
			// Nothing to serve: a server error, which the client shows with its own message for it.
			response.result = (int)ProtocolResultCode.ServerError;
			return Serialize(response);
		}

		long userId = (long?)request["userId"] ?? 0;
		User user = null;
		if (userId != 0 && !_users.TryGetValue(userId, out user) && name != "LoginService" && name != "RegistryUser")
		{
			// A user this server does not know (LoginService answers it with its own status).
			response.result = (int)ProtocolResultCode.SessionError;
			return Serialize(response);
		}
		JObject param = request["param"] as JObject ?? new JObject();
		Call call = new Call(name, param, user, Activator.CreateInstance(service.GetNestedType("Response")));
		FillDefault(call);
		Serve(call);

		user = call.user;
		response.result = (int)call.result;
		response.userId = user != null ? user.userId : 0;
		response.session = user != null ? user.session : string.Empty;
		if (call.result == ProtocolResultCode.None || call.result == ProtocolResultCode.StatusError)
		{
			response.param = call.response;
		}
		return Serialize(response);
	}

	private static string Serialize(object value)
	{
		return JsonConvert.SerializeObject(value, Formatting.None, new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore
		});
	}

	private static string Now(double seconds = 0)
	{
		return DateTime.Now.AddSeconds(seconds).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The sign-in SDK's pages. The web view raises the uniwebview:// URL in the body as a message, which
	/// ObraRo.OnReceived reads: path Login/Billing/Purchase/Service, args result, message (and user_id, token).
	/// The signed-in account is the server's first sign-in account.
	/// </summary>
	private string HandleSignInPage(string page)
	{
		int ok = (int)FenvaVel.ObraRo_RESULT.SUCCESS;
		string message;
		if (page == "signInSDK")
		{
			Account account = _accounts[0];
			message = "uniwebview://Login?result=" + ok + "&user_id=" + WebUtility.UrlEncode(account.sdkUserId)
				+ "&token=" + WebUtility.UrlEncode(account.token) + "&message=";
		}
		else if (page == "billing")
		{
			// A billing stand-in answers unpaid: any result but SUCCESS.
			message = "uniwebview://Billing?result=" + (ok + 1) + "&message=";
		}
		else if (page == "Purchase")
		{
			message = "uniwebview://Purchase?result=" + (ok + 1) + "&message=";
		}
		else
		{
			message = "uniwebview://Service?result=" + ok + "&message=";
		}
		return "<html><body><a href=\"" + message + "\">OK</a></body></html>";
	}
}
