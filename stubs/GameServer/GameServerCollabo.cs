// The game-server stand-in's collaboration service. A collaboration's script is a file of Data/collabo/ by the
// name the client asks for (<name>.xml), sent encoded as the map files are, with the serial code of the seed
// (services.json GetCollaboInfo); another name is not found (status 1). A script that GetScript asks for (the raid's
// reward page) is a file of Data/scripts/ the same way.
using System.Globalization;
using System.IO;
using ProtocolService;

public partial class GameServer
{
	private void ServeCollabo(Call call)
	{
		if (call.name == "GetScript")
		{
			GetScriptService.Response script = (GetScriptService.Response)call.response;
			script.status = ReadScript("scripts", call, out script.timestamp, out script.script) ? 0 : (int)GetScriptService.Status.NotFound;
			return;
		}
		GetCollaboInfoService.Response r = (GetCollaboInfoService.Response)call.response;
		r.status = ReadScript("collabo", call, out r.timestamp, out r.script) ? r.status : (int)GetCollaboInfoService.Status.NotFound;
	}

	/// <summary>
	/// The script of that folder by the name the client asks for, encoded, and its timestamp; false, with an empty script, when
	/// there is none.
	/// </summary>
	private bool ReadScript(string folder, Call call, out string timestamp, out string script)
	{
		string path = Path.Combine(_dataDirectory, folder, Path.GetFileName((call.Get<string>("filename") ?? string.Empty) + ".xml"));
		bool found = File.Exists(path);
		timestamp = found ? File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : null;
		script = found ? EncodeMap(File.ReadAllText(path)) : string.Empty;
		return found;
	}
}
