/*
 * Holds the player's endless-quest state: quest settings, round and progress counters filled by
 * UpdateEndlessUserInfo, and a reward list from which the next unclaimed reward is cached. Level
 * and the difficulty multiplier are derived from round, roundCount, progress and progressMod.
 * GetReward marks a reward as claimed and then picks the next one again through UpdateNextReward.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// エンドレスクエストのユーザ情報
/// </summary>
public class TDEndlessData
{
	public int maxRankCnt = -1;

	public int		questId;	// 現在進行中のクエストID
	public EndlessQuestType	questType;
	public string	name;		// クエスト名
	public int		roundCount;	// 1Roundの長さ
	public int		progressMod;// 難易度の変化量
	public int		rankingCount;	//ランキング表示行数
	public string	end_d;		// クエスト終了日時

	public int		targetID;//対象クエストID
	public int 		playable;	//エンドレスモード選出可能フラグ
	public List<ProtocolStruct.CampaignInfo>	campaignInfo;//現在有効なキャンペーン情報

	public List<ProtocolStruct.RewardInfo>	rewardInfo;	// 報酬一覧
	ProtocolStruct.RewardInfo	nextReward;

	public int scriptId;				// シナリオID ( 順序を変えてはダメ! )
	public int round;					// Round数
	public int progress;				// 進行度
	public int reach;					// 討伐で、一番進行した点を保存
	public int stamina;					// 討伐スタミナ
	public int myRankNo;				// 自分の順位
	public int myRankSeq;				// 自分のユニークな順位

	public int GetLevel()
	{
		// Flattens round and progress into one level; e.g. roundCount 10, round 2 and progress 3
		// give 23.
		return roundCount * round + progress;
	}

	public int GetTotalProgress()
	{
		if (questType == EndlessQuestType.Subjugation)
		{
			return reach;
		}
		else
		{
			return GetLevel();
		}
	}

	public float GetProgressMod()
	{
		// progressMod is a percent per level: level 23 with progressMod 5 gives 1 + 23*5/100 =
		// 2.15.
		return 1 + (float)GetLevel() * progressMod / 100f;
	}

	public void UpdateEndlessUserInfo( ProtocolStruct.EndlessUserInfo endlessUserInfo )
	{
		if (endlessUserInfo != null)
		{
			this.round		= endlessUserInfo.round;
			this.progress	= endlessUserInfo.progress;
			this.reach		= endlessUserInfo.reach;
			this.stamina	= endlessUserInfo.stamina;
			
			this.myRankNo	= endlessUserInfo.myRankNo;
			this.myRankSeq	= endlessUserInfo.myRankSeq;
		}
	}

	public void GetReward( int rewardId )
	{
		ProtocolStruct.RewardInfo info = rewardInfo.Find( (info2) => info2.rewardId == rewardId );
		info.get = 1;
		info.show = 1;
		UpdateNextReward();
	}

	public void UpdateNextReward()
	{
		// Sorting by ascending progress makes Find return the lowest-progress reward whose cond is
		// not 2 and whose get is 0, or null if there is none.
		rewardInfo.Sort( (a, b) => a.progress - b.progress );

		if (nextReward != null)
		{
			nextReward = null;
		}

		nextReward = rewardInfo.Find( (info) => info.cond != 2 && info.get == 0 );
	}

	public ProtocolStruct.RewardInfo GetNextReward()
	{
		return nextReward;
	}
}
