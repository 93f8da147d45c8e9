/*
 * Shows the dominion battle result. OnStartScene fills the status view from the boot parameter and
 * plays the panel animation. It then shows a win or lose label and has the navigator speak a voice
 * chosen by grade and character. OnTapButtonBack switches the music and leaves for the raid scene
 * when a raid boss has broken out, or for the dominion menu otherwise. OnRemoveScene only closes
 * the navigator's balloon.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIRoot_S202_DominionBattleResult : MonoBehaviour {
	[SerializeField] private UIPanel _rootPanel = null;									//! 親となるパネル
	[SerializeField] private DominionBattleRewardCell _prefab_RewardCell = null;		//! 報酬アイテム
	[SerializeField] private DominionBattleResultViewStatus _view_Status = null;		//! 結果表示
	[SerializeField] private GameObject _effectRoot = null;					//! エフェクト：表示用のオブジェクト
	[SerializeField] private UISprite _effectSprite = null;					//! エフェクト：勝ち負けのスプライト
	[SerializeField] private UIButton _button_Back = null;							//! 戻るボタン
	
	private IEnumerator OnStartScene(TDSceneEvent ev) {
		Debug.Log(TDDataManager.instance.userData.nextBtTime);
		Debug.Log(TDDataManager.instance.systemData.currentSystemDate);
		
		TDSceneManager.instance.BlockControl(false);
		TDSceneManager.instance.ShowBackground();

		_effectRoot.SetActiveRecursively(false);
		if(NaviCharacter.main != null){
			NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);
		}
		
		// ev.data is expected to be a DominionBattleResultBootParam, since both the label values
		// and the result code come from it.
		var bootParam = ev.data as DominionBattleResultBootParam;
		_view_Status.SetLabelValue(bootParam);
		
		_rootPanel.animation.Play();
		// The result label only appears after the panel animation has finished.
		while(_rootPanel.animation.isPlaying){
			yield return 0;
		}
		
		_effectRoot.SetActiveRecursively(true);
		switch (bootParam.resultCode) {
			// Wins play the effect root's animation. Losses instead fade the sprite in from zero
			// alpha over one second.
			case DominionBattleResultBootParam.ResultCode.WinPerfect:	// 勝利(完全勝利)
				_effectSprite.spriteName = "lbl_win_perfect";
				_effectRoot.animation.Play();
				break;
			case DominionBattleResultBootParam.ResultCode.Win:	// 勝利
				_effectSprite.spriteName = "lbl_win";
				_effectRoot.animation.Play();
				break;
			case DominionBattleResultBootParam.ResultCode.LosePerfect:	// 敗北(完全敗北)
				_effectSprite.spriteName = "lbl_lose_perfect";
				// LosePerfect jumps into the Lose branch. That branch keeps the perfect-loss
				// sprite name and only sets "lbl_lose" for a plain loss.
				goto case DominionBattleResultBootParam.ResultCode.Lose;
			case DominionBattleResultBootParam.ResultCode.Lose:	// 敗北
				_effectRoot.SetActiveRecursively(true);
				_effectSprite.alpha = 0f;
				TweenAlpha.Begin(_effectSprite.gameObject, 1.0f, 1.0f);
				_effectSprite.spriteName = (bootParam.resultCode == DominionBattleResultBootParam.ResultCode.LosePerfect) ? "lbl_lose_perfect" : "lbl_lose";
				break;
		}
		
		// Without a navigator the scene stops here, so no voice plays.
		if(NaviCharacter.main == null)
			yield break;
		
		while(_rootPanel.animation.isPlaying){
			yield return 0;
		}
		
		var voiceNo = 0;
		// Int Random.Range excludes its upper bound, so A and S pick a win voice from
		// 10801..10805. Class C and the rest also depend on the navigator character. A character
		// outside the four listed leaves voiceNo at 0, and nothing plays.
		switch(TDGrade.GetClassId(TDDataManager.instance.userData.gradeId)){
		case TDGrade.ClassId.A: case TDGrade.ClassId.S:
			voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10801, 10806) : UnityEngine.Random.Range(10901, 10904);
			break;
		case TDGrade.ClassId.B:
			voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10806, 10811) : UnityEngine.Random.Range(10904, 10907);
			break;
		case TDGrade.ClassId.C:
			switch((TDCharacterNo)NaviCharacter.main.characterNo){
			case TDCharacterNo.Line:
				voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10811, 10816) : UnityEngine.Random.Range(10907, 10910);
				break;
			case TDCharacterNo.Shull:
				voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10811, 10816) : UnityEngine.Random.Range(10907, 10909);
				break;
			case TDCharacterNo.Eris:
				voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10811, 10816) : UnityEngine.Random.Range(10907, 10909);
				break;
			case TDCharacterNo.Sakuya:
				voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10811, 10816) : UnityEngine.Random.Range(10907, 10909);
				break;
			}
			break;
		// In this branch a loss uses a fixed voice per character rather than a random one.
		default:
			switch((TDCharacterNo)NaviCharacter.main.characterNo){
			case TDCharacterNo.Line:
				voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10816, 10821) : 10910;
				break;
			case TDCharacterNo.Shull:
				voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10816, 10821) : 10909;
				break;
			case TDCharacterNo.Eris:
				voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10816, 10821) : 10910;
				break;
			case TDCharacterNo.Sakuya:
				voiceNo = bootParam.isWin ? UnityEngine.Random.Range(10816, 10821) : 10910;
				break;
			}
			break;
		}
		if(voiceNo > 0){
			NaviCharacter.main.PlayVoice(voiceNo, null, null);
		}
	}
	
	private void OnRemoveScene(){
		Debug.Log(TDDataManager.instance.userData.nextBtTime);
		Debug.Log(TDDataManager.instance.systemData.currentSystemDate);
		if(NaviCharacter.main != null){
			NaviCharacter.main.HideBalloon(true);
		}
	}
	
	public void OnTapButtonBack(){
		try {
			// Sound errors are logged, and in debug builds also shown in a dialog. The scene
			// change below runs either way.
			TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_DominionBattle);
			TDSoundManager.Instance.UnloadBGM(TDSoundManager.BGM_WinAndResult);
			TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_Main, true, 3f);
			
		} catch (Exception e) {
			Debug.LogError(e.Message);
			if(Debug.isDebugBuild == true)
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "[デバッグビルド時メッセージ]\n" + "予期せぬエラー" + "\n" + e.Message, "錯誤", false);
		}
		
		// A raid boss outbreak sends the player to the raid scene instead of the dominion menu.
		if(TDDataManager.instance.raidData.isOutbreakRaidBoss){
			TDSceneManager.instance.ChangeScene(TDSceneId.S203_Raid, null);
		}else{
			TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_001_Menu, null);
		}
	}
}
