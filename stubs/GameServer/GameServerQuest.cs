// The game-server stand-in's quest progress. The stages are the seed's (services.json, GetQuestStageInfo), each
// with the number of its areas the user has cleared; a stage's areas are those of the area map, each with the
// best clear rank the client sent for it. StartQuest keeps the area started; a FinishQuest that reports a clear
// keeps its rank for that area (the user's seed: user.json "quests"). The clear that first clears every area of
// a stage answers that stage's rewards (the seed: services.json, FinishQuest "stageClearRewards" by stage id); an item
// reward goes to the user's items, as the client counts it. Every clear gives the stage's experience ("clearExp"), which
// raises the user's level by the user level map.
// The endless quests are the seed's (services.json, GetEndlessQuestInfo), each with the user's progress (kept, else
// the seed's endlessUserInfo); StartEndlessQuest takes the quest's stamina and answers the seed's script, end and
// limit rules; FinishEndlessQuest keeps the furthest point (reach) the client sent. The ranking is the seed's.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ProtocolService;
using ProtocolStruct;

public partial class GameServer
{
	private class QuestClear
	{
		public int stageId;
		public int areaId;
		public int clearRank;
	}

	/// <summary>
	/// Serves the quest select's, the quest battle's and the endless quests' services.
	/// </summary>
	private void ServeQuest(Call call)
	{
		User user = call.user;
		switch (call.name)
		{
			case "GetQuestStageInfo":
			{
				foreach (StageInfo stage in ((GetQuestStageInfoService.Response)call.response).stages)
				{
					stage.numComp = user.quests.FindAll(o => o.stageId == stage.stageId).Count;
				}
				break;
			}
			case "GetGameStageInfo":
			{
				int stageId = call.Get<int>("stageId");
				List<AreaInfo> areas = new List<AreaInfo>();
				foreach (int areaId in AreasOf(stageId))
				{
					QuestClear clear = user.quests.Find(o => o.stageId == stageId && o.areaId == areaId);
					areas.Add(new AreaInfo { areaId = areaId, enabled = 1, clearRank = clear != null ? clear.clearRank : 0 });
				}
				((GetGameStageInfoService.Response)call.response).areas = areas.ToArray();
				break;
			}
			case "StartQuest":
				user.questStageId = call.Get<int>("stageId");
				user.questAreaId = call.Get<int>("areaId");
				break;
			case "FinishQuest":
			{
				FinishQuestService.Response r = (FinishQuestService.Response)call.response;
				r.stageRewards = new stageRewards[0];
				int rank = call.Get<int>("clearRank");
				if (call.Get<int>("clearCode") != (int)ClearCode.Clear || user.questStageId == 0)
				{
					break;
				}
				int stageId = user.questStageId;
				// A clear gives the stage's experience (the seed: services.json, FinishQuest "clearExp" by stage id); level is the
				// number of levels it raised the user by, which the result's level up shows.
				r.getExp = (int?)_serviceSeeds["FinishQuest"]?["clearExp"]?[stageId.ToString()] ?? 0;
				r.level = GiveExp(user, r.getExp);
				QuestClear clear = user.quests.Find(o => o.stageId == stageId && o.areaId == user.questAreaId);
				if (clear != null)
				{
					// ClearRank: a lower nonzero value is the better rank.
					if (rank != 0 && (clear.clearRank == 0 || rank < clear.clearRank))
					{
						clear.clearRank = rank;
					}
					break;
				}
				user.quests.Add(new QuestClear { stageId = stageId, areaId = user.questAreaId, clearRank = rank });
				if (AreasOf(stageId).TrueForAll(areaId => user.quests.Exists(o => o.stageId == stageId && o.areaId == areaId)))
				{
					JToken rewards = _serviceSeeds["FinishQuest"]?["stageClearRewards"]?[stageId.ToString()];
					r.stageRewards = rewards != null ? rewards.ToObject<stageRewards[]>() : r.stageRewards;
					foreach (stageRewards reward in r.stageRewards)
					{
						if (reward.type == (int)RewardType.Item)
						{
							ItemInfo item = user.items.Find(o => o.itemId == reward.reward);
							if (item == null)
							{
								user.items.Add(item = new ItemInfo { itemId = reward.reward });
							}
							item.itemCnt += reward.count;
						}
					}
				}
				break;
			}
			case "GetEndlessQuestInfo":
			{
				foreach (EndlessQuestInfo quest in ((GetEndlessQuestInfo.Response)call.response).questInfo)
				{
					EndlessUserInfo kept;
					if (user.endless.TryGetValue(quest.questId, out kept))
					{
						quest.endlessUserInfo = kept;
					}
				}
				break;
			}
			case "StartEndlessQuest":
			{
				// The quest's stamina (the user's endless info) is taken from the user's; short of it, the start is refused.
				StartEndlessQuest.Response r = (StartEndlessQuest.Response)call.response;
				EndlessUserInfo info = EndlessInfo(user, call.Get<int>("questId"));
				if (info == null || user.userInfo.actPt < info.stamina)
				{
					r.status = 1;
				}
				else
				{
					user.userInfo.actPt -= info.stamina;
					user.endlessQuestId = r.questId;
				}
				r.actPt = user.userInfo.actPt;
				r.actRecoveryTime = user.userInfo.actRecoveryTime;
				OtherPlayerInfo guest = FindPlayer(call.Get<long>("guestId"));
				r.otherPlayerInfo = guest != null ? new[] { guest } : new OtherPlayerInfo[0];
				break;
			}
			case "FinishEndlessQuest":
			{
				// The coins and points the battle dropped go to the user; the furthest point the client reached is kept.
				FinishEndlessQuest.Response r = (FinishEndlessQuest.Response)call.response;
				r.getVM = call.Get<int>("vm");
				r.getFP = call.Get<int>("fp");
				r.getEvPt = call.Get<int>("ep");
				r.getLivePt = call.Get<int>("lp");
				user.userInfo.vm += r.getVM;
				user.userInfo.friendPt += r.getFP;
				user.userInfo.livePt += r.getLivePt;
				r.userInfo = user.userInfo;
				EndlessUserInfo info = EndlessInfo(user, user.endlessQuestId);
				if (info != null)
				{
					info.reach = System.Math.Max(info.reach, call.Get<int>("reach"));
					user.endless[user.endlessQuestId] = info;
					r.round = info.round;
					r.progress = info.progress;
				}
				r.endlessUserInfo = info;
				break;
			}
			case "GetEndlessRanking":
			{
				// The seed's ranking, the rank sequences the client asked for; a row of user 0 is this user.
				GetEndlessRanking.Response r = (GetEndlessRanking.Response)call.response;
				RankingInfo[] ranks = r.rankingInfo;
				foreach (RankingInfo rank in ranks)
				{
					rank.userInfo = FindPlayer(rank.userInfo.userId != 0 ? rank.userInfo.userId : user.userId) ?? rank.userInfo;
					if (rank.userInfo.userId == user.userId)
					{
						r.myRankNo = rank.rank;
						r.myRankSeq = rank.seqId;
					}
				}
				r.date = Now();
				r.maxRankCnt = ranks.Length;
				r.rankingInfo = System.Array.FindAll(ranks, o => o.seqId >= call.Get<int>("minRankSeq") && o.seqId <= call.Get<int>("maxRankSeq"));
				break;
			}
		}
	}

