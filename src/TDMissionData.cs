/*
 * Holds one mission sheet's state: scalar properties filled from a single missionPanel or
 * missionReward, plus lists of panels and of filtered complete presents. Each setter overwrites
 * only the fields it copies and leaves the rest alone, so values from SetMissionInfoData and
 * SetMissionRewardData exist side by side.
 */
using System.Collections.Generic;

/// <summary>
/// 課題管理データ
/// </summary>
public class TDMissionData
{
	public int seetNum{get;set;}
	public string seetName{get;set;}
	public string completeName{get;set;}
	public int missionStatus { get; set; }
	public int isComplete {get;set;}
	public int clear{get;set;}
	public int rewardFlag{get;set;}
	public int type { get; set; }
	public int value { get; set; }
	public int count { get; set; }
	public string mission { get; set; }
	public int rewardGetFlag { get; set; }
	public int clearFlag { get; set; }
	public int missionId{get;set;}
	public List<ProtocolStruct.missionPanel>	missionPanel	= new List<ProtocolStruct.missionPanel>();
    public List<ProtocolStruct.missionReward>	missionReward	= new List<ProtocolStruct.missionReward>();
	
	public List<ProtocolStruct.seetComplete>	presents	= new List<ProtocolStruct.seetComplete>();

	public void SetPresentData( ProtocolStruct.seetComplete[] service)
	{
		// Null input leaves presents untouched; otherwise the list is rebuilt, dropping entries
		// whose type is not one of the listed RewardType values.
		if (service != null)
		{
			presents.Clear();
			foreach( var present in service)
			{
				switch ( ( RewardType )present.type)
				{
					case RewardType.VM:
					case RewardType.Item:
					case RewardType.Orb:
					case RewardType.Card:
					case RewardType.Skill:
					case RewardType.FriendPt:
					case RewardType.EventPoint:
					case RewardType.LivePoint:
					case RewardType.ALL:
						presents.Add(present);
						break;
					default:
						// 存在しないタイプ. ここでは無視
						break;
				}
			}
		}
	}
	
	public void SetMissionInfoData( ProtocolStruct.missionPanel service)
	{
		// Copies only clear, rewardFlag, mission, count and isComplete; missionStatus, type and
		// value are not touched by this method.
		if (service != null)
		{
			this.clear 		= service.clear;
			this.rewardFlag = service.rewardFlag;
			this.mission 	= service.mission;
			this.count 		= service.count;
			this.isComplete	= service.isComplete;
		}
	}
	
	public void SetMissionRewardData( ProtocolStruct.missionReward reward)
	{
		if (reward != null)
		{
			this.seetNum 	= reward.seetNum;
			this.missionId 	= reward.missionId;
			this.clearFlag 	= reward.clearFlag;
		}
	}
	
	public void SetMissionPanelData( ProtocolStruct.missionPanel[] panel)
	{
		// Clears first, so the list mirrors exactly the given array.
		missionPanel.Clear();
		foreach( var present in panel)
		{
			missionPanel.Add(present);
		}
	}

}
