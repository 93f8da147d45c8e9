/// <summary>
/// Shop confirm type.
/// </summary>
public enum ShopConfirmType {
	/// <summary>
	/// Implicit numbering gives BUY 1 through ERROR_RURU 6; the buttons at 98 to 100 sit well above
	/// them.
	/// </summary>
	NONE       = 0,
	
	BUY			,
	USE			,
	ERROR_ORB	,
	ERROR_FRIEND,
	ERROR_VM	,
	ERROR_RURU	,

	
	
	/**「次へ」ボタン*/
	NEXT = 98,
	
	/**結果表示(ダイアログを直接開く場合はこちらを使ってください。)*/
	RESULT = 99,
	
	/**戻るボタン*/
	RETURN = 100,
}
