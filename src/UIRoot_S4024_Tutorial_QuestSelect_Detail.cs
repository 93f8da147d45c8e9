/*
 * Area detail dialog for the tutorial quest selection. OnStartScene reads the area info from the
 * scene event, fills fixed stamina, win and condition texts, lays out reward icons from the
 * tutorial step's rewards and points the arrow at OK. On steps T02 and T07 a coroutine first plays
 * navigator messages with both buttons locked. The dialog result goes to OnDialogButtonTap, which
 * reports YES to the area-list scene and then removes this scene.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using P31RestKit;

//エリア詳細の表示//
public class UIRoot_S4024_Tutorial_QuestSelect_Detail : MonoBehaviour
{
	[SerializeField] private UIButton _okButton;
	[SerializeField] private UIButton _noButton;

	[SerializeField] private UILabel _titleLabel;
	[SerializeField] private UILabel _staminaLabel;
	[SerializeField] private UILabel _winLabel;
	[SerializeField] private UILabel _condLabel;
	
	[SerializeField] private RewardIcons _reward1;
	[SerializeField] private RewardIcons _reward2;
	[SerializeField] private RewardIcons _reward3;
	[SerializeField] private RewardIcons _reward4;

	[SerializeField] private NaviArrow _naviArrow;

	public GameObject 			dialogEventReciever{ get; set;}
	public int 					stageId{ get; set;}
	public ProtocolStruct.AreaInfo	areaInfo{ get; set;}

	public void OnStartScene( TDSceneEvent ev )
	{
		UIRoot_S4020_Tutorial_QuestSelect owner = TDSceneManager.instance.GetSceneComponent<UIRoot_S4020_Tutorial_QuestSelect>(TDSceneId.S4020_Tutorial_QuestSelect);

		// as yields null when the event data isn't an AreaInfo.
		areaInfo	= ev.data as ProtocolStruct.AreaInfo;

		// 消費体力
		_staminaLabel.text = string.Format("消費體力：{0}", 0);

		// 勝利データ
		_winLabel.text = "勝利條件：敵人全滅";

		// 制限条件
		_condLabel.text = "限制條件：無";


		// 報酬
		List<RewardIcons> rewardIconsList = new List<RewardIcons>(){ _reward1, _reward2, _reward3, _reward4 };

		List<TDRewardData> rewardDatas = TDTutorialUtility.GetQuestReward(TDDataManager.instance.userData.tutorialStep);
		// Each non-VM reward takes one icon from the front of the list and clears its data; VM
		// rewards take none, and whatever remains is hidden. Example: rewards VM, item, item leave
		// icons 1 and 2 visible with null data and hide 3 and 4. The four icons are the limit for
		// non-VM rewards.
		foreach (TDRewardData reward in rewardDatas) {
			if (reward.type != RewardType.VM) {
				rewardIconsList[0].data = null;
				rewardIconsList.RemoveAt(0);
			}
		}
		
		foreach (RewardIcons rewardIcons in rewardIconsList) {
			rewardIcons.gameObject.SetActiveRecursively( false );
		}

		// Results go to the S4022 area-list scene, whose OnCloseAreaDetail passes them on to the
		// owner.
		dialogEventReciever = TDSceneManager.instance.GetScene(TDSceneId.S4022_Tutorial_QuestSelect_Area).gameObject;

		_naviArrow.chaseTarget	= _okButton.transform;
		_naviArrow.rotZ			= -90;
		_naviArrow.far			= 110;
		_naviArrow.ShowArrow();

		// Other steps play no message and leave both buttons as they are.
		switch (TDDataManager.instance.userData.tutorialStep)
		{
			case TDTutorialStep.T02_QuestBattle_01:
				StartCoroutine(CoDescription_01());
				break;
			case TDTutorialStep.T07_QuestBattle_05:
				StartCoroutine(CoDescription_05());
				break;
		}
	}

	IEnumerator CoDescription_01(){
		UIRoot_S4020_Tutorial_QuestSelect owner = TDSceneManager.instance.GetSceneComponent<UIRoot_S4020_Tutorial_QuestSelect>(TDSceneId.S4020_Tutorial_QuestSelect);

		// Both buttons are greyed and locked while the navigator talks.
		_okButton.UpdateColor(false, false);
		_noButton.UpdateColor(false, false);
		_okButton.collider.enabled = false;
		_noButton.collider.enabled = false;

		yield return owner.naviMessage.Move(NaviCharacter.Position.Center, NaviCharacter.Position.TopOut); // 右画面真ん中で
		yield return owner.naviMessage.TalkMessageWaitTap(11901);

		// Not waited for: the navigator moves out while the message is cleared and OK is
		// re-enabled. No stays locked.
		owner.naviMessage.Move(NaviCharacter.Position.BottomOut, NaviCharacter.Position.None); // 右画面下部から退場
		owner.naviMessage.ClearMessae();

		_okButton.UpdateColor(true, false);
		_okButton.collider.enabled = true;
	}

	IEnumerator CoDescription_05(){
		UIRoot_S4020_Tutorial_QuestSelect owner = TDSceneManager.instance.GetSceneComponent<UIRoot_S4020_Tutorial_QuestSelect>(TDSceneId.S4020_Tutorial_QuestSelect);

		_okButton.UpdateColor(false, false);
		_noButton.UpdateColor(false, false);
		_okButton.collider.enabled = false;
		_noButton.collider.enabled = false;
		
		yield return owner.naviMessage.Move(NaviCharacter.Position.Bottom, NaviCharacter.Position.BottomOut); // 右画面下部から
		// The navigator stays on screen after these two messages, and only OK is unlocked.
		yield return owner.naviMessage.TalkMessageWaitTap(10902);
		yield return owner.naviMessage.TalkMessageWaitTap(10903);
		
		_okButton.UpdateColor(true, false);
		_okButton.collider.enabled = true;
	}

	///------------------------------------------------------------------------------------------------
	/// コールバック
	///------------------------------------------------------------------------------------------------
	private void OnDialogButtonTap( Dialog result )
	{
		// Without a receiver nothing happens and the scene stays open. Otherwise only YES is
		// forwarded, and any result closes the scene.
		if( dialogEventReciever != null ) {
			if( result == Dialog.YES ) {
				dialogEventReciever.SendMessage( "OnCloseAreaDetail" );
			}

			TDSceneManager.instance.RemoveScene( TDSceneId.S4024_Tutorial_QuestSelect_Detail );
		}
	}
}
