/*
 * Scene-change button for the footer. A tap does nothing while a protocol request is running or
 * when the target scene is already returned by GetScene. Otherwise it sets the orb shop's return
 * scene to MyPage and changes scene, except that the raid scene is refused for two listed server
 * versions.
 */
using UnityEngine;

/// <summary>
/// フッター上のボタン
/// </summary>
public class S101_FooterButton : MonoBehaviour
{
	[SerializeField]
	private TDSceneId _sceneId = TDSceneId.None;

	/// <summary>
	/// 遷移先シーンID
	/// </summary>
	public TDSceneId sceneId
	{
		get { return _sceneId; }
	}

	/// <summary>
	/// ボタン押下
	/// </summary>
	private void OnTap()
	{
		if( TDProtocolManager.isWorking )
		{
			return;
		}

		if( TDSceneManager.instance.GetScene( _sceneId ) == null )
		{
				S105_Shop_Orb.currentScene = S105_Shop_Orb.CurrentScene.MyPage;
				
				if (_sceneId == TDSceneId.S203_Raid) {
					CommonDebug.Log(string.Format("サーバーバージョン:{0}",TDDataManager.instance.currentserverVer));
					
					// For these two server versions a notice dialog is shown instead of entering
					// the raid scene.
					if(TDDataManager.instance.currentserverVer=="1.0.1" || 
						TDDataManager.instance.currentserverVer=="1.0.2")
					{
						
						string tempBody1 = "BOSS戰目前準備中。";
						string tempTitle1 = "通知";
						TDSceneManager.instance.ShowNotUsingRaidDialog( tempBody1, tempTitle1, null);
						
					}
					else
					{
						
						TDSceneManager.instance.ChangeScene( _sceneId, null );
					}
					
					
				} else {
					TDSceneManager.instance.ChangeScene (_sceneId, null);
				}
		}
	}
}
