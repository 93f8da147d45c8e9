/*
 * Starts a scenario playback scene. The start coroutine stops the BGM, hides the interface and
 * reads the scenario id from an S301_BootParam object, which it then destroys. A missing or zero
 * id sends the player back to the scenario list. Otherwise the scenario is loaded, a finish
 * handler is subscribed and playback starts. The handler restarts the main BGM and returns to the
 * list.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// シナリオシーンを起動する際に、起動条件となるパラメータをGamObjectにアタッチして(bootParamタグ)ヒエラルキーに含めます
/// </summary>
public class S301_BootParam : MonoBehaviour {
	/// <summary>
	/// 起動するシナリオのID
	/// </summary>
	public int scenarioId;
}

public class UIRoot_S301_Adventure : MonoBehaviour {
	[SerializeField] private TDScenarioPlayer	_scenarioPlayer;
	[SerializeField] private int				_scenarioId;
	
	private IEnumerator OnStartScene()
	{
		TDSoundManager.Instance.StopBGM( true, 2f );
		
		TDSceneManager.instance.HideFooter();
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideBackground();
		if ( NaviCharacter.main != null ) NaviCharacter.main.HideCharacter( NaviCharacter.Position.None, true );
		
		int scenarioId = 0;
		
		S301_BootParam bootParam = GameObject.FindObjectOfType( typeof(S301_BootParam) ) as S301_BootParam;
		if ( bootParam != null )
		{
			scenarioId = bootParam.scenarioId;
			// Destroyed after reading, so a later start of this scene cannot pick up the same
			// parameter again.
			GameObject.Destroy( bootParam.gameObject );
		}
		
		// An id of 0 counts the same as a missing parameter.
		if ( scenarioId == 0 )
		{
			CommonDebug.LogError( "シナリオ起動パラメーターが見つかりません" );			
			TDSceneManager.instance.ChangeScene( TDSceneId.S121_Scenario );
			yield break;
		}
		
		yield return 0;
		
		// シナリオファイルの取得
		yield return _scenarioPlayer.LoadScenario( scenarioId );
		
		// Subscribed only after loading, and just before playback starts.
		_scenarioPlayer.onScenarioFinished += OnScenarioPlayFinished;
		
		// シナリオ再生
		_scenarioPlayer.PlayScenario();
	}
	
	private void OnScenarioPlayFinished( TDScenarioPlayer player )
	{
		// A failure to play the BGM is logged, and shown in debug builds, but the scene change
		// below still happens.
		try
		{
			TDSoundManager.Instance.PlayBGM( TDSoundManager.BGM_Main, true, 3f );			
		}
		catch( Exception ex )
		{
			Debug.LogError(ex.Message);
			if(Debug.isDebugBuild)
			{
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog,null,null,"[デバッグビルド時メッセージ]\n予期せぬエラー\n" + ex.Message,"錯誤",false);
			}
		}
		
		TDSceneManager.instance.ChangeScene( TDSceneId.S121_Scenario );
	}
}
