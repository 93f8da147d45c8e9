/*
 * Sends the entered invite ID to the server and, on status 0, shows a reward alert; closing it
 * forwards okMethodName to reciever, and cancel forwards ngMethodName.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S130_IncentiveDialog : MonoBehaviour 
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
		// Clears any earlier entry so each visit starts empty.
		input.text = string.Empty;
	}
	
	private void OnRemoveScene()
	{
	}

	// Confirm Dialog
	private IEnumerator OnOK()
	{
		// The listener is added before the request so that the response reaches
		// OnReceiveInviteEntryService.
		TDProtocolManager.AddProtocolListener(
			ProtocolId.InviteEntry, 
			this.gameObject, "OnReceiveInviteEntryService");
		
		ProtocolService.InviteEntryService service = new ProtocolService.InviteEntryService();
		service.request.inviteId = input.text;
		yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
	}
	
	public void OnReceiveInviteEntryService(CommonProtocolEvent prt_event)
	{
		// Removed first, so the listener is gone whatever the status.
		TDProtocolManager.RemoveProtocolListener(this.gameObject);
		ProtocolService.InviteEntryService service = prt_event.protocolService as ProtocolService.InviteEntryService;
		// Only status 0 opens the alert; no other status shows anything here.
		if(service.response.status == 0) {
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "OnCloseDialog", this.gameObject,
			                                        "領取報酬。\n獲得的道具請至\n主頁的禮物箱中收取。",
													"招待特典");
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
