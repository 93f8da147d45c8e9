/*
 * Sends the entered code to the server and, on status 0, shows a reward alert; closing it forwards
 * okMethodName to reciever, and cancel forwards ngMethodName.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S131_EventCodeDialog : MonoBehaviour 
{
	public GameObject reciever;
	public string okMethodName;
	public string ngMethodName;

	public UIInput input;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}

	private void OnStartScene()
	{
	}
	
	private void OnRemoveScene()
	{
	}

	// Confirm Dialog
	private IEnumerator OnOK()
	{
		// The listener is added before the request so that the response reaches
		// OnReceiveUseSerialCodeService.
		TDProtocolManager.AddProtocolListener(
			ProtocolId.UseSerialCode, 
			this.gameObject, "OnReceiveUseSerialCodeService");
		
		ProtocolService.UseSerialCodeService service = new ProtocolService.UseSerialCodeService();
		service.request.code = input.text;
		yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
	}
	
	public void OnReceiveUseSerialCodeService(CommonProtocolEvent prt_event)
	{
		// Removed first, so the listener is gone whatever the status.
		TDProtocolManager.RemoveProtocolListener(this.gameObject);
		ProtocolService.UseSerialCodeService service = prt_event.protocolService as ProtocolService.UseSerialCodeService;
		// Only status 0 opens the alert; no other status shows anything here.
		if(service.response.status == 0) {
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "OnCloseDialog", this.gameObject,
				"領取報酬\n獲得的道具請至\n主頁的禮物箱中收取。",
				"活動碼");
		}
	}

	public void OnCloseDialog()
	{
		// DontRequireReceiver keeps SendMessage from raising an error if reciever has no such
		// method.
		reciever.SendMessage(okMethodName, SendMessageOptions.DontRequireReceiver);
	}

	private void OnNG()
	{
		reciever.SendMessage(ngMethodName, SendMessageOptions.DontRequireReceiver);
	}

}
