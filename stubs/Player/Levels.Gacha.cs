// The Player's levels, continued: the gacha (S105_Gacha), its menu of draws, the confirm panel, the draw's
// animation and the result's card list.
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// The gacha (S105_GachaMenu): a menu button (S105_GachaMenuButton) and a card pack for each draw, made
	/// from their prefabs; a button's "Button" slides in the confirm panel, its "DetailButton" the detail.
	/// The confirm panel, the detail and the draw's animations wait hidden beside the scene.
	/// </summary>
	static void GachaScene(GameObject go)
	{
		S105_GachaMenu menu = go.GetComponent<S105_GachaMenu>();
		// The menu's list: its table in the draggable panel, in the menu panel.
		menu.menuDraggablePanel.transform.parent = menu.menuPanel.transform;
		menu.menuButtonsTable.transform.parent = menu.menuDraggablePanel.transform;
		menu.gachaCardPackButtonsTable.transform.parent = menu.gachaFooter.transform;
		menu.gachaCardPackButtonsTable.gameObject.AddComponent<UIGrid>();
		Object.DestroyImmediate(menu.menuItemPrefab);
		menu.menuItemPrefab = ShopPrefab("GachaMenuButton", o =>
		{
			S105_GachaMenuButton button = o.AddComponent<S105_GachaMenuButton>();
			// The menu sets the panels a button opens; the pack fields of the button are not the scene's.
			foreach (string field in new[] { "target", "targetDetail", "gachaCardPackButtonsTable" })
			{
				Drop(button, field);
			}
			Object.DestroyImmediate(button.gachaCardPackButtonPrefab);
			Object.DestroyImmediate(button.gachaCardPackButtonTarget);
			foreach (string name in new[] { "_execButton/Button", "_detailButton/DetailButton" })
			{
				string[] parts = name.Split('/');
				GameObject child = Make(parts[1], o.transform, typeof(UIButton), typeof(TDButtonPlayAnimation), typeof(BoxCollider));
				TDButtonPlayAnimation play = child.GetComponent<TDButtonPlayAnimation>();
				Drop(play, "target");
				GachaPart(play, "eventReceiver", o);
				play.callWhenFinished = "OnFinish";
				Replace(button, parts[0], child.GetComponent<UIButton>());
			}
		});
		Object.DestroyImmediate(menu.gachaCardPackButtonPrefab);
		menu.gachaCardPackButtonPrefab = ShopPrefab("GachaCardPackButton", typeof(S105_GachaCardPackButton));
		// The confirm panel: its buttons send OnEnter with themselves; the return button slides it out.
		S105_GachaConfirm confirm = menu.confirm;
		confirm.gachaFooter = menu.gachaFooter.gameObject;
		foreach (UIButton button in new[] { confirm.enterButton, confirm.enter10Button, confirm.stepButton })
		{
			Button(confirm.gameObject, button.name, "OnEnter", confirm.gameObject);
		}
		Button(confirm.gameObject, confirm.orbPurchaseButton.name, "OnTapOrbPurchase", confirm.gameObject);
		GameObject returnButton = confirm.returnButton.gameObject;
		TDButtonPlayAnimation back = returnButton.AddComponent<TDButtonPlayAnimation>();
		GachaPart(back, "target", confirm.animation);
		GachaPart(back, "eventReceiver", returnButton);
		back.callWhenFinished = "OnFinishReturn";
		back.playDirection = AnimationOrTween.Direction.Forward;
		GachaPart(returnButton.AddComponent<S105_GachaConfirmReturnButton>(), "gachaFooter", confirm.gachaFooter);
		menu.presentDetail.gachaFooter = confirm.gachaFooter;
		// The draw's animations stand beside the confirm panel, which slides out as they play.
		foreach (S105_Animation_Gacha anim in new[] { confirm.onceAnimation, confirm.tenAnimation })
		{
			anim.transform.parent = go.transform;
			// Its clip "gatya" is its own Animation's, which calls AnimEventEnd at its end.
			GachaPart(anim, "anim", anim.gameObject.AddComponent<Animation>());
			ShopHidden(go, anim.gameObject);
		}
		ShopHidden(go, confirm.gameObject);
		ShopHidden(go, menu.presentDetail.gameObject);
		GachaCardResult(go, menu);
	}

	/// <summary>
	/// The draw's result (S105_GachaCardResult), one for both animations, beside the scene: its card list
	/// (S104_CardSelector, with its list, draggable panel, card detail and sort entries) is the panel that slides
	/// in at the draw's end (result10Panel), as the gacha's menu panel, its main window, slides out (gachaPanel).
	/// The list's return button slides it out and the menu back.
	/// </summary>
	static void GachaCardResult(GameObject go, S105_GachaMenu menu)
	{
		S105_Animation_Gacha once = menu.confirm.onceAnimation;
		S105_Animation_Gacha ten = menu.confirm.tenAnimation;
		S105_GachaCardResult result = once.result;
		result.transform.parent = go.transform;
		result.name = "GachaCardResult";
		GachaPart(result, "animOnceGacha", once);
		GachaPart(result, "animTenGacha", ten);
		GachaPart(result, "menuRoot", menu);
		Animation mainWindow = menu.menuPanel.gameObject.AddComponent<Animation>();
		ReplaceField(result, "cardMainWindow", mainWindow);
		Animation list = Make("CardSelector", result.transform, typeof(Animation), typeof(S104_CardSelector)).GetComponent<Animation>();
		ReplaceField(result, "cardSelector", list);
		GachaCardList(go, list).gachaFooter = menu.gachaFooter.gameObject;
		foreach (S105_Animation_Gacha anim in new[] { once, ten })
		{
			if (anim.result != result)
			{
				GachaPart(anim, "result", result);
			}
			GachaPart(anim, "gachaPanel", mainWindow);
			GachaPart(anim, "result10Panel", list);
		}
		// The presents of a draw slide in beside the scene.
		Animation presents = once.gachaPresentPanel;
		presents.transform.parent = go.transform;
		GachaPart(ten, "gachaPresentPanel", presents);
		ShopHidden(go, presents.gameObject);
		ShopHidden(go, list.gameObject);
	}

	/// <summary>
	/// The orb list as a scene of its own (S105_Shop_Orb): a button for each pack, which sends OnEnter; its mask,
	/// as the shop's orb list's, sends OnReturn, back to the screen it came from.
	/// </summary>
	static void ShopOrbScene(GameObject go)
	{
		S105_Shop_Orb orb = go.GetComponent<S105_Shop_Orb>();
		Object.DestroyImmediate(orb.prefab);
		orb.prefab = ShopPrefab("OrbButton", typeof(UIButtonMessage), typeof(UILabel));
		orb.prefab.GetComponent<UIButtonMessage>().functionName = "OnEnter";
		ShopHidden(orb.dialog.gameObject);
		Button(go, "mask", "OnReturn");
	}

	/// <summary>
	/// Sets a field of the scene's data to that object, in place of the placeholder made for it.
	/// </summary>
	static void GachaPart(Component script, string field, Object value)
	{
		Object old = (Object)script.GetType().GetField(field).GetValue(script);
		Component component = old as Component;
		GameObject placeholder = component != null ? component.gameObject : old as GameObject;
		if (placeholder != null && placeholder != value && placeholder != script.gameObject && placeholder.transform.parent == script.transform)
		{
			Object.DestroyImmediate(placeholder);
		}
		Set(script, field, value);
	}

	/// <summary>
	/// A draw's card list (S104_CardSelector): its table of the drawn cards (rows of cards without units) in a draggable panel, its card detail
	/// (with the detail's cost digits and card whole), its sort entries; its return button slides it out.
	/// </summary>
	static S104_CardSelector GachaCardList(GameObject go, Animation list)
	{
		S104_CardSelector selector = list.GetComponent<S104_CardSelector>();
		S104_CardDetail detail = selector.GetComponentInChildren<S104_CardDetail>() ?? Make("CardDetail", list.transform, typeof(S104_CardDetail)).GetComponent<S104_CardDetail>();
		Remake(detail, "costNumber", typeof(BitmapNumber));
		Remake(detail, "card", typeof(UICard));
		S104_UIDraggablePanel panel = Make("DraggablePanel", list.transform, typeof(UIPanel), typeof(S104_UIDraggablePanel)).GetComponent<S104_UIDraggablePanel>();
		TDUITableContainer container = selector.container;
		ReplaceField(container, "drag", panel);
		container.table.transform.parent = panel.transform;
		ReplaceField(panel, "table", container.table);
		ReplaceField(panel, "detail", detail);
		ReplaceField(panel, "container", container);
		// A row's card shows the card's picture; its unit is the battle's, which no prefab holds.
		Drop(TableContainer(go, container, typeof(S104_TableItemWidget), 10).GetComponent<S104_TableItemWidget>().card, "unit");
		Object.DestroyImmediate(selector.sortPrefab);
		selector.sortPrefab = ShopPrefab("SortListContent", typeof(S104_SortListContent), typeof(UIButtonMessage));
		selector.sortPrefab.GetComponent<UIButtonMessage>().functionName = "OnTap";
		Button(list.gameObject, "ReturnButton", "OnReturn", list.gameObject);
		return selector;
	}

	static GameObject ShopPrefab(string name, System.Action<GameObject> setup)
	{
		bool made = _shopPrefabs.ContainsKey(name);
		GameObject prefab = ShopPrefab(name);
		if (!made)
		{
			setup(prefab);
		}
		return prefab;
	}
}
