/*
 * Shows a tutorial level-up window. SetLevel fills three labels from the user level tables for the
 * old and new level. ShowLevelUp plays the "Start" animation and returns a coroutine that finishes
 * once OnTapClose has been called. Update then keeps the animation running by playing "Loop"
 * whenever it stops while isShow is set. CoFadeout clears isShow and hides the animation before
 * the base fade runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SmoothMoves;

public class TutorialLevelupWindow : FadeWindow {
	
	[SerializeField] private BoneAnimation levelup;//アニメーション
	[SerializeField] private UILabel label_header;//説明ラベル
	[SerializeField] private UILabel label_l;//説明ラベル
	[SerializeField] private UILabel label_r;//説明ラベル

	private bool tapClose = false;
	private bool isShow = false;

	//パラメータセット
	public void SetLevel(int before, int after) {
		Debug.Log ("Levelup! Before:" + before.ToString () + "after:" + after.ToString ());
		UserLevelMap preMap = UserLevelMap.GetUserLevel (before);
		UserLevelMap curMap = UserLevelMap.GetUserLevel (after);

		// If either level has no table entry, the labels keep their previous text. Each line shows
		// a fixed number before the arrow and the new value after it; getColor only decides
		// whether that new value is red (changed) or white (unchanged).
		if (preMap != null && curMap != null) {
			label_header.text = "Congratulation！\n" + "LV" + after.ToString() + "提升！\n" + "體力最大值回復。";
			label_l.text = "編成COST:" + 85 + "→"
				+ getColor(preMap.maxCost,curMap.maxCost) + curMap.maxCost.ToString () + "[FFFFFF]";
			label_l.text += "\n最大HP:" + 200 + "→"
				+ getColor(preMap.maxHp,curMap.maxHp) + curMap.maxHp.ToString () + "[FFFFFF]";
			label_r.text = "最大體力:" + 10 + "→"
				+ getColor(preMap.maxActPt,curMap.maxActPt) + curMap.maxActPt.ToString () + "[FFFFFF]";
			label_r.text += "\n最大MP:" + 100 + "→"
				+ getColor(preMap.maxMp,curMap.maxMp) + curMap.maxMp.ToString () + "[FFFFFF]";
		}
	}
	private string getColor(int before, int after) {
		string color = string.Empty;
		if (before != after) {
			color = "[FF0000]";
		} else {
			color = "[FFFFFF]";
		}
		return color;
	}
	
	void Start () {
	}
	
	void Update () {
		if (levelup != null && isShow == true && levelup.isPlaying == false) {
			levelup.Play ("Loop");
		}
	}

	//レベルアップ報酬表示用
	public Coroutine ShowLevelUp() {
		isShow = true;
		levelup.Play ("Start");
		return StartCoroutine( CoWaitForClose() );
	}
	//閉じるまで待つ
	IEnumerator CoWaitForClose() {
		// Yields one frame at a time. tapClose is never reset in this class, so once it is set, a
		// later ShowLevelUp coroutine ends at once.
		while( tapClose == false ) {
			yield return 0;
		}
	}

	//閉じる
	public override IEnumerator CoFadeout( float duration ) {
		// Clearing isShow first stops Update from replaying Loop on the deactivated animation
		// object, whose isPlaying would read false.
		isShow = false;
		levelup.gameObject.SetActiveRecursively (false);
		return base.CoFadeout( duration );
	}
	private void OnTapClose(){
		tapClose = true;
	}
}
