/*
 * Handles entering and leaving the root scene. OnStartScene registers the navi message with the
 * scene manager, starts the main BGM, waits for the navigation character image of the user's
 * affiliation to load, then changes to MyPage, or to the login bonus scene when a bonus is
 * pending. OnRemoveScene locks scene changes, hides the shared header, footer, background and
 * character, and unlocks once the scene manager reports no animation playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ルート遷移初期化
/// </summary>
public class S101_RootInitializer : MonoBehaviour
{
	public static System.DateTime _lastLoad_Time;
	[SerializeField]
	private AudioClip mainBGM = null;

	[SerializeField]
	private NaviMessage _naviMessage = null;                // ナビキャラメッセージ処理クラス

	// ========================================================================= //
	// ルート遷移制御
	// ========================================================================= //

	/// <summary>
	/// シーン開始時
	/// </summary>
	private IEnumerator OnStartScene()
	{
		
		//ナビメッセージのインスタンスをシーンマネージャにキャッシュ
		TDSceneManager.instance.naviMessage = _naviMessage;

		// A BGM failure is logged, and shown in an alert only in debug builds, but the scene start
		// carries on.
		try
		{
			// BGM
			TDSoundManager.Instance.SetBGM( TDSoundManager.BGM_Main, mainBGM );
			TDSoundManager.Instance.PlayBGM( TDSoundManager.BGM_Main, true, 3.0f );
		} 
		catch( Exception exception )
		{
			Debug.LogError( exception.Message );

			if( Debug.isDebugBuild )
			{
				TDSceneManager.instance.ShowAlertDialog( DialogStyle.AlertDialog, null, null, "[デバッグビルド時メッセージ]\n予期せぬエラー\n" + exception.Message, "錯誤", false );
			}
		}

		// ★ログインボーナスなしの場合
		if( TDDataManager.instance.loginBonus == 0 )
		{
			//0.1秒後にシーン移動実行される時と同時だと見た目が大きくずれるので、ずらします
			
			yield return new WaitForSeconds( 0.1f );
			TDSceneManager.instance.ShowHeader();
			TDSceneManager.instance.ShowFooter();
			
			yield return new WaitForSeconds( 0.5f );
		}

		// The stored affiliation value is cast to TDAffiliationCode to pick the character number,
		// then the loop waits each frame until its image has loaded.
		AffiliationInfo affiliationInfo = AffiliationInfo.GetAffiliationInfo( (TDAffiliationCode)TDDataManager.instance.userData.affiliation, true );
		NaviCharacter.main.characterNo = affiliationInfo.no;
		while( NaviCharacter.main.isLoadingImage )
		{
			yield return 0;
		}

		// シーン移動
		if( TDDataManager.instance.loginBonus == 0 )
		{
			TDSceneManager.instance.ChangeScene( TDSceneId.S102_MyPage, null );
		}
		else
		{
			Dictionary<string, int> dict = new Dictionary<string, int>();
			// The bonus count is passed to the login bonus scene under the key numBonuses.
			dict.Add( "numBonuses", TDDataManager.instance.loginBonus );
			TDSceneManager.instance.ChangeScene( TDSceneId.S108_LoginBonus, dict );
		}
	}

	/// <summary>
	/// OnRemoveScene
	/// </summary>
	private IEnumerator OnRemoveScene()
	{
		TDSceneManager.instance.LockSceneChange();
		
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		TDSceneManager.instance.HideBackground();
		
		if( NaviCharacter.main != null )
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None,true);
		}
		
		// Unlocking only after the hide animations end keeps another scene change from starting
		// while they are still running.
		while( TDSceneManager.instance.isPlayingAnimation )
		{
			yield return 0;
		}
		
		TDSceneManager.instance.UnlockSceneChange( false );
	}
}
