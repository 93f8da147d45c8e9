// The game-server stand-in's state: the users (each with cards, items, presents, friends, messages), the
// sign-in accounts and the other players, seeded from the JSON files of the data directory:
//   server.json    versions the responses carry
//   user.json      what a new user starts with (userInfo, cards, items, presents, friends, messages...)
//   players.json   the other players (OtherPlayerInfo) seen as friends, requests, guests and search results
//   accounts.json  the sign-in SDK's accounts; one with a nickname has a game user already
//   services.json  per service name, the default Response fields (feeds, events, shop rows...)
//   maps/          the master-data map files (JSON), by map file name
//   download/      downloads by file name (the asset list...); any other download is blank
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtocolService;
using ProtocolStruct;

public partial class GameServer
{
	private class Settings
	{
		public string serverVer = string.Empty;
		public string materialVer = string.Empty;
		public string clientVer = string.Empty;
	}

	private class User
	{
		public long userId;
		public string session;
		public string accessToken;
		public UserInfo userInfo = new UserInfo();
		public List<CardInfo> cards = new List<CardInfo>();
		public List<ItemInfo> items = new List<ItemInfo>();
		public List<PresentInfo> presents = new List<PresentInfo>();
		public List<long> friends = new List<long>();
		public List<long> friendRequestsOut = new List<long>();
		public List<long> friendRequestsIn = new List<long>();
		/// <summary>
		/// userId/targetId 0 in the seed stands for this user.
		/// </summary>
		public List<MessageInfo> messages = new List<MessageInfo>();
		public int optionSetting;
		/// <summary>
		/// The raid bosses the user fights (their HP falls by each attack) and each one's attack log by its seqId.
		/// </summary>
		public List<RaidBoss> raidBosses = new List<RaidBoss>();
		public Dictionary<int, List<RaidLog>> raidLogs = new Dictionary<int, List<RaidLog>>();
		public int loginBonusDays;
		public string loginBonusDate = string.Empty;
		/// <summary>
		/// The app campaigns (appserials) and the serial and status the client registered for each.
		/// </summary>
		public List<AppserialInfo> appserials = new List<AppserialInfo>();
		/// <summary>
		/// The areas the user has cleared, each with its best rank, and the area of the quest started last (GameServerQuest.cs).
		/// </summary>
		public List<QuestClear> quests = new List<QuestClear>();
		public int questStageId;
		public int questAreaId;
		/// <summary>
		/// The user's progress in each endless quest, by its questId.
		/// </summary>
		public Dictionary<int, EndlessUserInfo> endless = new Dictionary<int, EndlessUserInfo>();
		public int endlessQuestId;
		/// <summary>
		/// The shop level whose presents the user has been given (GameServerShop.cs).
		/// </summary>
		public int shopPresentsLevel;
	}

	private class Account
	{
		public string sdkUserId;
		public string token;
		public string nickname;
		public int affiliation;
		public int tutorialStep;
		public long userId;
	}

	/// <summary>
	/// What the server keeps between runs, in the state file.
	/// </summary>
	private class State
	{
		public long nextUserId;
		public long nextPresentId;
		public List<User> users = new List<User>();
		public Dictionary<string, long> accountUserIds = new Dictionary<string, long>();
	}

	private string _dataDirectory;
	private string _statePath;
	private Settings _settings;
	private string _userSeed;
	private List<OtherPlayerInfo> _players;
	private List<Account> _accounts;
	private JObject _serviceSeeds;
	private readonly Dictionary<long, User> _users = new Dictionary<long, User>();
	private readonly Dictionary<string, Type> _services = new Dictionary<string, Type>();
	private long _nextUserId = 1000001;
	private long _nextPresentId = 1;

