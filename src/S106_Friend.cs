/*
 * Controls the friend scene. When the scene wakes with a dictionary holding an
 * S124_Friend_FuncType under "FriendFuncType", it opens the friend dialog in that mode. Otherwise
 * it activates the friend list. When the scene starts, it hides the custom background.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ともだち一覧画面
/// </summary>
[RequireComponent(typeof(TDSceneSettings))]
public class S106_Friend : MonoBehaviour {

	public S124_Friend_Dialog	dialog;
	public GameObject			friendList;

	// Use this for initialization
	private void OnAwakeScene(TDSceneEvent ev) {
		var param	= ev.data as Dictionary<string, object>;
		if (param != null) {
			CommonDebug.Log(param);
			object	objFuncType;
			// A missing key, or a value of another type, falls through to the plain list.
			if ((param != null) && (param.TryGetValue("FriendFuncType", out objFuncType)) && (objFuncType is S124_Friend_FuncType)) {
				S124_Friend_FuncType	funcType	= (S124_Friend_FuncType)objFuncType;
				dialog.type	= funcType;
				TDActiveAnimation.Play(
						dialog.GetComponent<Animation>(), 
						"S124_Dialog_Anim", 
						AnimationOrTween.Direction.Forward, 
						AnimationOrTween.EnableCondition.EnableThenPlay, 
						AnimationOrTween.DisableCondition.DisableAfterReverse);
				// Returns so that the friend list stays inactive while the dialog is open.
				return;
			}
		}
		friendList.gameObject.SetActiveRecursively(true);
	}

	//=========================================================
	//ピラミッドルーレット画面の背景を解除する。ほかの画面同様の表示にする
	//---------------------------------------------------------
	private IEnumerator OnStartScene() {
		yield return TDSceneManager.instance.HideCustomBackground(true);
	}
}
