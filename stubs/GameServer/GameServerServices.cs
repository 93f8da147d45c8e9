// The game-server stand-in's answers to the protocol services, by the name in their url. Every service gets the default answer
// (FillDefault): its Response with the fields of services.json for that service, the fields the request
// sent under the same name, the user's UserInfo, the map files the client lacks, and empty arrays for the
// rest. Serve then changes state and fields where the default is not enough.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtocolService;
using ProtocolStruct;

public partial class GameServer
{
	private class Call
	{
		public string name;
		public JObject request;
		public User user;
		public object response;
		public ProtocolResultCode result = ProtocolResultCode.None;

		public Call(string name, JObject request, User user, object response)
		{
			this.name = name;
			this.request = request;
			this.user = user;
			this.response = response;
		}

		public T Get<T>(string field)
		{
			JToken value = request[field];
			return value == null || value.Type == JTokenType.Null ? default(T) : value.ToObject<T>();
		}
	}

	private void FillDefault(Call call)
	{
		JToken seed = _serviceSeeds[call.name];
		if (seed != null)
		{
			JsonConvert.PopulateObject(seed.ToString(), call.response);
		}
		foreach (FieldInfo field in call.response.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.FieldType == typeof(UserInfo))
			{
				if (call.user != null)
				{
					field.SetValue(call.response, call.user.userInfo);
				}
				continue;
			}
			if (field.FieldType == typeof(MapInfo[]))
			{
				field.SetValue(call.response, MapsFor(call.request["maps"]));
				continue;
			}
			JToken sent = call.request[field.Name];
			object value = field.GetValue(call.response);
			bool isDefault = value == null || (field.FieldType.IsValueType && value.Equals(Activator.CreateInstance(field.FieldType)));
			if (sent != null && sent.Type != JTokenType.Null && isDefault)
			{
				try
				{
					field.SetValue(call.response, sent.ToObject(field.FieldType));
				}
				catch (Exception)
				{
					// Same name, other shape: not an echo.
				}
			}
			if (field.FieldType.IsArray && field.GetValue(call.response) == null)
			{
				field.SetValue(call.response, Array.CreateInstance(field.FieldType.GetElementType(), 0));
			}
		}
	}

	private void Serve(Call call)
	{
		User user = call.user;
		switch (call.name)
		{
			case "LoginService":
			{
				LoginService.Response r = (LoginService.Response)call.response;
				if (user == null)
				{
					// Not registered: the title goes on to the account screen.
					r.status = 1;
					return;
				}
				user.accessToken = call.Get<string>("accessToken");
				r.loginBonus = TakeLoginBonus(user);
				r.cards = user.cards.ToArray();
				r.items = user.items.ToArray();
				r.actRecoveryTime = user.userInfo.actRecoveryTime ?? Now();
				r.msgDate = r.msgDate ?? Now();
				r.optionSetting = user.optionSetting;
				return;
			}
			case "RegistryUser":
			{
				RegistryUser.Response r = (RegistryUser.Response)call.response;
				user = call.user = NewUser(call.Get<string>("nickname"), call.Get<int>("affiliation"));
				user.accessToken = call.Get<string>("accessToken");
				// A registered user's cards are the first free draw's, all in the deck, and the five that the first tutorial
				// battle hands out (seqIds 11 to 15, outside the deck) (seed: registration.json).
				user.cards = JsonConvert.DeserializeObject<User>(ReadData("registration.json")).cards;
				r.userInfo = user.userInfo;
				r.cards = user.cards.ToArray();
				r.items = user.items.ToArray();
				return;
			}
			case "RalbenorChain":
			{
				// accessToken is "<sign-in user id>,<token>" as the sign-in page gave them.
				RalbenorChain.Response r = (RalbenorChain.Response)call.response;
				string[] parts = (call.Get<string>("accessToken") ?? string.Empty).Split(',');
				Account account = parts.Length == 2 ? _accounts.Find(o => o.sdkUserId == parts[0] && o.token == parts[1]) : null;
				if (account == null)
				{
					r.status = 1;
					return;
				}
				r.userId = account.userId;
				r.exist = account.userId != 0 ? 1 : 0;
				return;
			}
		}

		if (user == null)
		{
			// The remaining services with state need a registered user.
			return;
		}
		switch (call.name)
		{
			case "GetMyPageInfo":
			{
				GetMyPageInfo.Response r = (GetMyPageInfo.Response)call.response;
				r.numPresent = user.presents.Count;
				r.friendReq = user.friendRequestsIn.Count;
				r.ruru = user.userInfo.ruru;
				r.loginBonus = TakeLoginBonus(user);
				r.raid = new ProtocolStruct.Raid { numRaid = user.raidBosses.FindAll(o => o.hp > 0).Count };
				r.appserials = user.appserials.ToArray();
				break;
			}
			case "UseSerialCode":
			case "InviteEntry":
			case "RegistAppserial":
			case "UseAppserial":
				ServeMenu(call);
				break;
			case "RaidGetInfo":
			case "RaidBattle":
			case "RaidGetBossLog":
			case "RaidReliefRequest":
			case "RaidGetRewards":
				ServeRaid(call);
				break;
			case "GetShopInfo":
			case "BuyProductsItems":
			case "GetPossessedItems":
			case "UsePossessedItems":
			case "BuyImmediateEffect":
			case "BuyShopItemOne":
				ServeShop(call);
				break;
			case "PlayPayGacya":
			case "PlayFriendshipGacya":
			case "PlayEventGacya":
			case "PlayStepupGacha":
			case "PaymentStart":
				ServeGacha(call);
				break;
			case "GetCollaboInfo":
			case "GetScript":
				ServeCollabo(call);
				break;
			case "GetQuestStageInfo":
			case "GetGameStageInfo":
			case "GetEndlessQuestInfo":
			case "GetEndlessRanking":
			case "StartEndlessQuest":
			case "FinishEndlessQuest":
				ServeQuest(call);
				break;
			case "MixingCardGetExp":
			case "MixingCard":
			case "EvolutionCard":
			case "LearnCardSkill":
			case "TransformCard":
			case "GetCardLibrary":
				ServeCard(call);
				break;
			case "HeartBeat":
			{
				HeartBeat.Response r = (HeartBeat.Response)call.response;
				r.actPt = user.userInfo.actPt;
				break;
			}
			case "StartQuest":
			{
				// The area's stamina (its actPt in the area map) is taken from the user's; short of it, the start is refused.
				StartQuestService.Response r = (StartQuestService.Response)call.response;
				int cost = 0;
				foreach (JToken area in JArray.Parse(ReadMapJson(AreaMap.FileName) ?? "[]"))
				{
					if ((int)area["stageId"] == call.Get<int>("stageId") && (int)area["areaId"] == call.Get<int>("areaId"))
					{
						cost = (int)area["actPt"];
					}
				}
				if (user.userInfo.actPt < cost)
				{
					r.status = 1;
				}
				else
				{
					user.userInfo.actPt -= cost;
					ServeQuest(call);
				}
				r.actPt = user.userInfo.actPt;
				OtherPlayerInfo guest = FindPlayer(call.Get<long>("guestId"));
				r.otherPlayerInfo = guest != null ? new[] { guest } : new OtherPlayerInfo[0];
				break;
			}
			case "ContinueQuest":
			{
				// A continue spends one of the user's orbs; without one, it is refused.
				ContinueQuestService.Response r = (ContinueQuestService.Response)call.response;
				if (user.userInfo.orbCnt < 1)
				{
					r.status = 1;
				}
				else
				{
					user.userInfo.orbCnt--;
				}
				r.orb = user.userInfo.orbCnt;
				break;
			}
			case "FinishQuest":
			{
				// What the battle dropped, as the client counted it, goes to the user: coins, points and cards.
				FinishQuestService.Response r = (FinishQuestService.Response)call.response;
				r.getVM = call.Get<int>("vm");
				r.getFP = call.Get<int>("fp");
				r.getEvPt = call.Get<int>("ep");
				r.getLivePt = call.Get<int>("lp");
				user.userInfo.vm += r.getVM;
				user.userInfo.friendPt += r.getFP;
				user.userInfo.livePt += r.getLivePt;
				List<CardInfo> cards = new List<CardInfo>();
				foreach (int cardId in call.Get<int[]>("cards") ?? new int[0])
				{
					cards.Add(GiveCard(user, cardId));
				}
				r.cards = cards.ToArray();
				r.userInfo = user.userInfo;
				ServeQuest(call);
				break;
			}
			case "GetCards":
				((GetCards.Response)call.response).cards = user.cards.ToArray();
				break;
			case "GetItemList":
				((GetItemList.Response)call.response).itemInfo = user.items.ToArray();
				break;
			case "ChangeName":
				user.userInfo.nickname = call.Get<string>("name");
				break;
			case "UpdateComment":
				user.userInfo.comment = call.Get<string>("comment");
				break;
			case "ChangeAffiliation":
				// The first change is free; a later one takes an orb, and without one it is refused.
				if (user.userInfo.affiliationChange == 1 && !Pay(user.userInfo, 2, 1))
				{
					((ChangeAffiliation.Response)call.response).status = 1;
					break;
				}
				user.userInfo.affiliation = call.Get<int>("affiliation");
				user.userInfo.affiliationChange = 1;
				break;
			case "DominionRankingList":
			{
				// The seed's ranking, the ranks the client asked for.
				DominionRankingList.Response r = (DominionRankingList.Response)call.response;
				DominionRankingList.Ranker[] ranks = r.ranks;
				r.minRankNo = Math.Max(1, call.Get<int>("minRankNo"));
				r.maxRankNo = Math.Min(call.Get<int>("maxRankNo"), ranks.Length);
				r.maxRankCnt = ranks.Length;
				r.ranks = Array.FindAll(ranks, o => o.rank >= r.minRankNo && o.rank <= r.maxRankNo);
				break;
			}
			case "DominionEnemyList":
				foreach (DominionEnemyList.Enemy enemy in ((DominionEnemyList.Response)call.response).enemies)
				{
					enemy.userInfo = FindPlayer(enemy.userInfo.userId) ?? enemy.userInfo;
				}
				break;
			case "DominionAutoPlacement":
			{
				// The user's cards of that deck stand in the seed's cells in turn; the enemy's as the seed
				// has them for that player.
				DominionAutoPlacement.Response r = (DominionAutoPlacement.Response)call.response;
				JToken seed = _serviceSeeds["DominionAutoPlacement"];
				JArray cells = (JArray)seed["cells"];
				r.deckid = call.Get<int>("deckId");
				List<DominionAutoPlacement.UnitPosition> positions = new List<DominionAutoPlacement.UnitPosition>();
				foreach (CardInfo card in user.cards.FindAll(o => o.deckId == r.deckid))
				{
					if (positions.Count < cells.Count)
					{
						JToken cell = cells[positions.Count];
						positions.Add(new DominionAutoPlacement.UnitPosition { seqId = card.seqId, cardId = card.cardId, x = (int)cell[0], y = (int)cell[1], normalSkId = card.normalSkId });
					}
				}
				r.unitPositions = positions.ToArray();
				r.enemyPositions = (seed["enemies"][call.Get<long>("enemyUserId").ToString()] ?? new JArray()).ToObject<DominionAutoPlacement.UnitPosition[]>();
				break;
			}
			case "DominionBattle":
			{
				// The seed's battle against that player; the user's next battle time stays as it is.
				DominionBattle.Response r = (DominionBattle.Response)call.response;
				string enemyId = call.Get<long>("enemyUserId").ToString();
				JToken battle = _serviceSeeds["DominionBattle"]["battles"][enemyId];
				if (battle != null)
				{
					JsonConvert.PopulateObject(battle.ToString(), r);
				}
				r.enemyPositions = (_serviceSeeds["DominionAutoPlacement"]["enemies"][enemyId] ?? new JArray()).ToObject<DominionBattle.EnemyUnitPosition[]>();
				r.nextBtTime = user.userInfo.nextBtTime;
				user.userInfo.battlePt = r.totalBp;
				break;
			}
			case "UpdateTutorialStep":
				user.userInfo.tutorialStep = call.Get<int>("tutorialStep");
				break;
			case "OptionUpdateSettings":
				user.optionSetting = call.Get<int>("settings");
				break;
			case "CreateDeck":
			{
				int deckId = call.Get<int>("deckId");
				foreach (CardInfo card in user.cards)
				{
					if (card.deckId == deckId)
					{
						card.deckId = 0;
						card.role = 0;
					}
				}
				// The client sends a slot for each role, empty ones null; the answer is the deck as kept.
				List<DeckCard> kept = new List<DeckCard>();
				foreach (DeckCard sent in call.Get<DeckCard[]>("cards") ?? new DeckCard[0])
				{
					CardInfo card = sent != null ? user.cards.Find(o => o.seqId == sent.seqId) : null;
					if (card != null)
					{
						card.deckId = deckId;
						card.role = sent.role;
						kept.Add(sent);
					}
				}
				((CreateDeck.Response)call.response).cards = kept.ToArray();
				break;
			}
			case "SellCard":
			{
				// The price is the card map's sellVm, as the client shows it.
				SellCard.Response r = (SellCard.Response)call.response;
				foreach (int seqId in r.cards)
				{
					CardInfo card = user.cards.Find(o => o.seqId == seqId);
					if (card != null)
					{
						user.userInfo.vm += (int?)MapValue(CardMap.FileName, "cardId", card.cardId, "sellVm") ?? 0;
						user.cards.Remove(card);
					}
				}
				r.vm = user.userInfo.vm;
				break;
			}
			case "GetPresentList":
				((GetPresentList.Response)call.response).presentList = user.presents.ToArray();
				break;
			case "ReceivePresent":
				ReceivePresents(user, call.Get<long>("presentId"), (ReceivePresent.Response)call.response);
				break;
			case "GetFriendList":
			{
				GetFriendList.Response r = (GetFriendList.Response)call.response;
				r.otherUserInfo = Players(user.friends, 1);
				r.friends = user.friends.Count;
				break;
			}
			case "GetMyFriendRequestList":
				((GetMyFriendRequestList.Response)call.response).otherUserInfo = Players(user.friendRequestsOut, 2);
				break;
			case "GetOtherFriendRequestList":
				((GetOtherFriendRequestList.Response)call.response).otherUserInfo = Players(user.friendRequestsIn, 3);
				break;
			case "GetGuestUser":
			{
				List<long> ids = new List<long>(user.friends);
				foreach (OtherPlayerInfo player in _players)
				{
					if (!ids.Contains(player.userId))
					{
						ids.Add(player.userId);
					}
				}
				((GetGuestUserService.Response)call.response).guests = Players(ids, 0);
				break;
			}
			case "FriendSearch":
			{
				// A user's code is their user id.
				long id;
				OtherPlayerInfo player = long.TryParse(call.Get<string>("code"), out id) && id != user.userId ? FindPlayer(id) : null;
				((FriendSearch.Response)call.response).otherUserInfo = player != null ? new[] { player } : new OtherPlayerInfo[0];
				break;
			}
			case "FriendRequest":
			{
				long id = call.Get<long>("userId");
				if (!user.friends.Contains(id) && !user.friendRequestsOut.Contains(id))
				{
					user.friendRequestsOut.Add(id);
				}
				User other;
				if (_users.TryGetValue(id, out other) && !other.friendRequestsIn.Contains(user.userId))
				{
					other.friendRequestsIn.Add(user.userId);
				}
				break;
			}
			case "FriendRequestAnswer":
			{
				long id = call.Get<long>("userId");
				user.friendRequestsIn.Remove(id);
				User other;
				_users.TryGetValue(id, out other);
				if (other != null)
				{
					other.friendRequestsOut.Remove(user.userId);
				}
				if (call.Get<int>("answer") == 1 && !user.friends.Contains(id))
				{
					user.friends.Add(id);
					if (other != null && !other.friends.Contains(user.userId))
					{
						other.friends.Add(user.userId);
						other.userInfo.friends = other.friends.Count;
					}
				}
				user.userInfo.friends = user.friends.Count;
				break;
			}
			case "FriendRelease":
			{
				// A friend, or a request the user sent (the screen withdraws one by the same service).
				long id = call.Get<long>("userId");
				user.friends.Remove(id);
				user.friendRequestsOut.Remove(id);
				user.userInfo.friends = user.friends.Count;
				User other;
				if (_users.TryGetValue(id, out other))
				{
					other.friends.Remove(user.userId);
					other.friendRequestsIn.Remove(user.userId);
					other.userInfo.friends = other.friends.Count;
				}
				((FriendRelease.Response)call.response).friends = user.friends.Count;
				break;
			}
			case "FriendAssist":
				// The next assist may be sent after the client's cooldown (TDDataManager.NextAssistDisableDuration).
				((FriendAssist.Response)call.response).endDate = Now(TDDataManager.NextAssistDisableDuration);
				break;
			case "FriendMsgSend":
			{
				MessageInfo message = new MessageInfo();
				message.userId = user.userId;
				message.targetId = call.Get<long>("userId");
				message.time = Now();
				message.msg = call.Get<string>("msg") ?? string.Empty;
				user.messages.Add(message);
				User other;
				if (_users.TryGetValue(message.targetId, out other))
				{
					other.messages.Add(message);
				}
				((FriendMsgSend.Response)call.response).msgInfo = message;
				break;
			}
			case "GetFriendMsgList":
			{
				// The messages between the user and that friend, newest first, cnt of them from idx.
				long id = call.Get<long>("userId");
				List<MessageInfo> messages = user.messages.FindAll(o => o.userId == id || o.targetId == id);
				messages.Reverse();
				int idx = Math.Max(0, call.Get<int>("idx"));
				int cnt = call.Get<int>("cnt");
				if (cnt <= 0)
				{
					cnt = messages.Count;
				}
				messages = messages.GetRange(Math.Min(idx, messages.Count), Math.Max(0, Math.Min(cnt, messages.Count - idx)));
				((GetFriendMsgList.Response)call.response).msgInfoList = messages.ToArray();
				break;
			}
			case "GetFriendMsgHistory":
			{
				List<long> ids = new List<long>();
				for (int i = user.messages.Count - 1; i >= 0; i--)
				{
					long id = user.messages[i].userId == user.userId ? user.messages[i].targetId : user.messages[i].userId;
					if (!ids.Contains(id))
					{
						ids.Add(id);
					}
				}
				((GetFriendMsgHistory.Response)call.response).otherUserInfo = Players(ids, 1);
				break;
			}
			case "FriendMsgDelete":
			{
				long sender = call.Get<long>("senderId");
				long receiver = call.Get<long>("receiverId");
				string date = call.Get<string>("msg_date");
				user.messages.RemoveAll(o => o.userId == sender && o.targetId == receiver && o.time == date);
				break;
			}
		}
	}

	/// <summary>
	/// The login bonus day, once a day: the count of days the user has logged in, or 0 when today's
	/// bonus was already reported. That day's rewards of this month's sheet of the login reward map go to the user.
	/// </summary>
	private int TakeLoginBonus(User user)
	{
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if (user.loginBonusDate == today)
		{
			return 0;
		}
		user.loginBonusDate = today;
		user.loginBonusDays++;
		JToken sheet = JArray.Parse(ReadMapJson(LoginRewardMap.FileName) ?? "[]").FirstOrDefault(o => (int)o["year"] == DateTime.Now.Year && (int)o["month"] == DateTime.Now.Month);
		JArray days = sheet != null ? (JArray)sheet["loginCnt"] : new JArray();
		foreach (JToken reward in user.loginBonusDays <= days.Count ? days[user.loginBonusDays - 1] : new JArray())
		{
			GiveRaidRewards(user, new[] { new RaidBattleReward { type = (int)reward["type"], value = (int)reward["reward"], count = (int)reward["count"] } });
		}
		return user.loginBonusDays;
	}

	/// <summary>
	/// Gives the user one present (or all of them for id 0) and answers what was given, by its
	/// RewardType: VM 1, Item 2, Orb 3, Card 4, FriendPt 6, EventPoint 7, LivePoint 8, FreeOrb 9.
	/// </summary>
	private void ReceivePresents(User user, long presentId, ReceivePresent.Response r)
	{
		List<CardInfo> cards = new List<CardInfo>();
		List<ItemInfo> items = new List<ItemInfo>();
		List<PresentInfo> taken = user.presents.FindAll(o => presentId == 0 || o.presentId == presentId);
		foreach (PresentInfo present in taken)
		{
			user.presents.Remove(present);
			switch ((RewardType)present.itemType)
			{
				case RewardType.VM:
					r.vm += present.itemNum;
					break;
				case RewardType.Orb:
				case RewardType.FreeOrb:
					r.orbCnt += present.itemNum;
					break;
				case RewardType.FriendPt:
					r.friendPt += present.itemNum;
					break;
				case RewardType.EventPoint:
					r.eventPt += present.itemNum;
					break;
				case RewardType.LivePoint:
					r.livePt += present.itemNum;
					break;
				case RewardType.Card:
					for (int i = 0; i < Math.Max(1, present.itemNum); i++)
					{
						cards.Add(GiveCard(user, present.itemId));
					}
					break;
				default:
				{
					GiveItem(user, present.itemId, present.itemNum);
					items.Add(new ItemInfo { itemId = present.itemId, itemCnt = present.itemNum });
					break;
				}
			}
		}
		user.userInfo.vm += r.vm;
		user.userInfo.orbCnt += r.orbCnt;
		user.userInfo.friendPt += r.friendPt;
		user.userInfo.eventPt += r.eventPt;
		user.userInfo.livePt += r.livePt;
		r.cardInfo = cards.ToArray();
		r.itemInfo = items.ToArray();
	}
}
