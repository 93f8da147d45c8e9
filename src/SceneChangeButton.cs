/*
 * A button that, after the base click handling, asks TDSceneManager to change to the scene in
 * _sceneId.
 */
using ProtocolStruct;
using UnityEngine;

/// <summary>
/// TDSceneManager.ChangeSceneを使用して、各画面にいくためのボタン制御スクリプト.
/// </summary>
public class SceneChangeButton : UIButtonMessage
{
	/// <summary>
	/// 遷移先の準備画面のシーンID。
	/// </summary>
	[SerializeField]
	public TDSceneId _sceneId;
	
	// Overrideメソッド郡 *************************************************************

	/// <summary>
	/// SceneManagerのNotifyTouchへの通知
	/// </summary>
	protected override void OnClick()
	{
		base.OnClick();

		// While the component is disabled no scene change happens, though base.OnClick still runs.
		if(enabled == true)
		{
			TDSceneManager.instance.ChangeScene(_sceneId, null);
		}
	}
}
