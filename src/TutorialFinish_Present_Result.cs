/*
 * When the object is enabled, this fills the present window with a fixed list of three rewards and
 * shows it after a short pause. It then waits for the reward button, hides the window and plays
 * the GachaPresentAnimation clip in reverse. When that clip finishes, the object is deactivated
 * and closeFlag is set, so callers polling CloseCheck can tell the sequence has ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 開封演出リザルト.
/// </summary>
public class TutorialFinish_Present_Result : MonoBehaviour {
	[SerializeField] TutorialFinish_Present_Window _tutorialFinishWindow;
	[SerializeField] GameObject _filter;
	bool closeFlag = false;
	
	void OnEnable(){
		// The coroutine starts each time the object becomes enabled, so reactivating it runs the
		// whole sequence again.
		StartCoroutine(CoSetPresentParam());
	}

	/// <summary>
	/// プレゼント演出表示コルーチン
	/// </summary>
	IEnumerator CoSetPresentParam(){
		// Waits one frame before the window is filled.
		yield return 0;

		List<TDRewardData> getList = new List<TDRewardData>(){};
		TDRewardData tdr1 = new TDRewardData(RewardType.Orb, 0, 4);
		TDRewardData tdr2 = new TDRewardData(RewardType.VM, 0, 5000);
		TDRewardData tdr3 = new TDRewardData(RewardType.FriendPt, 0, 1000);
		getList.Add(tdr1);
		getList.Add(tdr2);
		getList.Add(tdr3);
		CommonDebug.Log("*************** プレゼントセット ******************");
		string titleName = "恭喜完成新手教學";//開封結果タイトル

		_tutorialFinishWindow.SetParam(titleName,getList);
		yield return new WaitForSeconds(1.5f);
		
		//獲得物リスト開始.
		_tutorialFinishWindow.Show();
		// Passing true makes the wait ignore the window's skip flag, so only a tap on the reward
		// button ends it.
		yield return _tutorialFinishWindow.WaitForButtonTap(true);
		yield return _tutorialFinishWindow.Hide();

		var res = TDActiveAnimation.Play(
			animation,
			"GachaPresentAnimation",
			AnimationOrTween.Direction.Reverse,
			AnimationOrTween.EnableCondition.EnableThenPlay,
			AnimationOrTween.DisableCondition.DisableAfterForward);
		// FinishedClose runs when the reverse clip ends, and it is the only place that sets
		// closeFlag.
		res.onFinished = FinishedClose;
	}
	//画面を徐々に切り替え
	void ShowFilter()
	{
		if(_filter != null)
		{
			_filter.SetActive( true );
			TweenAlpha FilterEffect = _filter.GetComponent<TweenAlpha>();
			FilterEffect.from = 1f;
			FilterEffect.to = 0f;
			FilterEffect.duration = 3f;
			FilterEffect.Reset();
			FilterEffect.onFinished = null;
			FilterEffect.Play(true);
		}
	}
	void FinishedClose(TDActiveAnimation anim)
	{
		closeFlag = true;
		gameObject.SetActiveRecursively(false);
	}
	public bool CloseCheck()
	{
		return closeFlag;
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
