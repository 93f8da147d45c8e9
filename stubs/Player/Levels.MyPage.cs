// The Player's levels, continued: the scene data of my page (S102) beyond its icons and buttons.
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// My page's dialogs, closed until shown: the purchase dialogs; the friend dialog (the page holds no friend list).
	/// </summary>
	static void MyPageDialogs(GameObject go)
	{
		UIRoot_S102_MyPage page = go.GetComponent<UIRoot_S102_MyPage>();
		PurchaseDialogs(go, page);
		FriendDialogs(go, Field<S124_Friend_Dialog>(page, "_friendDialog"), null);
	}

	/// <summary>
	/// The purchase dialog and the one it hands on to (each hands on to the other) show when asked: they stand
	/// inactive beside the scene; their buttons send to them.
	/// </summary>
	static void PurchaseDialogs(GameObject go, Component owner)
	{
		S105_PurchaseDialog purchase = Field<S105_PurchaseDialog>(owner, "_purchaseDialog");
		S105_PurchaseDialog purchaseSub = Field<S105_PurchaseDialog>(owner, "_purchaseDialogSub");
		SetPart(purchase, "nextDialog", purchaseSub);
		SetPart(purchaseSub, "nextDialog", purchase);
		foreach (S105_PurchaseDialog dialog in new[] { purchase, purchaseSub })
		{
			Button(dialog.gameObject, "yesButton", "OnYes");
			Button(dialog.gameObject, "noButton", "OnNo");
			Button(dialog.gameObject, "okButton", "OnOk");
			Outside(go, dialog.gameObject);
		}
	}
}
