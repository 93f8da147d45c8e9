// The card library's scene data: the library (S123_CardLibrary) and the card menu's catalog
// (S104_Card_Catalog), one screen.
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// The card library: a table of every card (a row shows it gotten, seen or unknown; a tap opens its detail in the
	/// detail panel, whose close button closes it), the sort panel (a row for each sort) and the filter panel (the
	/// gotten and seen boxes and a box for each attack type), each opened and closed by its buttons.
	/// </summary>
	static void LibraryScene(GameObject go)
	{
		UIRoot_S123_CardLibrary library = go.GetComponent<UIRoot_S123_CardLibrary>();
		TDUITableContainer container = Field<TDUITableContainer>(library, "_container");
		TableContainer(go, container, typeof(S123_LibraryListItemWidget), 20).AddComponent<BoxCollider>();
		// The detail's card and cost lie deeper than placeholders are made.
		S123_CardDetail detail = Field<S123_CardDetail>(library, "_detail");
		Remake(detail, "costNumber", typeof(BitmapNumber));
		Remake(detail, "card", typeof(S123_LibraryDetailCard));
		// A card's unit is set by the code that shows one; the scene holds none.
		Drop(detail.card, "unit");
		Group(library, "_detailRoot", "_detail");
		Button(go, "_detailRoot/CloseButton", "OnCloseDetail");
		// The sort panel: its rows (a tap on one's collider) send their sort to the scene (the code sets the owner; the
		// prefab holds none).
		Group(library, "_sortRoot", "_sortTable");
		GameObject sortRow = Prefab(go.name + "/SortRow", typeof(S123_SortListContent), typeof(UIButtonMessage), typeof(BoxCollider));
		sortRow.GetComponent<UIButtonMessage>().functionName = "OnTap";
		SetObject(sortRow.GetComponent<S123_SortListContent>(), "owner", null);
		SetObject(library, "_sortPrefab", sortRow);
		Button(go, "SortButton", "OnShowSort");
		// The sort button shows the current sort.
		Field<Component>(library, "_currentSortLabel").transform.parent = go.transform.Find("SortButton");
		Button(go, "_sortRoot/CloseButton", "OnHideSort");
		// The filter panel: every box reports a change to the scene.
		Group(library, "_filtersRoot", "_checkGotten", "_checkFound", "atktypeCheckboxsRoot");
		foreach (UICheckbox box in new[] { Field<UICheckbox>(library, "_checkGotten"), Field<UICheckbox>(library, "_checkFound") })
		{
			box.eventReceiver = go;
			box.functionName = "OnActivateFilters";
		}
		SetObject(library, "atktypeCheckboxsPrefab", Prefab(go.name + "/AtkTypeCheckbox", typeof(S104_UICheckbox)));
		Button(go, "FilterButton", "OnShowFilters");
		Button(go, "_filtersRoot/CloseButton", "OnHideFilters");
		Button(go, "ReturnButton", "OnReturn");
	}
}
