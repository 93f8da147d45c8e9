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

	/// <summary>
	/// The news (S102_NewArrival): its two tabs, one checked at a time, each showing its list; a row (its banner,
	/// which opens the event's link, and the row, which reports its tap) opens the detail, whose parts stand in the
	/// detail panel, hidden until shown, with its close button; the back button returns to my page.
	/// </summary>
	static void NewsScene(GameObject go)
	{
		S102_NewArrival news = go.GetComponent<S102_NewArrival>();
		foreach (UICheckbox tab in new[] { news.tabEvent, news.tabManagement })
		{
			tab.gameObject.AddComponent<BoxCollider>();
			tab.radioButtonRoot = go.transform;
			Button(go, tab.name, tab == news.tabEvent ? "OnShowEvent" : "OnShowManagement");
		}
		news.tabManagement.startsChecked = false;
		Object.DestroyImmediate(news.prefab_event);
		news.prefab_event = ShopPrefab("NewsEvent", o =>
		{
			o.AddComponent<BoxCollider>();
			o.AddComponent<UIButtonMessage>().functionName = "OnTap";
			S102_EventListItem item = o.AddComponent<S102_EventListItem>();
			Drop(item, "target");
			GameObject banner = Make("banner", o.transform, typeof(BoxCollider), typeof(UIButtonMessage));
			banner.GetComponent<UIButtonMessage>().functionName = "OnTapBanner";
			banner.GetComponent<UIButtonMessage>().target = o;
			item.texture.transform.parent = banner.transform;
		});
		foreach (Component part in new Component[] { news.detailLink, news.detailSubTitle, news.detailLabelDragPanel, news.detailDummyLabel })
		{
			part.transform.parent = news.detailPanel.transform;
		}
		news.detailLabel.transform.parent = news.detailLabelDragPanel.transform;
		Button(go, "detailPanel/CloseButton", "OnTapClose");
		Hidden(news.detailPanel.gameObject);
		Button(go, "BackButton", "OnTapReturnMyPage");
	}
}
