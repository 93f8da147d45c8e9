// The game-server stand-in's services of the menu's side screens. An event code is one of the seed's codes
// (services.json, UseSerialCode "codes": each code with the presents it puts in the present box); an invite id
// is another user's (a user's invite id is their user id, as their code); an unknown code or id answers
// status 1. The app campaigns (appserials) are the user's seed (user.json); the serial and status the client
// registers for a campaign are kept, an unknown campaign answers status 2.
using Newtonsoft.Json.Linq;
using ProtocolService;
using ProtocolStruct;

public partial class GameServer
{
	private void ServeMenu(Call call)
	{
		User user = call.user;
		switch (call.name)
		{
			case "UseSerialCode":
			{
				UseSerialCodeService.Response r = (UseSerialCodeService.Response)call.response;
				JToken presents = _serviceSeeds["UseSerialCode"]?["codes"]?[call.Get<string>("code") ?? string.Empty];
				if (presents == null)
				{
					r.status = 1;
					return;
				}
				foreach (PresentInfo present in presents.ToObject<PresentInfo[]>())
				{
					present.presentId = present.id = _nextPresentId++;
					present.date = Now();
					user.presents.Add(present);
				}
				return;
			}
			case "InviteEntry":
			{
				long id;
				if (!long.TryParse(call.Get<string>("inviteId"), out id) || id == user.userId || FindPlayer(id) == null)
				{
					((InviteEntryService.Response)call.response).status = 1;
				}
				return;
			}
			case "RegistAppserial":
			{
				AppserialInfo campaign = user.appserials.Find(o => o.campKey == call.Get<string>("campKey"));
				if (campaign == null)
				{
					((RegistAppserial.Response)call.response).status = 2;
					return;
				}
				campaign.appSerial = call.Get<string>("appSerial");
				campaign.serialStatus = call.Get<int>("serialStatus");
				return;
			}
			case "UseAppserial":
				foreach (AppserialData sent in call.Get<AppserialData[]>("appserials") ?? new AppserialData[0])
				{
					AppserialInfo campaign = sent != null ? user.appserials.Find(o => o.campKey == sent.campKey) : null;
					if (campaign != null)
					{
						campaign.appSerial = sent.appSerial;
						campaign.serialStatus = sent.serialStatus;
					}
				}
				return;
		}
	}
}
