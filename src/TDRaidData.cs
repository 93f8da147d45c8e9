/*
 * Keeps raid state from the server: point recovery timing, the outbreak flag, commands, next
 * rewards, bosses and team ranking, plus one TDRaidBattleStatus. Server timestamps are moved onto
 * the local clock by adding their distance from serverTime to DateTime.Now, so later reads compare
 * against DateTime.Now alone. GetRaidPoint works out the current point count from that recovery
 * time instead of storing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レイド情報
/// </summary>
public class TDRaidData
{
	/// <summary>
	/// 全回復する時刻
	/// </summary>
	public DateTime recoverTime;

	/// <summary>
	/// 最大所持数
	/// </summary>
	public int maxRaidPoint = 1;

	/// <summary>
	/// 1ポイントの回復に必要な秒数
	/// </summary>
	public float recoveryTimePerPoint;
	
	/// <summary>
	/// 出現中のレイドボスか
	/// </summary>
	public bool isOutbreakRaidBoss;

	/// <summary>
	/// ユーザーが討伐したフレンドのレイドボス数
	/// </summary>
	public int killCount;

	/// <summary>
	/// フレンドによる討伐が行われたか
	/// </summary>
	public bool isKillByFriend;

	/// <summary>
	/// フレンドに倒されたボス情報
	/// </summary>
	public string friendKilledBoss = string.Empty;
	public string friendKilledBossName = string.Empty;

	/// <summary>
	/// レイド勝率ランキング順位
	/// </summary>
	public int teamRankNo;

	/// <summary>
	/// ランキング人数
	/// </summary>
	public int teamRankCnt;

	/// <summary>
	/// 自身のユニークな順位
	/// </summary>
	public int teamRankSeq = 0;

	/// <summary>
	/// ランキング表示行数
	/// </summary>
	public int rankingCount = 10;

	/// <summary>
	/// 挑めるボスの数
	/// </summary>
	public int numPresent;
	
	/// <summary>
	/// バトル可能なコマンド
	/// </summary>
	public List<ProtocolStruct.RaidCommand> commands = new List<ProtocolStruct.RaidCommand>();

	/// <summary>
	/// 次回報酬情報
	/// </summary>
	public List<ProtocolStruct.RaidReward> nextRewards = new List<ProtocolStruct.RaidReward>();

	/// <summary>
	/// レイドボス(総数、討伐中を含む)
	/// </summary>
	public List<TDRaidBoss> bosses = new List<TDRaidBoss>();

	/// <summary>
	/// レイドバトルステータス取得時
	/// </summary>
	public TDRaidBattleStatus battleStatus = new TDRaidBattleStatus();

	public void SetPointData(DateTime serverTime, ProtocolStruct.RaidPointData rpd)
	{
		DateTime now = DateTime.Now;

		if (rpd != null)
		{
			DateTime recoverTime = TDTimeUtil.ParseExact( rpd.recoveryTime );

			// Converts to local time: if the server puts recovery 10 minutes after its own time,
			// recoverTime becomes local now plus 10 minutes.
			this.recoverTime			= now + (recoverTime - serverTime);
			this.recoveryTimePerPoint	= rpd.recoveryTimePerPoint;	// 回復速度
			this.maxRaidPoint			= rpd.maxPt;				// 最大所持数
		}
	}

	public int GetRaidPoint()
	{
		DateTime now		= DateTime.Now;
		TimeSpan elapsed	= recoverTime - now;

		float elapsedTime = ( float ) elapsed.TotalSeconds + 59; // 端折りと誤差を考慮して1分足しておく

		// Once recovery time is more than 59 seconds in the past, the full maximum is returned.
		if (elapsedTime > 0)
		{
			// Missing points = remaining seconds divided by seconds per point, truncated; e.g. 600
			// s left plus 59 over 60 s per point gives 10, so a maximum of 20 yields 10.
			int missingPoints = ( int ) ( elapsedTime / recoveryTimePerPoint );
			return maxRaidPoint - missingPoints;
		}

		// 最大所有数
		return maxRaidPoint;
	}

	public void SetOutbreakInfo( ProtocolStruct.RaidOutbreakInfo info )
	{
		if (info != null)
		{
			isOutbreakRaidBoss = ( info.isOutbreak == 1 );
		}
		else
		{
			isOutbreakRaidBoss = false;
		}
	}

	public TDRaidBoss GetMyBoss()
	{
		TDRaidBoss myBoss = null;
		if (bosses != null)
		{
			foreach (TDRaidBoss boss in bosses)
			{
				// A boss with an empty friendName counts as the player's own; the first such boss
				// is returned, or null if none.
				if (boss.friendName.Length <= 0)
				{
					myBoss = boss;
					break;
				}
			}
		}

		return myBoss;
	}
	public void SetRaidInfo(DateTime serverTime, ProtocolStruct.RaidInfo info )
	{
		if (info == null)
		{
			return;
		}

		// Each list is cleared and refilled, so a response fully replaces commands, rewards and
		// bosses; each boss gets serverTime for the same clock shift.
		commands.Clear();
		foreach (var command in info.command)
		{
			commands.Add(command);
		}
		
		killCount		= info.killCount;
		isKillByFriend	= (info.isKillByFriend == 1);
		
		nextRewards.Clear();
		foreach (var reward in info.nextRewards)
		{
			nextRewards.Add(reward);
		}

		bosses.Clear();
		foreach (var raidBoss in info.bosses)
		{
			bosses.Add( new TDRaidBoss(serverTime, raidBoss) );
		}

		teamRankNo = info.teamRankNo;
		teamRankCnt = info.teamRankCnt;
		teamRankSeq = info.teamRankSeq;
		numPresent = info.numPresent;
		rankingCount = info.rankingCount;
	}
}
