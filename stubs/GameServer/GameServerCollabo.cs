// The game-server stand-in's collaboration service. A collaboration's script is a file of Data/collabo/ by the
// name the client asks for (<name>.xml), sent encoded as the map files are, with the serial code of the seed
// (services.json GetCollaboInfo); another name is not found (status 1).
using System.Globalization;
using System.IO;
using ProtocolService;

public partial class GameServer
{
	private void ServeCollabo(Call call)
	{
		GetCollaboInfoService.Response r = (GetCollaboInfoService.Response)call.response;
		string path = Path.Combine(_dataDirectory, "collabo", Path.GetFileName((call.Get<string>("filename") ?? string.Empty) + ".xml"));
		if (!File.Exists(path))
		{
			r.status = (int)GetCollaboInfoService.Status.NotFound;
			r.script = string.Empty;
			return;
		}
		r.timestamp = File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		r.script = EncodeMap(File.ReadAllText(path));
	}
}
