/*
 * Shows one raid boss: name, HP text and bar, discoverer, number of participants and, for a boss
 * the player found, the kill count and the rewards for the next kill milestone. SetData fills
 * these fixed fields once and stores the boss. Start and Update then use the stored boss to
 * refresh the combo countdown, the escape countdown, and whether the rescue sprite and reward
 * label are visible. A non-empty friendName marks a boss found by a friend; an empty one marks the
 * player's own. Nothing is updated while boss is null.
 */
using UnityEngine;
using System;

public class RaidBossDetail : MonoBehaviour 
{
	private TDRaidBoss boss;
	
	[SerializeField]
	private UILabel name;
	[SerializeField]
	private UILabel life;
	[SerializeField]
	private UISlider lifeSlider;
	[SerializeField]
	private UILabel detail;
	[SerializeField]
	private UILabel combo;
	[SerializeField]
	private UILabel escape;
	[SerializeField]
	private UILabel killCountReward;

	[SerializeField]
	private RaidBossTexture bossImageTexture;
	[SerializeField]
	private GameObject comboImage;
	[SerializeField]
	private UILabel _lblCombo;
	// 救援用スプライト
	[SerializeField]
	private UISprite raidRescue;

	[SerializeField]
	private UILabel lblKillCount;

	/// <summary>
	/// This is the attack number shown to the player, one more than boss.combo.
	/// </summary>
	private int conboCnt;
	
	void Start () 
	{
		if (boss != null)
		{
			if (boss.friendName.Length > 0)
			{
				CommonDebug.Log("start フレンド救援");
				if (raidRescue != null)
				{
					raidRescue.gameObject.SetActiveRecursively(true);
				}
				
			}
			else
			{
				CommonDebug.Log("start 救援なし");
				if (raidRescue != null)
				{
					raidRescue.gameObject.SetActiveRecursively(false);
				}
				
			}
			
			// Hides the combo image from the start, so it does not show before the first Update
			// when there is no combo.
			if (boss.combo == 0 && comboImage!=null)
			{
				CommonDebug.Log("start ディディール非表示");
				comboImage.gameObject.SetActiveRecursively(false);
				_lblCombo.text = string.Empty;
			}
		}

	}
	
	void Update () 
	{
		if (boss != null)
		{
			DateTime now = DateTime.Now;
			TimeSpan timeSpan;
			if (boss.combo > 0) 
			{
				// A combo counts only until comboCloseTime. After that the combo text is cleared
				// even though boss.combo is still above zero.
				timeSpan = boss.comboCloseTime - now;
				if (timeSpan.TotalSeconds > 0)
				{
					// With combo 2, the label reads "3次攻擊".
					conboCnt = boss.combo + 1;
					combo.text = conboCnt.ToString() +"次攻擊";
					// Only the Minutes and Seconds parts are printed, so 1h05m30s left displays as
					// 05:30.
					combo.text += String.Format(" {0:D2}:{1:D2}時間以內攻擊BOSS傷害{2}%UP",timeSpan.Minutes, timeSpan.Seconds,boss.comboBonus);
					if (comboImage != null )
					{
						comboImage.gameObject.SetActiveRecursively(true);
						_lblCombo.text = string.Format("{0}次\n攻擊",conboCnt);
					}
				}
				else
				{
					combo.text = string.Empty;
					if (comboImage != null)
					{
						comboImage.gameObject.SetActiveRecursively(false);
						_lblCombo.text = string.Empty;
					}
				}
			}
			else
			{
				combo.text = string.Empty;
				if (comboImage != null)
				{
					comboImage.gameObject.SetActiveRecursively(false);
					_lblCombo.text = string.Empty;
				}
			}
			
			timeSpan = boss.endDate - now;
			if (timeSpan.TotalSeconds > 0)
			{
				// Hours, Minutes and Seconds parts are printed; the Days part of the span is not
				// shown.
				escape.text = String.Format("BOSS逃亡時間剩餘{0:D2}:{1:D2}:{2:D2}",timeSpan.Hours,timeSpan.Minutes, timeSpan.Seconds);
			}
			else
			{
				escape.text = string.Empty;
			}
			
			if (killCountReward != null)
			{
				//救援でない場合は表示する。
				killCountReward.gameObject.SetActiveRecursively(boss.friendName.Length <= 0);
			}
			
			if (boss.friendName.Length > 0)
			{
				if (raidRescue != null)
				{
					raidRescue.gameObject.SetActiveRecursively(true);
				}
				
			}
			else
			{
				if (raidRescue != null)
				{
					raidRescue.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	public void SetData(TDRaidBoss boss)
	{
		this.boss = boss;
		if (boss != null)
		{
			bossImageTexture.LoadTexture(boss);
			name.text = boss.bossName;
			
			life.text = boss.hp.ToString() + "/" + boss.maxHp.ToString();
			
			// Both values are cast to float before dividing: hp 250 of maxHp 1000 gives 0.25.
			float value = (float)boss.hp/(float)boss.maxHp;
			lifeSlider.sliderValue = value;
			
			if (boss.friendName.Length > 0)
			{
				detail.text = "發現者:" + boss.friendName;
				if (raidRescue != null)
				{
					raidRescue.gameObject.SetActiveRecursively(true);
				}
				lblKillCount.text = string.Empty;
			}
			else
			{
				detail.text = "發現者:自己";
				if (raidRescue != null)
				{
					raidRescue.gameObject.SetActiveRecursively(false);
				}
				
				int defeatNums;
				defeatNums = TDDataManager.instance.raidData.killCount;
				lblKillCount.text = string.Format("[FF0000]{0}隻討伐",defeatNums);
				if (killCountReward != null)
				{
					TDRaidData raidData = TDDataManager.instance.raidData;
					if(raidData.nextRewards.Count > 0)
					{
						string reward = string.Empty;
						// num stays -1 until the first non-null reward sets it. Only the leading
						// run of rewards that share that killCount is listed; the loop stops at
						// the first different one.
						int  num = -1;
						foreach(ProtocolStruct.RaidReward rr in raidData.nextRewards)
						{
							if(rr != null)
							{
								if(num <0)
								{
									num = rr.killCount;
								}
									
								if(num != rr.killCount)
								{
									break;
								}
									
								TDRewardData data = new TDRewardData(rr);	
								reward += data.GetFullName() +" ";
							}
						}
						// With num 50 and 42 kills, this shows "再討伐8隻討伐" followed by the reward
						// names.
						killCountReward.text = "再討伐" + (num - raidData.killCount) + "隻討伐" + reward;				
					}else
					{
						killCountReward.text = string.Empty;
					}
				}
			}
			
			if (boss.enterNum > 0)
			{
				// Appended to the discoverer text set above.
				detail.text += " " + boss.enterNum + "人参戦中!";
			}
		}
	}
}
