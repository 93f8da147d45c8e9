/*
 * Shows the serial code entry scene. The scene hides the header, footer and navigator, and tells
 * the dialog which object and method names to call back through SendMessage. The dialog sends the
 * typed code to the server and listens for the reply. A status of 0 shows an alert, and closing
 * that alert calls the scene's OK method. Both scene callbacks lead to the collaboration scene.
 */
using UnityEngine;
using System.Collections;


public class SerialCode : MonoBehaviour {
	public SerialCodeDialog	dialog;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnStartScene()
	{
		TDSceneManager sm = TDSceneManager.instance;
		if ( sm != null )
		{
			sm.HideHeader();
			sm.HideFooter();
		}
		
		NaviCharacter main = NaviCharacter.main;
		if ( main != null )
		{
			main.HideCharacter( NaviCharacter.Position.None, true );
		}
		// The dialog calls these by name through SendMessage, so they must match methods on this
		// object.
		dialog.reciever = this.gameObject;
		dialog.okMethodName = "OnOK";
		dialog.ngMethodName = "OnNG";
		dialog.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// シーン終了時処理
	/// </summary>
	void OnRemoveScene()
	{
	}
	
	/// <summary>
	/// OK and NG lead to the same scene.
	/// </summary>
	void OnOK()
	{
		TDSceneManager.instance.ChangeScene( TDSceneId.S204_Collabo );			
	}
	
	void OnNG()
	{
		TDSceneManager.instance.ChangeScene( TDSceneId.S204_Collabo );					
	}
}

public class SerialCodeDialog : MonoBehaviour
{
	public GameObject 	reciever;
	public string		okMethodName;
	public string		ngMethodName;
	
	public UIInput		input;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// シーン開始時処理
	/// </summary>
	private void OnStartScene() {		
	}
	
	/// <summary>
	/// シーン終了時処理
	/// </summary>
	private void OnRemoveScene() {
	}
	
	System.Collections.IEnumerator OnOK()
	{
		// 情報サーバにリクエストを投げます
		CommonDebug.Log("Request SerialCode");
		// The listener is registered before the request is sent, so it is ready when the response
		// arrives.
		TDProtocolManager.AddProtocolListener(ProtocolId.UseSerialCode, this.gameObject, "OnReceiveUseSerialCodeService" );
		ProtocolService.UseSerialCodeService service = new ProtocolService.UseSerialCodeService();			
		service.request.code = input.text;
		yield return TDProtocolManager.Request( service );
	}
	
	public void OnReceiveUseSerialCodeService( CommonProtocolEvent prt_event )
    {
		CommonDebug.Log("OnReceiveCollaboSerialCodeService");
		// Removed on the first response, so each OnOK call handles a single reply.
		TDProtocolManager.RemoveProtocolListener(this.gameObject);
		
		ProtocolService.UseSerialCodeService service = 
				prt_event.protocolService as ProtocolService.UseSerialCodeService;
		// Only status 0 shows the alert; any other status leaves the dialog open and calls back
		// nothing.
		if(service.response.status == 0)
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog,"OnCloseDialog",this.gameObject,"領取報酬\n獲得的道具請至\n主頁的禮物箱中收取。","活動碼");
		}
    }

	public void OnCloseDialog ()
	{
		CommonDebug.Log("OnCloseDialog");
		// DontRequireReceiver stops SendMessage from reporting an error when no method has that
		// name.
		reciever.SendMessage(okMethodName,SendMessageOptions.DontRequireReceiver);
	}

	private void OnNG()
	{
		reciever.SendMessage(ngMethodName,SendMessageOptions.DontRequireReceiver);
	}
}
