using System.Collections.Generic;

/// <summary>
/// RaidBattleServiceのレスポンスを保持
/// </summary>
public class TDRaidBattleStatus
{
	/// <summary>
	/// 報酬の種類
	/// </summary>
	public enum BattleRewardCategory
	{
		Entry = 0,	// 参加表彰
		Kill,		// 撃破
		Count,		// 挑戦回数
		Mvp,		// MVP
	};

	/// <summary>
	/// ポイントの種類
	/// </summary>
	public enum DestroyPointType
	{
		Finder = 1,	// 発見者
		Killer,		// 撃破者
		Friend,		// フレンド
		MvpBonus,	// MVPボーナス
		AtkBonus,	// 高火力ボーナス
	};

	/// <summary>
	/// プロトコルで返される可能性のあるステータス
	/// </summary>
	public enum ProtocolStatus
	{
		Success = 0,			// 戦闘成功
		NoFriend	= 3101,		// 未登録のフレンド
		Escaped		= 3102,		// 逃走
		Killed		= 3103,		// ボスはすでに倒された
		InvalidCommand = 3104,	// 無効なコマンド
		PointShortage = 3105,	// 生命力不足
		InvalidTarget = 3106,	// 無効なboss.seqId
	}

	/// <summary>
	/// 戦闘結果
	/// </summary>
	public enum BattleResult
	{
		Break = 0,	//!< 敗北
		Win,		//!< 勝利
	}
	/// <summary>
	/// 選択したコマンド
	/// </summary>
	public ProtocolStruct.RaidCommand command;
	
	/// <summary>
	/// 戦闘結果 <see cref="TDRaidBattleStatus.BattleResult" />
	/// </summary>
	public TDRaidBattleStatus.BattleResult battleResult;
	
	/// <summary>
	/// コンボ数
	/// </summary>
	public int combo;

	/// <summary>
	/// コンボボーナス
	/// </summary>
	public int comboBonus;

	/// <summary>
	/// 相手のボス
	/// </summary>
	public TDRaidBoss raidBoss;

	/// <summary>
	/// 参加ユニット情報
	/// </summary>
	public List<TDRaidUnit> units = new List<TDRaidUnit>();

	/// <summary>
	/// 報酬情報
	/// </summary>
	public List<ProtocolStruct.RaidBattleReward> rewards = new List<ProtocolStruct.RaidBattleReward>();

	/// <summary>
	/// 撃破報酬の件数
	/// </summary>
	public int killRewardCount;

	/// <summary>
	/// 挑戦報酬の件数
	/// </summary>
	public int countRewardCount;

	/// <summary>
	/// 経過時間
	/// </summary>
	public int elapsedTime;

	/// <summary>
	/// タイムボーナス最大値
	/// </summary>
	public int timeBonusMax;

	/// <summary>
	/// 獲得生命力(pt)
	/// </summary>
	public int totalPoint;

	/// <summary>
	/// 獲得生命力詳細
	/// </summary>
	public List<ProtocolStruct.DestroyPoint> points = new List<ProtocolStruct.DestroyPoint>();

	/// <summary>
	/// プロトコルで返されたステータス<see cref="TDRaidBattleStatus.ProtocolStatus"/>
	/// </summary>
	public TDRaidBattleStatus.ProtocolStatus attackStatus = TDRaidBattleStatus.ProtocolStatus.InvalidTarget;

	/// <summary>
	/// 指揮官の向き
	/// </summary>
	public ProtocolStruct.RaidDirection raidDirection;

	/// <summary>
	/// 戦闘開始レスポンスを保存する
	/// </summary>
	public void SetData( ProtocolService.RaidBattleService service)
	{
		TDRaidData	raidData	= TDDataManager.instance.raidData;

		// Defaults to InvalidTarget until a response is stored, so an unset status never reads as
		// success.
		attackStatus = (TDRaidBattleStatus.ProtocolStatus)service.response.status;

		// With no matching command id, the command from the previous battle is kept.
		foreach (var c in raidData.commands)
		{
			if (c.id == service.request.commandId)
			{
				command = c;
			}
		}

		battleResult = (TDRaidBattleStatus.BattleResult)service.response.battleResult;

		combo = service.response.combo;
		comboBonus = service.response.comboBonus;

		units.Clear();
		foreach (var s in service.response.raidUnitStatus)
		{
			if (s != null)
			{
				units.Add(new TDRaidUnit(s));
			}
		}

		// The counters are reset together with the list so they always count only the current
		// rewards.
		killRewardCount = 0;
		countRewardCount = 0;
		rewards.Clear();
		foreach (ProtocolStruct.RaidBattleReward reward in service.response.rewards)
		{
			rewards.Add(reward);
			// Only Kill and Count are tallied; Entry and Mvp rewards are kept in the list but not
			// counted.
			switch ((BattleRewardCategory)reward.category)
			{
				case BattleRewardCategory.Kill:
					++killRewardCount;
					break;

				case BattleRewardCategory.Count:
					++countRewardCount;
					break;
			}
		}

		elapsedTime  =service.response.destroyBonus.elapsedTime;
		timeBonusMax = service.response.destroyBonus.timeBonusMax;
		totalPoint   = service.response.destroyBonus.totalPoint;

		points.Clear();
		foreach (ProtocolStruct.DestroyPoint p in service.response.destroyBonus.points)
		{
			this.points.Add(p);
		}

		raidDirection = service.response.raidDirection;
	}

	/// <summary>
	/// 撃破報酬をセットする
	/// </summary>
	public void SetData( ProtocolService.RaidGetRewardsService service)
	{
		TDRaidData	raidData	= TDDataManager.instance.raidData;

		// Same reward handling as the battle response, without touching the command, units or
		// direction.
		killRewardCount = 0;
		countRewardCount = 0;
		rewards.Clear();
		foreach (ProtocolStruct.RaidBattleReward reward in service.response.rewards)
		{
			rewards.Add(reward);
			switch ((BattleRewardCategory)reward.category)
			{
				case BattleRewardCategory.Kill:
					++killRewardCount;
					break;

				case BattleRewardCategory.Count:
					++countRewardCount;
					break;
			}
		}

		elapsedTime  =service.response.destroyBonus.elapsedTime;
		timeBonusMax = service.response.destroyBonus.timeBonusMax;
		totalPoint   = service.response.destroyBonus.totalPoint;

		points.Clear();
		foreach (ProtocolStruct.DestroyPoint p in service.response.destroyBonus.points)
		{
			this.points.Add(p);
		}
	}
}
