using UnityEngine;

/// <summary>
/// 課金管理
/// Runs a purchase through the server and the store plugin: PaymentStart gives a check id, the
/// store (PurchasePlugin) takes the payment, then PaymentComplete (or PaymentCancel) reports it.
/// The check id is kept in the plugin's saved request id until the server has the result, so a
/// purchase cut off half way is reported with PaymentRecovery at the next login.
/// </summary>
public class TDPurchaseManager : MonoBehaviour
{
	public delegate void PurchaseHandler(string message);
	public delegate void RecoveryHandler(bool result);
	public delegate void StatusErrorHandler();

	private static TDPurchaseManager _instance = null;
	public static TDPurchaseManager instance {
		get { return _instance; }
	}

	/// <summary>
	/// Set by the shop screen: called with the store's message when the orbs are added, when the
	/// purchase is cancelled or fails, and when a server status error dialog is closed.
	/// </summary>
	public PurchaseHandler onComplete = null;
	public PurchaseHandler onCancel = null;
	public StatusErrorHandler onClosedStatusErrorDialog = null;

	/// <summary>
	/// PlayerPrefs key of the check id of the running purchase (read by PurchasePlugin.GetReqId).
	/// </summary>
	private const string ReqIdKey = "REQ_ID";

	private string _checkId = string.Empty;
	private string _productId = string.Empty;
	private int _price = 0;
	private string _message = string.Empty;
	private RecoveryHandler _onRecovery = null;

	private void Awake()
	{
		if(_instance == null) {
			_instance = this;
		} else {
			Destroy(this);
		}
	}

	private void OnDestroy()
	{
		if(_instance == this) {
			_instance = null;
		}
	}

	/// <summary>
	/// Reports a purchase that was paid but never reported. callback(true) once the server has it;
	/// callback(false) at once when there is none.
	/// </summary>
	public void RecoveryPrevPayment(RecoveryHandler callback)
	{
		PurchasePlugin plugin = PurchasePlugin.instance;
		string reqId = plugin != null ? plugin.GetReqId() : string.Empty;
		if(string.IsNullOrEmpty(reqId)) {
			if(callback != null) { callback(false); }
			return;
		}

		_onRecovery = callback;
		ProtocolService.PaymentRecovery service = new ProtocolService.PaymentRecovery();
		service.request.checkId = reqId;
		service.request.receipt = plugin.GetRecipt();
		service.request.signedData = plugin.getSavedSignedData();
		service.request.signature = plugin.getSavedSignature();
		TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnReceivePaymentRecovery");
		TDProtocolManager.Request(service);
	}

	private void OnReceivePaymentRecovery(CommonProtocolEvent ev)
	{
		TDProtocolManager.RemoveProtocolListener(ProtocolId.PaymentRecovery, gameObject, "OnReceivePaymentRecovery");
		PurchasePlugin.instance.clearSavedData();
		RecoveryHandler callback = _onRecovery;
		_onRecovery = null;
		if(callback != null) { callback(true); }
	}

	/// <summary>
	/// Starts buying a product: asks the server for a check id, then opens the store.
	/// </summary>
	public void RequestPurchase(string productId, int price)
	{
		_productId = productId;
		_price = price;
		_checkId = string.Empty;

		ProtocolService.PaymentStart service = new ProtocolService.PaymentStart();
		service.request.productId = productId;
		service.request.price = price;
		service.onClosedStatusErrorDialog = "OnClosedStatusErrorDialog";
		service.messageReceiver = gameObject;
		TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnReceivePaymentStart");
		TDProtocolManager.Request(service);
	}

	private void OnReceivePaymentStart(CommonProtocolEvent ev)
	{
		TDProtocolManager.RemoveProtocolListener(ProtocolId.PaymentStart, gameObject, "OnReceivePaymentStart");
		ProtocolService.PaymentStart service = ev.protocolService as ProtocolService.PaymentStart;
		_checkId = service.response.checkId;

		PurchasePlugin plugin = PurchasePlugin.instance;
		if(plugin == null || !plugin.CanMakePurchase()) {
			SendCancel("store unavailable");
			return;
		}
		// Saved before the store opens: from here on a cut-off purchase is recovered at login.
		PlayerPrefs.SetString(ReqIdKey, _checkId);
		PlayerPrefs.Save();
		plugin.onTransactionStatePurchased = OnPurchased;
		plugin.onTransactionStateCancel = OnStoreCancel;
		plugin.onTransactionStateError = OnStoreCancel;
		plugin.RequestPurchase(_checkId, _productId, _price);
	}

	private void OnPurchased(string message)
	{
		_message = message;
		PurchasePlugin plugin = PurchasePlugin.instance;
		ProtocolService.PaymentComplete service = new ProtocolService.PaymentComplete();
		service.request.checkId = _checkId;
		service.request.receipt = plugin.GetRecipt();
		service.request.signedData = plugin.getSignedData();
		service.request.signature = plugin.getSignature();
		service.onClosedStatusErrorDialog = "OnClosedStatusErrorDialog";
		service.messageReceiver = gameObject;
		TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnReceivePaymentComplete");
		TDProtocolManager.Request(service);
	}

	private void OnReceivePaymentComplete(CommonProtocolEvent ev)
	{
		TDProtocolManager.RemoveProtocolListener(ProtocolId.PaymentComplete, gameObject, "OnReceivePaymentComplete");
		TDDataManager.instance.userData.SetPaymentCompleteResponse(ev.protocolService as ProtocolService.PaymentComplete);
		PurchasePlugin.instance.clearSavedData();
		if(onComplete != null) { onComplete(_message); }
	}

	private void OnStoreCancel(string message)
	{
		SendCancel(message);
	}

	private void SendCancel(string message)
	{
		_message = message;
		ProtocolService.PaymentCancel service = new ProtocolService.PaymentCancel();
		service.request.checkId = _checkId;
		service.request.saveMsg = message;
		service.onClosedStatusErrorDialog = "OnClosedStatusErrorDialog";
		service.messageReceiver = gameObject;
		TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnReceivePaymentCancel");
		TDProtocolManager.Request(service);
	}

	private void OnReceivePaymentCancel(CommonProtocolEvent ev)
	{
		TDProtocolManager.RemoveProtocolListener(ProtocolId.PaymentCancel, gameObject, "OnReceivePaymentCancel");
		if(PurchasePlugin.instance != null) { PurchasePlugin.instance.clearSavedData(); }
		if(onCancel != null) { onCancel(_message); }
	}

	/// <summary>
	/// A server status error dialog of a payment call was closed: the purchase stops there.
	/// </summary>
	private void OnClosedStatusErrorDialog()
	{
		foreach(ProtocolId id in new ProtocolId[] { ProtocolId.PaymentStart, ProtocolId.PaymentComplete, ProtocolId.PaymentCancel }) {
			TDProtocolManager.RemoveProtocolListener(id, gameObject, "OnReceive" + id);
		}
		if(onClosedStatusErrorDialog != null) { onClosedStatusErrorDialog(); }
	}
}
