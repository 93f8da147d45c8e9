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
		List<TweenPosition> tabs = new List<TweenPosition>();
		for (int i = 1; i <= 7; i++)
		{
			TweenPosition tab = go.transform.Find("_categoryMenu" + i + "Tween").GetComponent<TweenPosition>();
			GameObject category = Make("Category" + i, go.transform, typeof(UIButton), typeof(UIButtonMessage));
			tab.transform.parent = category.transform;
			Button(go, "Category" + i, "ShowCategoryMenu" + i);
			tabs.Add(tab);
		}
		Set(menu, "_tweends", tabs);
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
		Make("ReturnButton", go.transform, typeof(UIButton), typeof(UIButtonMessage));
		Button(go, "ReturnButton", "OnReturn");
		// The product list: a row of each product, a widget for each row.
		// The list and its grid are the scene's own objects, not placeholders: a row finds the shop menu
		// through its parents.
		Object.DestroyImmediate(go.transform.Find("_itemContainer").gameObject);
		TDUIGridContainer container = Make("_itemContainer", go.transform, o =>
		{
			TDUIGridContainer list = o.AddComponent<TDUIGridContainer>();
			Object.DestroyImmediate(list.grid.gameObject);
			list.grid = Make("grid", o.transform, typeof(TDUIGrid)).GetComponent<TDUIGrid>();
		}).GetComponent<TDUIGridContainer>();
		Set(menu, "_itemContainer", container);
		container.itemPrefab = ShopPrefab("ProductItem", typeof(TDUITableItem));
		container.itemWidgetPrefab = ShopPrefab("ProductItemsWidget", typeof(ProductItemsWidget), typeof(BoxCollider));
		container.poolNum = 8;
		// The orb list: a button for each product, which sends OnEnter.
		Object.DestroyImmediate(menu.orbPuchase.prefab);
		menu.orbPuchase.prefab = ShopPrefab("OrbButton", typeof(UIButtonMessage), typeof(UILabel));
		menu.orbPuchase.prefab.GetComponent<UIButtonMessage>().functionName = "OnEnter";
		Button(go, "orbPuchase/mask", "OnReturn", menu.orbPuchase.gameObject);
		// The confirm dialog, its result dialog, and the purchase dialog with its result dialog.
		// The result dialog is one like the confirm dialog beside it in the scene (the confirm dialog slides
		// out as it slides in); both send the user to the scene's orb list.
		ShopConfirmDialog confirm = go.transform.Find("_shopConfirmDialog").GetComponent<ShopConfirmDialog>();
		Object.DestroyImmediate(confirm.orbPuchase.gameObject);
		Object.DestroyImmediate(confirm.nextDialog.gameObject);
		confirm.orbPuchase = menu.orbPuchase;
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
		// So are the purchase dialog's result dialog and the orb list's result dialog (the orb list slides out as
		// it slides in).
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
		ShopHidden(menu.itemPurchaseMenu.gameObject);
		ShopHidden(menu.gachaPresentPanel.gameObject);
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
