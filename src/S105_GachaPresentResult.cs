/*
 * Runs the present-reveal sequence each time this object is enabled. It turns the received gacha
 * presents into reward entries and shows them in the present window after 1.5 seconds. It then
 * waits for the player's tap, hides the window, fades the filter out and plays the closing
 * animation, whose finish deactivates this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S105_GachaPresentResult : MonoBehaviour
{
    [SerializeField]
    private S105_GachaPresentWindow gachaPresentWindow;

    [SerializeField]
    GameObject _filter;

    void OnEnable ()
	{
		// The filter is snapped to full opacity first so the later fade starts from opaque.
		DefaultFilter ();
		StartCoroutine (CoSetPresentParam ());
	}

	IEnumerator CoSetPresentParam ()
	{
		TDGachaData gachaData = TDDataManager.instance.gachaData;
		List<TDRewardData> getList = new List<TDRewardData> ();
		foreach (ProtocolStruct.GachaPresent p in gachaData.presents){
			TDRewardData reward = new TDRewardData (p);
			getList.Add (reward);
		}
		string titleName = "禮物獲得！";
		gachaPresentWindow.SetParam (titleName, getList);
		yield return new WaitForSeconds (1.5f);
		gachaPresentWindow.Show ();
		// Passing true means only a tap, not the skip flag, ends this wait.
		yield return gachaPresentWindow.WaitForButtonTap (true);
		yield return gachaPresentWindow.Hide ();
		ShowFilter ();
		TDActiveAnimation res = TDActiveAnimation.Play (animation, "GachaPresentAnimation", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		res.onFinished = FinishedClose;
	}

	void ShowFilter(){
		if (_filter != null) {
			_filter.SetActive (true);
			TweenAlpha tween = _filter.GetComponent<TweenAlpha> ();
			tween.from = 1;
			tween.to = 0;
			tween.duration = 3;
			tween.Reset ();
			tween.onFinished = null;
			tween.Play (true);
		}
	}

	void DefaultFilter(){
		if (_filter != null) {
			TweenAlpha tween = _filter.GetComponent<TweenAlpha> ();
			tween.from = 1;
			tween.to = 1;
			// A zero-length tween from 1 to 1 pins the alpha at 1 without animating.
			tween.duration = 0;
			tween.Reset ();
			tween.onFinished = null;
			tween.Play (true);
		}
	}

	void FinishedClose (TDActiveAnimation anim)
	{
		CommonDebug.Log ("プレゼントクローズがはしった");
		gameObject.SetActiveRecursively (false);
	}
}
