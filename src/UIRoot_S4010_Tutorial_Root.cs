/*
 * Serves as the tutorial's entry scene: it sets up the background, user info and music, then
 * routes to the next tutorial scene. OnStartScene shows the background and locks scene changes
 * while it reloads user info and starts the main BGM. It then unlocks them and picks the gacha
 * tutorial when the saved step is at or before T01_Gacya, or the tutorial mypage otherwise.
 * OnRemoveScene locks scene changes and hides the header, footer and navigation character,
 * unlocking only after the scene manager's animation has finished. The read-only properties expose
 * the footer buttons, arrow, message board and filter to other code.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using P31RestKit;

/// <summary>
/// テストメインルート
/// </summary>
public class UIRoot_S4010_Tutorial_Root : MonoBehaviour
{
	/// <summary>
	/// メインBGM
	/// </summary>
	[SerializeField]
	private AudioClip mainBGM;

	/// <summary>
	/// フッターボタン
	/// </summary>
	[SerializeField]
	private TutorialFooterButton[] _buttons;
	public TutorialFooterButton[] buttons { get { return _buttons; } }

	/// <summary>
	/// 矢印表示要素
	/// </summary>
	[SerializeField]
	private NaviArrow _naviArrow;
	public NaviArrow naviArrow { get { return _naviArrow; } }

	/// <summary>
	/// フェアリーボード
	/// </summary>
	[SerializeField]
	private NaviMessage _naviMessage;
	public NaviMessage naviMessage { get { return _naviMessage; } }

	/// <summary>
	/// フィルター
	/// </summary>
	[SerializeField]
	private UISprite _filter;
	public UISprite filter { get { return _filter; } }

	/// <summary>
	/// 現在のチュートリアルステップ
	/// </summary>
	[SerializeField]
    private TDTutorialStep _tutorialStep;

	//ゲームスタートの処理
    private IEnumerator OnStartScene()
    {
		TDSceneManager.instance.ShowBackground(); // このままだとTUTORIALでデフォルトの背景が表示されたままTWETEEN,ROOTSTARTまで行ってしまうのでShowBackgroundする
        TDSceneManager.instance.LockSceneChange();

        TDTutorialUtility.ReloadUserInfo(true);
        // The arrow starts hidden; other code can reach it through naviArrow.
        this._naviArrow.gameObject.SetActiveRecursively(false);

        // BGMを再生
        try {
            // A failure while setting or playing the BGM is logged and, in debug builds only,
            // shown as an alert dialog, so startup goes on to the scene change either way.
            TDSoundManager.Instance.SetBGM(TDSoundManager.BGM_Main, this.mainBGM);
            TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_Main, true, 3f);
        } catch (Exception e) {
            Debug.LogError(e.Message);
            if (Debug.isDebugBuild) {
                TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "[調試時訊息]\n意外的錯誤\n" + e.Message, "錯誤", false);
            }
        }

        //ガチャチュートリアルが終わっていればマイページシーンに遷移
        //チュートリアル未使用ならガチャチュートリアル
        TDSceneManager.instance.UnlockSceneChange(false);

		// Relies on the step enum's order: any step up to and including T01_Gacya goes to the
		// gacha tutorial. Scene changes were unlocked just before this check, so the lock is
		// released before ChangeScene is called.
		if(TDDataManager.instance.userData.tutorialStep <= TDTutorialStep.T01_Gacya){
			//ステップが T01_Gacya以下ならガチャチュートリアルに進む
			TDSceneManager.instance.ChangeScene(TDSceneId.S4001_Tutorial_Gacya);
		}else{
			//それ以外ならチュートリアルマイページに進む
			TDSceneManager.instance.ChangeScene(TDSceneId.S4011_Tutorial_Mypage);
		}
        yield break;
	}

	//ゲームが終わった時の処理
	private IEnumerator OnRemoveScene()
	{
		TDSceneManager.instance.LockSceneChange();
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();

		// The main navigation character is hidden only if one exists.
		if (NaviCharacter.main != null) NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		// Polls once per frame until the scene manager reports no animation, so the unlock comes
		// after the transition animation.
		while (TDSceneManager.instance.isPlayingAnimation) { yield return 0; }
		TDSceneManager.instance.UnlockSceneChange(false);
	}
}
