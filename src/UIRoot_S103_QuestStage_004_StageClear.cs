/*
 * Shows the stage-clear screen after finding the parent quest-stage root and picking the first
 * special quest reward from the event data. If such a reward exists, it fills the reward widgets
 * and plays the bone animation; LateUpdate then waits for the animation to end and reveals the
 * reward slide once. OnTapOK leaves the screen, either to the raid scene or back to stage
 * selection in the matching mode, and it is called at once when there is no special reward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRoot_S103_QuestStage_004_StageClear : MonoBehaviour {
	private UIRoot_S103_QuestStage _owner = null;	// クエストステージ出力先
	
	[SerializeField]
	SmoothMoves.BoneAnimation animation;
	[SerializeField]
	RewardIcons rewardIcon;				// 報酬アイコン
	[SerializeField]
	UILabel rewardCount;					// 報酬枚数
	[SerializeField]
	UILabel rewardLabel;					// フレーバーテキスト
	[SerializeField]
	GameObject slideObject;
	
	/// <summary>
	/// Set once the reward slide has been started, so LateUpdate starts CoPlayReward only one time.
	/// </summary>
	private bool isPlayReward = false;	//報酬アイコン表示済みか
	/// <summary>
	/// True only after the animation was started in OnStartScene; without it LateUpdate would
	/// reveal the reward while nothing has played.
	/// </summary>
	private bool isPlayStart = false;

	/// <summary>
	/// シーン開始
	/// </summary>
    private void OnStartScene(TDSceneEvent ev) {
		Debug.Log("OnStartScene:" + ev);
		//親を設定
		GameObject owner = GameObject.Find("UIRoot_S103_QuestStage");
		if (owner != null) {
			UIRoot_S103_QuestStage dialog = owner.GetComponent<UIRoot_S103_QuestStage>();
			if (dialog != null) {
				_owner = dialog;
			} else {
				TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage" + "未發現", "錯誤");
				TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
				return;
			}
		} else {
			TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage" + "未發現", "錯誤");
			TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
			return;
		}
		

		if (animation != null) {
			// Event data that is null or not a stageRewards array yields no reward, and the screen
			// is then left at once through OnTapOK.
			ProtocolStruct.stageRewards[] rewards = ev.data != null ? ev.data as ProtocolStruct.stageRewards[] : null;
			
			ProtocolStruct.stageRewards reward = null;
			if (rewards != null) {
				foreach (ProtocolStruct.stageRewards rew in rewards ) {
					// Only the first reward of the special quest category is shown; rewards of
					// other categories are ignored.
					if (rew.category == (int)PresentMap.PresentCategory.QUEST_SPECIAL_REWARD) {
						reward = rew;
						break;
					}
				}
			}

			bool isSucces = false;
			if (reward != null) {
				TDRewardData tdreward = new TDRewardData(reward);
				rewardIcon.data = tdreward;
				rewardCount.text = "x " + reward.count;
				rewardLabel.text = "過關獎勵\n"+ tdreward.GetName() +"\n獲得";
				isSucces = true;
			}

			if (isSucces) {
				Debug.Log("Is Play Animation");
				animation.Play();
				isPlayStart = true;
			} else {
				Debug.Log("Is Not Play Animation");
				this.OnTapOK();
			}
		} else {
			Debug.Log("animation is NULL");
		}
    }
    
    
    /// <summary>
	/// シーン終了
	/// </summary>
	public void OnRemoveScene() {
		TDSceneManager.instance.LockSceneChange();
		
		TDSceneManager.instance.UnlockSceneChange();
	}
	
	/// <summary>
	/// 描画終了時
	/// </summary>
	public void LateUpdate() {
		if (animation != null) {
			// Checked every frame after rendering, so the reward appears on the first frame in
			// which the started animation is no longer playing.
			if (isPlayStart && !animation.isPlaying && !isPlayReward) {
				Debug.Log("ShowReward");
				isPlayReward = true;
				StartCoroutine(CoPlayReward());
			} else {
				Debug.Log(
				"iPS:" + isPlayStart + 
				" a,iP:" + !animation.isPlaying + 
				"iPR:" + !isPlayReward
				);
			}
		}
	}
	
	public IEnumerator CoPlayReward() {
		//描画待ち
		yield return 0;
		slideObject.SetActiveRecursively(true);
		rewardIcon.Reload();
	}

    
	/// <summary>
	/// [<一覧に戻る] を押した際の動作
	/// </summary>
    public void OnTapOK() {
		// A raid boss outbreak takes priority and jumps straight to the raid scene, skipping the
		// return to stage selection and the footer.
		if (TDDataManager.instance.raidData.isOutbreakRaidBoss) {
			TDSceneManager.instance.ChangeScene(TDSceneId.S203_Raid);
		} else {
			// シーンを切り替える
			TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestStage_004_StageClear);
			TDSceneManager.instance.ChangeScene(TDSceneId.S103_QuestStage);
			
			TDQuestManager questManager = TDQuestManager.instance;
			bool result = false;
			//エンドレスはエンドレスを呼び戻す
			if (questManager.isEndlessQuest) {
				TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_001_SelectStage, "endless");
				result = true;
			} else if (_owner.stageInfo != null) {
				StageMap stage = StageMap.GetStage(_owner.stageInfo.stageId);
				if (stage != null) {
					if (stage.type == (int)StageMap.StageType.STORY) {
						TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_001_SelectStage, "story");
						result = true;
					} else if (stage.type == (int)StageMap.StageType.LIMIT) {
						TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_001_SelectStage, "limit");
						result = true;
					} else {
						TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_001_SelectStage, "story");
						result = true;
					}
				}
			}
			
			if (!result) {
				TDSceneManager.instance.AddScene(TDSceneId.S103_QuestStage_001_SelectStage, "story");
			}
			
			TDSceneManager.instance.ShowFooter();
		}
	}
}
