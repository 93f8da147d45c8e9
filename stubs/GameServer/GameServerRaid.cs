// The game-server stand-in's raid services. The user's raid bosses (seeded from user.json) keep their HP, each
// boss its attack log; the commands, next rewards, rankings and the battle's rewards are the seeds of
// services.json. An attack spends the command's raid points (the recovery time moves on by them, as the client
// counts them), or answers the shortage status when they are not there; the boss's HP falls by the attack of
// the deck's cards (deck 1, as the client sent it), times the command's power. The rewards of a battle are
// given to the user; a boss at 0 HP answers its kill rewards too.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ProtocolService;
using ProtocolStruct;

public partial class GameServer
{
	/// <summary>
	/// RaidBattle's statuses that the client tells apart (TDRaidBattleStatus.ProtocolStatus).
	/// </summary>
	private const int RaidKilled = 3103, RaidInvalidCommand = 3104, RaidPointShortage = 3105, RaidInvalidTarget = 3106;

	private void ServeRaid(Call call)
	{
		User user = call.user;
		switch (call.name)
		{
			case "RaidGetInfo":
				((RaidGetInfoService.Response)call.response).raidInfo = RaidInfoOf(user);
				break;
			case "RaidBattle":
				RaidAttack(call, (RaidBattleService.Response)call.response);
				break;
			case "RaidGetBossLog":
			{
				List<RaidLog> logs;
				user.raidLogs.TryGetValue(call.Get<int>("seqId"), out logs);
				((RaidGetBossLogService.Response)call.response).logs = logs != null ? logs.ToArray() : new RaidLog[0];
				break;
			}
			case "RaidReliefRequest":
			{
				RaidBoss boss = user.raidBosses.Find(o => o.seqId == call.Get<int>("seqId"));
				if (boss != null)
				{
					boss.isRelief = 1;
				}
				break;
			}
			case "RaidGetRewards":
			{
				RaidGetRewardsService.Response r = (RaidGetRewardsService.Response)call.response;
				GiveRaidRewards(user, r.rewards);
				r.userInfo = user.userInfo;
				r.raidInfo = RaidInfoOf(user);
				break;
			}
		}
	}

	/// <summary>
	/// The seed's raid info with the user's bosses still alive; killCount counts the ones at 0 HP.
	/// </summary>
	private RaidInfo RaidInfoOf(User user)
	{
		RaidInfo info = _serviceSeeds["RaidGetInfo"]["raidInfo"].ToObject<RaidInfo>();
		info.bosses = user.raidBosses.FindAll(o => o.hp > 0).ToArray();
		info.killCount = user.raidBosses.Count - info.bosses.Length;
		return info;
	}

	/// <summary>
	/// Raid points as the client counts them from the full-recovery time: one missing for each started
	/// recovery period left.
	/// </summary>
	private static int RaidPoints(RaidPointData data, DateTime now)
	{
		double left = (ParseDate(data.recoveryTime) - now).TotalSeconds;
		int missing = left > 0 && data.recoveryTimePerPoint > 0 ? (int)Math.Ceiling(left / data.recoveryTimePerPoint) : 0;
		return Math.Max(0, data.maxPt - missing);
	}

	private void RaidAttack(Call call, RaidBattleService.Response r)
	{
		User user = call.user;
		RaidBoss boss = user.raidBosses.Find(o => o.seqId == call.Get<int>("seqId"));
		int commandId = call.Get<int>("commandId");
		RaidCommand command = Array.Find(RaidInfoOf(user).command ?? new RaidCommand[0], o => o.id == commandId);
		if (command == null && commandId == 0)
		{
			// The first attack, which the client offers itself: no points, no power of its own.
			command = new RaidCommand { id = 0, usePoint = 0, power = 1 };
		}
		RaidPointData points = user.userInfo.raidPointData;
		DateTime now = DateTime.Now;
		r.status = boss == null ? RaidInvalidTarget : boss.hp <= 0 ? RaidKilled : command == null ? RaidInvalidCommand
			: RaidPoints(points, now) < command.usePoint ? RaidPointShortage : 0;
		if (r.status != 0)
		{
			call.result = ProtocolResultCode.StatusError;
			return;
		}

		// The points spent: the full recovery is that many periods further off.
		DateTime recovery = ParseDate(points.recoveryTime);
		points.recoveryTime = FormatDate((recovery > now ? recovery : now).AddSeconds(command.usePoint * points.recoveryTimePerPoint));
		points.pt = RaidPoints(points, now);

		List<RaidUnitStatus> units = new List<RaidUnitStatus>();
		long damage = 0;
		foreach (CardInfo card in user.cards.FindAll(o => o.deckId == 1))
		{
			units.Add(new RaidUnitStatus { seqId = (int)card.seqId, x = units.Count, y = 0, hp = card.hp, atk = card.atk });
			damage += card.atk;
		}
		damage *= Math.Max(1, command.power);
		damage = Math.Min(damage, boss.hp);
		boss.hp -= damage;
		// The challenge has begun (the client reads 0 as begun).
		boss.isFirstAttack = 0;
		List<RaidLog> logs;
		if (!user.raidLogs.TryGetValue(boss.seqId, out logs))
		{
			user.raidLogs[boss.seqId] = logs = new List<RaidLog>();
		}
		CardInfo leader = user.cards.Find(o => o.deckId == 1 && o.role == 1);
		logs.Insert(0, new RaidLog { timestamp = Now(), command = command.id, value = (int)damage, userName = user.userInfo.nickname, leaderCard = leader != null ? leader.cardId : 0 });

		bool killed = boss.hp <= 0;
		r.battleResult = killed ? 1 : 0;
		r.raidUnitStatus = units.ToArray();
		r.raidDirection = new RaidDirection { hp = boss.hp, maxHp = boss.maxHp, totalDamage = damage, isKilled = killed ? 1 : 0 };
		// The seed's rewards; the kill rewards only for a kill.
		r.rewards = Array.FindAll(r.rewards, o => killed || o.category != (int)TDRaidBattleStatus.BattleRewardCategory.Kill);
		GiveRaidRewards(user, r.rewards);
		r.userInfo = user.userInfo;
		r.raidInfo = RaidInfoOf(user);
	}

	/// <summary>
	/// Gives the rewards to the user: VM, orbs and points on the user's counts, items in the item list.
	/// </summary>
	private static void GiveRaidRewards(User user, RaidBattleReward[] rewards)
	{
		foreach (RaidBattleReward reward in rewards ?? new RaidBattleReward[0])
		{
			switch ((RewardType)reward.type)
			{
				case RewardType.VM:
					user.userInfo.vm += reward.count;
					break;
				case RewardType.Orb:
				case RewardType.FreeOrb:
					user.userInfo.orbCnt += reward.count;
					break;
				case RewardType.FriendPt:
					user.userInfo.friendPt += reward.count;
					break;
				case RewardType.Item:
				{
					ItemInfo owned = user.items.Find(o => o.itemId == reward.value);
					if (owned == null)
					{
						user.items.Add(owned = new ItemInfo { itemId = reward.value });
					}
					owned.itemCnt += reward.count;
					break;
				}
			}
		}
	}

	private static DateTime ParseDate(string date)
	{
		DateTime parsed;
		return DateTime.TryParseExact(date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsed) ? parsed : DateTime.MinValue;
	}

	private static string FormatDate(DateTime date)
	{
		return date.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
	}
}
