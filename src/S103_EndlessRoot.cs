/*
 * Switches among the quest, ranking and reward tabs, keeping only one tab object active. Selecting
 * quest runs a coroutine that first fetches endless quest info again when none is cached or it is
 * over two hours old, hiding all tabs while it waits. OnReceiveGetEndlessQuestInfo stores the
 * response and the time, then sets isReceiveProtocol, which the coroutine polls each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S103_EndlessRoot : MonoBehaviour {

	public S103_EndlessTabQuest questTab;
	public S103_EndlessTabRanking rankingTab;
	public S103_EndlessTabReward rewardTab;

	void Start () {
		questTab.gameObject.SetActiveRecursively(true);
		rankingTab.gameObject.SetActiveRecursively(false);
		rewardTab.gameObject.SetActiveRecursively(false);
	}

	void Update () {
	
	}

	// 2時間以上経ってたら、再取得する
	IEnumerator CoSelectQuestTab() {
		bool isGetEndlessInfo = TDDataManager.instance.currentEndlessData == null;
		if(isGetEndlessInfo == false) {
			System.DateTime dt = System.DateTime.Now;
			System.TimeSpan diff = dt - TDDataManager.instance.endlessDateTime;
			// For example, data fetched 2.5 hours ago is fetched again; exactly 2 hours is not.
			if(diff.TotalHours > 2) {
				isGetEndlessInfo = true;
			}
		}
		if(isGetEndlessInfo == true) {
			questTab.gameObject.SetActiveRecursively(false);
			rankingTab.gameObject.SetActiveRecursively(false);
			rewardTab.gameObject.SetActiveRecursively(false);
			// The flag is reset before the request so that a flag left over from an earlier fetch
			// does not end the wait early.
			isReceiveProtocol = false;
			TDProtocolManager.AddProtocolListener(ProtocolId.GetEndlessQuestInfo, this.gameObject, "OnReceiveGetEndlessQuestInfo");
			ProtocolService.GetEndlessQuestInfo service = new ProtocolService.GetEndlessQuestInfo();
			TDProtocolManager.Request(service, IndicatorPosition.Center);
			// This loop waits one frame per pass and ends only when the response handler sets the
			// flag.
			while(isReceiveProtocol == false) {
				yield return 0;
			}
		}
		questTab.gameObject.SetActiveRecursively(true);
		rankingTab.gameObject.SetActiveRecursively(false);
		rewardTab.gameObject.SetActiveRecursively(false);
		questTab.OnSelectedTab();
	}
	bool isReceiveProtocol = false;
	public void OnReceiveGetEndlessQuestInfo(CommonProtocolEvent prt_event) {
		// The age check uses the time the response arrived, not the time of the request.
		TDDataManager.instance.endlessDateTime = System.DateTime.Now;
		// Unregisters this object so the handler is not called again for later responses.
		TDProtocolManager.RemoveProtocolListener(this.gameObject);
		ProtocolService.GetEndlessQuestInfo service = prt_event.protocolService as ProtocolService.GetEndlessQuestInfo;
		TDDataManager.instance.SetEndlessQuestInfoResponse( service );
		isReceiveProtocol = true;
	}

	public void OnSelectQuestTab() {
		StartCoroutine(CoSelectQuestTab());
	}
	public void OnSelectRankingTab() {
		// The ranking and reward tabs switch at once, with no fetch.
		questTab.gameObject.SetActiveRecursively(false);
		rankingTab.gameObject.SetActiveRecursively(true);
		rewardTab.gameObject.SetActiveRecursively(false);
		rankingTab.OnSelectedTab();
	}
	public void OnSelectRewardTab() {
		questTab.gameObject.SetActiveRecursively(false);
		rankingTab.gameObject.SetActiveRecursively(false);
		rewardTab.gameObject.SetActiveRecursively(true);
		rewardTab.OnSelectedTab();
	}
}
