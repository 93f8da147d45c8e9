using UnityEngine;

/// <summary>
/// Singleton that keeps purchase callbacks; its purchase calls only record values, and the device
/// is never contacted.
/// </summary>
public class PurchasePlugin : MonoBehaviour
{
	#region delegate
	public delegate void OnTransactionStateCancel(string message);
	public delegate void OnTransactionStateError(string message);
	public delegate void OnTransactionStatePurchased(string message);
	public delegate void OnTransactionStatePurchasing(string message);
	#endregion

	/// <summary>
	/// Set by RequestPurchase and read nowhere in the shown code.
	/// </summary>
	private string _productId = string.Empty;
	private int _paymentPrice = 0;

	#region	instance

	private static PurchasePlugin _instance = null;
	public static PurchasePlugin instance {
		get {
			return _instance;
		}
	}

	#endregion

	public OnTransactionStatePurchasing onTransactionStatePurchasing = null;
	public OnTransactionStatePurchased onTransactionStatePurchased = null;
	public OnTransactionStateCancel onTransactionStateCancel = null;
	public OnTransactionStateError onTransactionStateError = null;

	/// <summary>
	/// Returns null, so nothing can reach a Java purchase class through it.
	/// </summary>
	private AndroidJavaClass createPurchasePlugin() {
		return null;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake ()
	{
		// Only the first instance is kept alive across scene loads; a later duplicate removes this
		// component and leaves its GameObject in place.
		if (instance == null) {
			_instance = this;
			DontDestroyOnLoad (this);
		} else {
			Destroy (this);
		}
	}

	/// <summary>
	/// Determines whether this instance can make purchase.
	/// </summary>
	/// <returns>The make purchase.</returns>
	public bool CanMakePurchase ()
	{
		// Always true, with no check of the device or store.
		return true;
	}

	/// <summary>
	/// Requests the purchase.
	/// </summary>
	/// <param name="reqId">Req identifier.</param>
	/// <param name="productId">Product identifier.</param>
	/// <param name="price">Price.</param>
	public void RequestPurchase (string reqId, string productId, int price)
	{
		Debug.Log ("PuchasePlugin RequestPurchase");
		_productId = productId;
		_paymentPrice = price;
	}

	/// <summary>
	/// Gets the signed data.
	/// </summary>
	/// <returns>The signed data.</returns>
	public string getSignedData(){
		return string.Empty;
	}

	/// <summary>
	/// Gets the signature.
	/// </summary>
	/// <returns>The signature.</returns>
	public string getSignature(){
		return string.Empty;
	}

	/// <summary>
	/// Gets the req identifier.
	/// </summary>
	/// <returns>The req identifier.</returns>
	public string GetReqId(){
		// Reads the stored request id, which comes back empty when the key was never written or
		// was cleared.
		return PlayerPrefs.GetString ("REQ_ID");
	}

	/// <summary>
	/// Gets the recipt.
	/// </summary>
	/// <returns>The recipt.</returns>
	public string GetRecipt(){
		return string.Empty;
	}

	/// <summary>
	/// _s the on transaction state purchasing.
	/// </summary>
	/// <param name="message">Message.</param>
	private void _OnTransactionStatePurchasing (string message)
	{
		Debug.Log ("PuchasePlugin TransactionStatePurchasing");
		if (onTransactionStatePurchasing != null) {
			onTransactionStatePurchasing (message);
		}
	}

	/// <summary>
	/// _s the on transaction state purchased.
	/// </summary>
	/// <param name="message">Message.</param>
	private void _OnTransactionStatePurchased (string message)
	{
		Debug.Log ("PuchasePlugin TransactionStatePurchased");
		if (onTransactionStatePurchased != null) {
			onTransactionStatePurchased (message);
		}
	}

	/// <summary>
	/// _s the on transaction state cancel.
	/// </summary>
	/// <param name="message">Message.</param>
	private void _OnTransactionStateCancel (string message)
	{
		Debug.Log ("PuchasePlugin TransactionStateCancel");
		if (onTransactionStateCancel != null) {
			onTransactionStateCancel (message);
		}
	}

	/// <summary>
	/// _s the on transaction state error.
	/// </summary>
	/// <param name="message">Message.</param>
	private void _OnTransactionStateError (string message)
	{
		Debug.Log ("PuchasePlugin _OnTransactionStateError");
		if (onTransactionStateError != null) {
			onTransactionStateError (message);
		}
	}

	/// <summary>
	/// Forces the fail.
	/// </summary>
	/// <param name="force">If set to <c>true</c> force.</param>
	public void ForceFail(bool force){
	}

	/// <summary>
	/// Gets the saved signed data.
	/// </summary>
	/// <returns>The saved signed data.</returns>
	public string getSavedSignedData(){
		return string.Empty;
	}

	/// <summary>
	/// Gets the saved signature.
	/// </summary>
	/// <returns>The saved signature.</returns>
	public string getSavedSignature(){
		return string.Empty;
	}

	/// <summary>
	/// Clears the saved data.
	/// </summary>
	public void clearSavedData(){
		// Deletes the stored request id only when it exists, so a second call does nothing.
		if (PlayerPrefs.HasKey ("REQ_ID")) {
			PlayerPrefs.DeleteKey ("REQ_ID");
		}
	}

	/// <summary>
	/// _ signed data.
	/// </summary>
	private class _SignedData{
		public object nonce;
		public _OrderData[] orders;
	}

	/// <summary>
	/// _ order data.
	/// </summary>
	private class _OrderData{
		public string notificationId;
		public string orderId;
		public string productId;
		public string packageName;
		public object purchaseTime;
		public string purchaseToken;
	}
}
