// The Player's levels of the shop screens (S105_*): the scene data that their scripts count on.
using System.Collections.Generic;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// The shop (S105_ShopMenu): the menu's purchase cards, the category tabs, the product list (a grid
	/// of ProductItemsWidget rows), the orb list, and the dialogs, which wait hidden until they slide in.
	/// </summary>
	static void ShopScene(GameObject go)
	{
		S105_ShopMenu menu = go.GetComponent<S105_ShopMenu>();
		ShopTabs(go, menu, 7);
		foreach (PurchaseType type in new[] { PurchaseType.ORB, PurchaseType.ITEM, PurchaseType.STAMINA_HEAL })
		{
			Make(type + "Button", go.transform.Find("_obj_MenuList"), o =>
			{
				S105_ShopMenuButton button = o.AddComponent<S105_ShopMenuButton>();
				button.type = type;
				Object.DestroyImmediate(button.target);
				button.target = go;
			});
		}
		Button(go, "_firstShopDialog", "OnFrstDialogReturn");
		// The item icon, which opens the exchange, stands in the icon grid.
		S102_NotifyIcon itemsIcon = Field<S102_NotifyIcon>(menu, "_possessedItemsIcon");
		itemsIcon.type = S120_NotifyType.POSSESSEDITEM;
		itemsIcon.transform.parent = go.transform.Find("_viewIcon");
		// The product list: a row of each product, a widget for each row.
		ShopGrid(go, menu, ShopPrefab("ProductItem", typeof(TDUITableItem)), ShopPrefab("ProductItemsWidget", typeof(ProductItemsWidget), typeof(BoxCollider)));
		// The orb list: a button for each product, which sends OnEnter.
		Object.DestroyImmediate(menu.orbPuchase.prefab);
		menu.orbPuchase.prefab = ShopPrefab("OrbButton", typeof(UIButtonMessage), typeof(UILabel));
		menu.orbPuchase.prefab.GetComponent<UIButtonMessage>().functionName = "OnEnter";
		Button(go, "orbPuchase/mask", "OnReturn", menu.orbPuchase.gameObject);
		// The confirm dialog with its result dialog, both sending the user to the orb list; the purchase dialog
		// with its result dialog.
		ShopConfirm(go, menu.orbPuchase);
		// Each result dialog is one like the dialog beside it in the scene (the orb list's: the orb list slides out
		// as it slides in).
		Object.DestroyImmediate(menu.purchaseDialog.nextDialog.gameObject);
		Object.DestroyImmediate(menu.orbPuchase.dialog.nextDialog.gameObject);
		menu.purchaseDialog.nextDialog = Object.Instantiate(menu.purchaseDialog) as S105_PurchaseDialog;
		menu.purchaseDialog.nextDialog.name = "purchaseResultDialog";
		menu.purchaseDialog.nextDialog.transform.parent = go.transform;
		menu.orbPuchase.dialog.transform.parent = go.transform;
		foreach (S105_PurchaseDialog dialog in new[] { menu.purchaseDialog, menu.purchaseDialog.nextDialog, menu.orbPuchase.dialog })
		{
			foreach (string button in new[] { "yesButton/OnYes", "noButton/OnNo", "okButton/OnOk" })
			{
				string[] parts = button.Split('/');
				Button(dialog.gameObject, parts[0], parts[1]);
			}
			ShopHidden(dialog.gameObject);
		}
		ShopHidden(menu.orbPuchase.gameObject);
		// The skill purchase list (S105_ItemPurchaseMenu): a table of the skill books, each row (its skill icon with its
		// stars) taking a tap on its box; a row chosen opens the shop's purchase dialog, with the book's skill icon.
		GameObject row = TableContainer(go, menu.itemPurchaseMenu.container, typeof(S105_TableItemWidget), 10);
		row.AddComponent<BoxCollider>();
		Stars(row.GetComponent<S105_TableItemWidget>().skillIcon, go.name + "/Row");
		ReplaceField(menu.itemPurchaseMenu, "dialog", menu.purchaseDialog);
		Stars(menu.purchaseDialog.icon);
		ShopHidden(menu.itemPurchaseMenu.gameObject);
		// The panel that plays as the shop opens holds its level's presents (S105_ShopPresentResult): its window
		// lists each present (a S105_GachaPresentContent row, its skill icon with its grade stars) and its reward
		// button takes them.
		GameObject presents = menu.gachaPresentPanel.gameObject;
		S105_ShopPresentWindow window = Field<S105_ShopPresentWindow>(presents.AddComponent<S105_ShopPresentResult>(), "gachaPresentWindow");
		GameObject content = ShopPrefab("ShopPresentContent", o => Stars(Field<RewardIcons>(o.AddComponent<S105_GachaPresentContent>(), "_rewardIcon").skillIcon));
		ReplaceField(window, "presentContentPrefab", content.GetComponent<S105_GachaPresentContent>());
		Button(window.gameObject, "rewardButton", "OnTapButton", window.gameObject);
		ShopHidden(go, presents);
	}

	/// <summary>
	/// The exchange (S105_PossessedItems), from my page's or the shop's item icon: its four category tabs, the
	/// held items' list (a grid of PossessedItemsWidget rows), the use dialog with its result dialog, hidden
	/// until they slide in, and the item selector of the use items' tab; the return button goes back to the
	/// screen the user came from.
	/// </summary>
	static void PossessedItemsScene(GameObject go)
	{
		S105_PossessedItems items = go.GetComponent<S105_PossessedItems>();
		ShopTabs(go, items, 4);
		ShopGrid(go, items, ShopPrefab("PossessedItem", typeof(PossessedItems)), ShopPrefab("PossessedItemsWidget", typeof(PossessedItemsWidget), typeof(BoxCollider)));
		ShopConfirm(go, null);
		// The use items' tab slides in the item selector: a table of the user's items, each row (its skill icon with
		// its stars) reporting its tap to the selector.
		S105_ItemSelector selector = Field<S105_ItemSelector>(items, "itemSelector");
		S105_ItemSkillListContent row = TableContainer(go, selector.container, typeof(S105_ItemSkillListContent), 10).GetComponent<S105_ItemSkillListContent>();
		row.gameObject.AddComponent<UIButtonMessage>().functionName = "OnTap";
		SetObject(row, "owner", null);
		Stars(row.skillIcon, go.name + "/Row");
	}

	/// <summary>
	/// The category tabs of a shop screen: a button for each (Category1...), holding its tab's tween, that sends
	/// ShowCategoryMenu1...; and the screen's return button, which sends OnReturn.
	/// </summary>
	static void ShopTabs(GameObject go, Component script, int count)
	{
		List<TweenPosition> tabs = new List<TweenPosition>();
		for (int i = 1; i <= count; i++)
		{
			TweenPosition tab = go.transform.Find("_categoryMenu" + i + "Tween").GetComponent<TweenPosition>();
			GameObject category = Make("Category" + i, go.transform, typeof(UIButton), typeof(UIButtonMessage));
			tab.transform.parent = category.transform;
			Button(go, "Category" + i, "ShowCategoryMenu" + i);
			tabs.Add(tab);
		}
		Set(script, "_tweends", tabs);
		Make("ReturnButton", go.transform, typeof(UIButton), typeof(UIButtonMessage));
		Button(go, "ReturnButton", "OnReturn");
	}

	/// <summary>
	/// The item list of a shop screen (_itemContainer): a row of each item, a widget for each row. The list and
	/// its grid are the scene's own objects, not placeholders: a row finds the screen through its parents.
	/// </summary>
	static void ShopGrid(GameObject go, Component script, GameObject item, GameObject widget)
	{
		Object.DestroyImmediate(go.transform.Find("_itemContainer").gameObject);
		TDUIGridContainer container = Make("_itemContainer", go.transform, o =>
		{
			TDUIGridContainer list = o.AddComponent<TDUIGridContainer>();
			Object.DestroyImmediate(list.grid.gameObject);
			list.grid = Make("grid", o.transform, typeof(TDUIGrid)).GetComponent<TDUIGrid>();
		}).GetComponent<TDUIGridContainer>();
		Set(script, "_itemContainer", container);
		container.itemPrefab = item;
		container.itemWidgetPrefab = widget;
		container.poolNum = 8;
	}

	/// <summary>
	/// The confirm dialog of a shop screen (_shopConfirmDialog) and its result dialog, one like it beside it in the
	/// scene (the confirm dialog slides out as it slides in); both send the user to the screen's orb list, if any.
	/// </summary>
	static void ShopConfirm(GameObject go, S105_OrbPurchase orbPurchase)
	{
		ShopConfirmDialog confirm = go.transform.Find("_shopConfirmDialog").GetComponent<ShopConfirmDialog>();
		Object.DestroyImmediate(confirm.orbPuchase.gameObject);
		Object.DestroyImmediate(confirm.nextDialog.gameObject);
		confirm.orbPuchase = orbPurchase;
		confirm.nextDialog = Object.Instantiate(confirm) as ShopConfirmDialog;
		confirm.nextDialog.name = "_shopResultDialog";
		confirm.nextDialog.transform.parent = go.transform;
		foreach (ShopConfirmDialog dialog in new[] { confirm, confirm.nextDialog })
		{
			foreach (string button in new[] { "_buyButton/OnBuy", "_useButton/OnUse", "_errorButton/OnErro", "_noButton/OnNo", "_orbButton/OnBuyOrb" })
			{
				string[] parts = button.Split('/');
				Button(dialog.gameObject, parts[0], parts[1]);
			}
			ShopHidden(dialog.gameObject);
		}
	}

	/// <summary>
	/// A part of the scene that its scene holds hidden until a script shows it: it stays hidden when the
	/// scene manager shows the scene.
	/// </summary>
	static void ShopHidden(GameObject part)
	{
		part.AddComponent<ShopHiddenAtStart>();
	}

	/// <summary>
	/// The same for a part whose own scripts must not start while it is hidden (they read what the scene sets
	/// before it shows): the scene object hides it as it is shown, before the part's scripts are enabled.
	/// </summary>
	static void ShopHidden(GameObject scene, GameObject part)
	{
		scene.AddComponent<ShopHiddenAtStart>().part = part;
	}

	class ShopHiddenAtStart : MonoBehaviour
	{
		[System.NonSerialized] public GameObject part;
		bool _shown;

		void OnEnable()
		{
			if (!_shown)
			{
				_shown = true;
				(part ?? gameObject).SetActive(false);
			}
		}
	}

	static readonly Dictionary<string, GameObject> _shopPrefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// A prefab of the scene's data, made once: an object holding those components, kept out of the scenes
	/// under a hidden holder, so that nothing of it runs until it is instantiated.
	/// </summary>
	static GameObject ShopPrefab(string name, params System.Type[] components)
	{
		GameObject prefab;
		if (!_shopPrefabs.TryGetValue(name, out prefab))
		{
			if (_shopPrefabHolder == null)
			{
				_shopPrefabHolder = new GameObject("Prefabs");
				_shopPrefabHolder.SetActive(false);
				Object.DontDestroyOnLoad(_shopPrefabHolder);
			}
			prefab = Make(name, _shopPrefabHolder.transform, components);
			_shopPrefabs[name] = prefab;
		}
		return prefab;
	}

	static GameObject _shopPrefabHolder;
}
