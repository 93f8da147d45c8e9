/*
 * When enabled, this turns the shop's present list into reward entries and passes them to the
 * present window under a fixed title. It waits 1.5 seconds, shows the window, waits for the reward
 * button and hides the window. Finally it plays GachaPresentAnimation in reverse and deactivates
 * this whole object when that animation finishes. ShowFilter, if called, fades the filter from
 * opaque to transparent over 3 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class S105_ShopPresentResult : MonoBehaviour {
    [SerializeField]
    private S105_ShopPresentWindow gachaPresentWindow;

    [SerializeField]
    private GameObject _filter;

    private void OnEnable() {
        StartCoroutine(CoSetPresentParam());
    }

    private IEnumerator CoSetPresentParam() {
        var shopData = TDDataManager.instance.shopData;
        List<TDRewardData> getList = new List<TDRewardData>();
        foreach (var p in shopData.shopPresents) {
            TDRewardData reward = new TDRewardData(p);
            getList.Add(reward);
        }
        string titleName = "商店LV提升！";
        gachaPresentWindow.SetParam(titleName, getList);
        // The window is filled before this pause but only shown after it.
        yield return new WaitForSeconds(1.5f);
        gachaPresentWindow.Show();

        // Passing true means only a button tap ends the wait; the window's skip flag is ignored.
        yield return gachaPresentWindow.WaitForButtonTap(true);

        yield return gachaPresentWindow.Hide();

        var active = TDActiveAnimation.Play(
            animation,
            "GachaPresentAnimation",
            AnimationOrTween.Direction.Reverse,
            AnimationOrTween.EnableCondition.EnableThenPlay,
            AnimationOrTween.DisableCondition.DisableAfterForward
        );

        // The object is switched off only after the closing animation completes.
        active.onFinished = FinishedClose;
    }

    void ShowFilter() {
        if (_filter != null) {
            _filter.SetActive(true);
            var tween = _filter.GetComponent<TweenAlpha>();
            tween.from		= 1;
            tween.to		= 0;
            tween.duration	= 3;
            tween.Reset();
            tween.onFinished	= null;
            tween.Play(true);
        }
    }

    private void FinishedClose(TDActiveAnimation anim) {
        CommonDebug.Log("プレゼントクローズがはしった");
        gameObject.SetActiveRecursively(false);
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