	private void LoadData(string dataDirectory, string statePath)
	{
		_dataDirectory = dataDirectory;
		_statePath = statePath;
		_settings = JsonConvert.DeserializeObject<Settings>(ReadData("server.json"));
		_userSeed = ReadData("user.json");
		_players = JsonConvert.DeserializeObject<List<OtherPlayerInfo>>(ReadData("players.json"));
		_accounts = JsonConvert.DeserializeObject<List<Account>>(ReadData("accounts.json"));
		_serviceSeeds = JObject.Parse(ReadData("services.json"));
		State state = statePath != null && File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : null;
		if (state != null)
		{
			_nextUserId = state.nextUserId;
			_nextPresentId = state.nextPresentId;
			foreach (User user in state.users)
			{
				_users[user.userId] = user;
			}
			foreach (Account account in _accounts)
			{
				state.accountUserIds.TryGetValue(account.sdkUserId, out account.userId);
			}
		}
		foreach (Account account in _accounts)
		{
			if (state == null && !string.IsNullOrEmpty(account.nickname))
			{
				User user = NewUser(account.nickname, account.affiliation);
				user.userInfo.tutorialStep = account.tutorialStep;
				account.userId = user.userId;
			}
		}
		if (_accounts.Count == 0)
		{
			_accounts.Add(new Account { sdkUserId = "1", token = Guid.NewGuid().ToString("N") });
		}

		// The services of the game: every ProtocolServiceBase, by the name in its url "api/<Name>".
		// Their url getters return constants, so no constructor needs to run.
		foreach (Type type in typeof(ProtocolServiceBase).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(ProtocolServiceBase)) && !type.IsAbstract && type.GetNestedType("Response") != null)
			{
				ProtocolServiceBase service = (ProtocolServiceBase)RuntimeHelpers.GetUninitializedObject(type);
				string url = service.url.Trim('/');
				string name = url.Substring(url.LastIndexOf('/') + 1);
				// Two classes may share a url; the one named after it answers.
				if (!_services.ContainsKey(name) || type.Name == name)
				{
					_services[name] = type;
				}
			}
		}
	}

	/// <summary>
	/// Writes the state file, when there is one.
	/// </summary>
	private void SaveState()
	{
		if (_statePath == null)
		{
			return;
		}
		State state = new State { nextUserId = _nextUserId, nextPresentId = _nextPresentId, users = new List<User>(_users.Values) };
		foreach (Account account in _accounts)
		{
			state.accountUserIds[account.sdkUserId] = account.userId;
		}
		File.WriteAllText(_statePath, JsonConvert.SerializeObject(state));
	}

	private string ReadData(string file)
	{
		return File.ReadAllText(Path.Combine(_dataDirectory, file));
	}

	/// <summary>
	/// A new user from the seed, with the name and affiliation the client sent.
	/// </summary>
	private User NewUser(string nickname, int affiliation)
	{
		User user = JsonConvert.DeserializeObject<User>(_userSeed);
		user.userId = _nextUserId++;
		user.session = Guid.NewGuid().ToString("N");
		user.userInfo.nickname = nickname;
		user.userInfo.affiliation = affiliation;
		user.userInfo.userCode = user.userId.ToString(CultureInfo.InvariantCulture);
		user.userInfo.inviteId = user.userInfo.userCode;
		foreach (MessageInfo message in user.messages)
		{
			if (message.userId == 0)
			{
				message.userId = user.userId;
			}
			if (message.targetId == 0)
			{
				message.targetId = user.userId;
			}
		}
		foreach (PresentInfo present in user.presents)
		{
			present.presentId = present.id = _nextPresentId++;
		}
		user.userInfo.friends = user.friends.Count;
		_users[user.userId] = user;
		return user;
	}

	/// <summary>
	/// Another player by id: a seeded player, or a user of this server as others see them.
	/// </summary>
	private OtherPlayerInfo FindPlayer(long userId)
	{
		OtherPlayerInfo player = _players.Find(o => o.userId == userId);
		User user;
		if (player == null && _users.TryGetValue(userId, out user))
		{
			player = new OtherPlayerInfo();
			player.userId = user.userId;
			player.nickname = user.userInfo.nickname;
			player.level = user.userInfo.level;
			player.affiliation = player.affliation = user.userInfo.affiliation;
			player.gradeId = user.userInfo.gradeId;
			player.battlePt = user.userInfo.battlePt;
			player.comment = user.userInfo.comment;
			player.loginTime = Now();
			player.leaderCard = user.cards.Find(o => o.deckId > 0 && o.role == 1);
		}
		return player;
	}

	private OtherPlayerInfo[] Players(List<long> ids, int friendState)
	{
		List<OtherPlayerInfo> players = new List<OtherPlayerInfo>();
		foreach (long id in ids)
		{
			OtherPlayerInfo player = FindPlayer(id);
			if (player != null)
			{
				player.friendState = friendState;
				players.Add(player);
			}
		}
		return players.ToArray();
	}

	/// <summary>
	/// A map file's JSON by its name (with or without ".map"), or null.
	/// </summary>
	private string ReadMapJson(string name)
	{
		string path = MapPath(name);
		if (path == null)
		{
			return null;
		}
		string json = File.ReadAllText(path);
		if (Path.GetFileNameWithoutExtension(path) == LoginRewardMap.FileName)
		{
			// A sheet with year and month 0 is the sheet of every month: it gets the current ones.
			JArray sheets = JArray.Parse(json);
			foreach (JToken sheet in sheets)
			{
				if ((int?)sheet["year"] == 0 && (int?)sheet["month"] == 0)
				{
					sheet["year"] = DateTime.Now.Year;
					sheet["month"] = DateTime.Now.Month;
				}
			}
			json = sheets.ToString(Formatting.None);
		}
		return json;
	}

	private string MapPath(string name)
	{
		string dir = Path.Combine(_dataDirectory, "maps");
		foreach (string file in new[] { name, name + ".map" })
		{
			string path = Path.Combine(dir, Path.GetFileName(file));
			if (File.Exists(path))
			{
				return path;
			}
		}
		return null;
	}

	/// <summary>
	/// The maps the client asked about whose timestamp differs from the server's file, with their JSON.
	/// </summary>
	private MapInfo[] MapsFor(JToken sent)
	{
		List<MapInfo> maps = new List<MapInfo>();
		JArray asked = sent as JArray;
		if (asked != null)
		{
			foreach (JToken map in asked)
			{
				string name = (string)map["name"];
				string path = name != null ? MapPath(name) : null;
				if (path == null)
				{
					continue;
				}
				string timestamp = File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				if ((string)map["timestamp"] != timestamp)
				{
					maps.Add(new MapInfo { name = name, timestamp = timestamp, data = ReadMapJson(name) });
				}
			}
		}
		return maps.ToArray();
	}

	/// <summary>
	/// A new level-1 card of that id for the user, with its card map's stats, as a draw, a present or a quest gives it.
	/// </summary>
	private CardInfo GiveCard(User user, int cardId)
	{
		CardInfo card = new CardInfo();
		foreach (CardInfo owned in user.cards)
		{
			card.seqId = Math.Max(card.seqId, owned.seqId);
		}
		card.seqId++;
		card.cardId = cardId;
		card.level = 1;
		MapStats(card);
		card.createDate = Now();
		user.cards.Add(card);
		return card;
	}

	/// <summary>
	/// The card map's stats of the card's id (hp, atk, normal skill), as a new or an evolved card holds them.
	/// </summary>
	private void MapStats(CardInfo card)
	{
		card.hp = (int?)MapValue(CardMap.FileName, "cardId", card.cardId, "hp") ?? 0;
		card.atk = (int?)MapValue(CardMap.FileName, "cardId", card.cardId, "atk") ?? 0;
		card.normalSkId = (int?)MapValue(CardMap.FileName, "cardId", card.cardId, "nomalSkillId") ?? 0;
	}

	/// <summary>
	/// A field of a master-data row, e.g. MapValue("card", "cardId", 3, "sellVm").
	/// </summary>
	private JToken MapValue(string map, string key, int id, string field)
	{
		string json = ReadMapJson(map);
		if (json != null)
		{
			foreach (JToken row in JArray.Parse(json))
			{
				if ((int?)row[key] == id)
				{
					return row[field];
				}
			}
		}
		return null;
	}
}
