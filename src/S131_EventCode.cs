/*
 * Hides the header, footer and NaviCharacter, then shows the event-code dialog; both of its
 * answers return to the menu scene.
 */
using UnityEngine;

public class S131_EventCode : MonoBehaviour 
{
	public S131_EventCodeDialog dialog;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}
	

	private void OnStartScene()
	{
		TDSceneManager sceneManager = TDSceneManager.instance;
		if(sceneManager != null) {
			sceneManager.HideHeader();
			sceneManager.HideFooter();
		}

		NaviCharacter navi = NaviCharacter.main;
		if(navi != null) {
			navi.HideCharacter(NaviCharacter.Position.None, true);
		}

		dialog.reciever = this.gameObject;
		// These strings must match the private methods below, because the dialog reaches them by
		// SendMessage.
		dialog.okMethodName = "OnOK";
		dialog.ngMethodName = "OnNG";
		dialog.gameObject.SetActiveRecursively(true);
	}

	private void OnRemoveScene()
	{
	}

	private void OnOK()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
	}

	private void OnNG()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
	}

}