	/// <summary>
	/// The user's progress in an endless quest: the kept one, else the seed's; null for a quest the seed lacks.
	/// </summary>
	private EndlessUserInfo EndlessInfo(User user, int questId)
	{
		EndlessUserInfo info;
		if (user.endless.TryGetValue(questId, out info))
		{
			return info;
		}
		foreach (JToken quest in (JArray)_serviceSeeds["GetEndlessQuestInfo"]["questInfo"])
		{
			if ((int)quest["questId"] == questId)
			{
				return quest["endlessUserInfo"].ToObject<EndlessUserInfo>();
			}
		}
		return null;
	}

	/// <summary>
	/// Adds experience to the user, who rises a level each time it reaches the level's end (its nextExp), taking the next
	/// level's row of the user level map (cost, life, stamina, mana, friends) and a full stamina. Gives the levels risen.
	/// </summary>
	private int GiveExp(User user, int exp)
	{
		UserInfo info = user.userInfo;
		info.exp += exp;
		JArray levels = JArray.Parse(ReadMapJson(UserLevelMap.FileName) ?? "[]");
		int risen = 0;
		JToken next;
		while (info.exp >= info.nextExp && (next = levels.FirstOrDefault(o => (int)o["level"] == info.level + 1)) != null)
		{
			info.level++;
			info.nextExp = (int)next["nextExp"];
			info.deckCost = (int)next["maxCost"];
			info.hp = (int)next["maxHp"];
			info.mp = (int)next["maxMp"];
			info.maxActPt = (int)next["maxActPt"];
			info.maxFriends = (int)next["maxFriends"];
			info.actPt = info.maxActPt;
			risen++;
		}
		return risen;
	}

	/// <summary>
	/// The area ids of a stage in the area map, in the map's order.
	/// </summary>
	private List<int> AreasOf(int stageId)
	{
		List<int> areas = new List<int>();
		foreach (JToken area in JArray.Parse(ReadMapJson(AreaMap.FileName) ?? "[]"))
		{
			if ((int)area["stageId"] == stageId)
			{
				areas.Add((int)area["areaId"]);
			}
		}
		return areas;
	}
}
