/*
 * Sells orb packs: once the app is initialized it registers purchase callbacks, requests the
 * payment item list and builds one button per item. A button tap finds its item from the button's
 * name and starts a store purchase with the app running in the background. Completion,
 * cancellation or a closed error dialog turns background running off again. Completion hands over
 * to the purchase dialog's result view, and destruction clears the callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class S105_OrbPurchase : MonoBehaviour
{
	public GameObject prefab;
	public UITable table;
	public S105_PurchaseDialog dialog;
	private ProtocolStruct.PaymentItem[] paymentItems;
	public GameObject mask;
	public GameObject mask2;


	private IEnumerator Start()
	{
		while (!TDApplication.isInitialized)
		{
			yield return 0;
		}

		TDPurchaseManager.instance.onComplete = OnComplete;
		TDPurchaseManager.instance.onCancel = OnCancel;
		TDPurchaseManager.instance.onClosedStatusErrorDialog = OnClosedStatusErrorDialog;

		ProtocolService.GetPaymentItems service = new ProtocolService.GetPaymentItems();
		TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnReceiveGetPaymentItems", 0, false);
		TDProtocolManager.Request(service,IndicatorPosition.Center);
	}

	private void OnReceiveGetPaymentItems(CommonProtocolEvent protocolEvent)
	{
		// The listener is dropped on the first response, so a later response of this protocol is
		// not handled here.
		TDProtocolManager.RemoveProtocolListener(gameObject);

		var service = protocolEvent.protocolService as ProtocolService.GetPaymentItems;

		paymentItems = service.response.paymentItems;
		int count = 1;

		foreach (var p in paymentItems)
		{
			GameObject go = NGUITools.AddChild(table.gameObject, prefab);
			// Buttons are numbered from 1; OnEnter subtracts 1 to find the item.
			go.name = string.Format("{0}", count);

			UIButtonMessage btnmsg = go.GetComponentInChildren<UIButtonMessage>();
			// Sends the button's message to this component's object.
			btnmsg.target = gameObject;

			UILabel lbl = go.GetComponentInChildren<UILabel>();
			lbl.text = string.Format("{0}個 {1}元", p.num, p.price);

			count ++;
		}

		table.repositionNow = true;
	}

	private void OnEnable()
	{
		mask.SetActiveRecursively (true);
	}

	private void OnDisable() 
	{
		mask2.SetActiveRecursively (false);
	}


	private void OnEnter(GameObject obj)
	{

		Debug.Log ("S105_OrbPurchase:OnEnter()");
		mask2.SetActiveRecursively (true);

		// A button named 2 maps to paymentItems[1].
		int count = int.Parse(obj.name)-1;
		CommonDebug.Log(paymentItems[count].productId);
		// The app keeps running in the background while the store purchase is in progress; each of
		// the three purchase callbacks resets this.
		TDApplication.instance.runInBackground = true;
		TDPurchaseManager.instance.RequestPurchase(paymentItems[count].productId,paymentItems[count].price);

	}

	private void OnComplete(string message)
	{
		TDApplication.instance.runInBackground = false;
		// The dialog records that it came from orb purchase and switches to its result view; then
		// this panel slides out as the dialog slides in.
		dialog.prevType = PurchaseType.ORB;
		dialog.type = PurchaseType.RESULT;
		TDActiveAnimation.Play(GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Forward,AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
		TDActiveAnimation.Play(dialog.GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Reverse,AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);

	}
	
	private void OnCancel(string message)
	{
		TDApplication.instance.runInBackground = false;
		mask.SetActiveRecursively(false);
		mask2.SetActiveRecursively(false);
		TDActiveAnimation.Play (GetComponent("Animation") as Animation,"S104_Card_Slide",AnimationOrTween.Direction.Forward,AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
	}

	private void OnReturn()
	{
		mask.SetActiveRecursively(false);
		mask2.SetActiveRecursively(false);
		TDActiveAnimation.Play (GetComponent("Animation") as Animation,"S104_Card_Slide",AnimationOrTween.Direction.Forward,AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
	}

	private void OnClosedStatusErrorDialog()
	{	
		TDApplication.instance.runInBackground = false;
		mask2.SetActiveRecursively(false);
	}

	private void OnDestroy()
	{
		// Clearing the callbacks stops the shared purchase manager from calling into this
		// destroyed object.
		TDPurchaseManager.instance.onComplete = null;
		TDPurchaseManager.instance.onCancel = null;
		TDPurchaseManager.instance.onClosedStatusErrorDialog = null;
	}
}
