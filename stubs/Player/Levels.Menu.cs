// The Player's levels, continued: the scene data of the menu (S120) and its side screens: items (S122),
// option (S126), help (S127), incentive and event code (S130, S131), country (S132), name (S133) and the app
// campaigns (S134).
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// The buttons' panel slides in and out; each entry button reports its tap to the menu and shows its key.
	/// </summary>
	static void MenuScene(GameObject go)
	{
		Set(go.GetComponent<UIRoot_S120_Menu>(), "_animations", new[] { go.transform.Find("_buttonsTable").gameObject.AddComponent<Animation>() });
		Button(go, "BackButton", "OnReturn");
		GameObject button = go.transform.Find("_buttonPrefab").gameObject;
		S120_Button menuButton = button.AddComponent<S120_Button>();
		button.AddComponent<UIButtonMessage>().functionName = "OnTap";
		menuButton.localize.gameObject.AddComponent<UILabel>();
	}

	/// <summary>
	/// The item list's rows, its filters and its back button.
	/// </summary>
	static void ItemScene(GameObject go)
	{
		S122_ItemSector sector = go.GetComponent<S122_ItemList>().itemSelector;
		TableContainer(go, sector.container, typeof(S122_TableItemWidget), 10);
		ItemFilters(sector);
		Button(go, "itemSelector/BackButton", "OnReturn", sector.gameObject);
	}

	/// <summary>
	/// An item list's filters: its attack type checkboxes (made from their prefab) and its element checkboxes
	/// tell the list when they change (OnChangeFilterOrSort).
	/// </summary>
	static void ItemFilters(Component list)
	{
		Field<GameObject>(list, "atktypeCheckboxsPrefab").AddComponent<S104_UICheckbox>().functionName = "OnChangeFilterOrSort";
		foreach (string field in new[] { "fireCheckBox", "waterCheckBox", "windCheckBox", "normalCheckBox", "healerCheckBox" })
		{
			UICheckbox checkbox = Field<UICheckbox>(list, field);
			checkbox.eventReceiver = list.gameObject;
			checkbox.functionName = "OnChangeFilterOrSort";
		}
	}

	/// <summary>
	/// The sliders tell the option screen when they are moved. The screen is an NGUI root of the screen's height in
	/// front of the UI camera; each slider takes touches on its box, 400 wide (x 280 to 680 on the screen) and 40 high:
	/// the sound's at y 440, the BGM's at 320, the voice's at 200.
	/// </summary>
	static void OptionScene(GameObject go)
	{
		go.transform.localScale = Vector3.one * (2f / Screen.height);
		go.transform.localPosition = new Vector3(0f, 0f, 5f);
		float y = 120f;
		foreach (string slider in new[] { "_sound_slider", "_bgm_slider", "_voice_slider" })
		{
			go.transform.Find(slider).GetComponent<UISlider>().eventReceiver = go;
			go.transform.Find(slider).localPosition = new Vector3(0f, y, 0f);
			go.transform.Find(slider).gameObject.AddComponent<BoxCollider>().size = new Vector3(400f, 40f, 1f);
			y -= 120f;
		}
	}

	/// <summary>
	/// Each panel holds its list (or text) and header; the rows report their taps to the help screen.
	/// </summary>
	static void HelpScene(GameObject go)
	{
		S127_Help help = go.GetComponent<S127_Help>();
		help.MainCategoryTable.transform.parent = help.MainCategoryRoot.transform;
		help.SubCategoryTable.transform.parent = help.SubCategoryRoot.transform;
		help.SubHeader.transform.parent = help.SubCategoryRoot.transform;
		help.Description.transform.parent = help.DescriptionRoot.transform;
		help.DescriptionHeader.transform.parent = help.DescriptionRoot.transform;
		help.FAQTable.transform.parent = help.FAQRoot.transform;
		help.FAQFooter.transform.parent = help.FAQRoot.transform;
		Set(help, "_animations", new[] { go.transform.Find("Window").GetComponent<Animation>() });
		help.MainCategoryPrefab.AddComponent<S127_HelpListItem>();
		help.MainCategoryPrefab.AddComponent<UIButtonMessage>().functionName = "OnTapItem";
		help.SubCategoryPrefab.AddComponent<S127_HelpListItem>();
		help.SubCategoryPrefab.AddComponent<UIButtonMessage>().functionName = "OnTapItem";
		help.FAQPrefab.AddComponent<S127_FAQListItem>();
		help.FAQPrefab.AddComponent<UIButtonMessage>().functionName = "OnTapItem";
		Button(go, "BackButton", "OnTapBack");
		Button(go, "FAQButton", "OnTapSupport");
	}

	/// <summary>
	/// The code dialog's buttons send to the dialog.
	/// </summary>
	static void CodeDialog(GameObject go, Component dialog)
	{
		Button(go, "dialog/OkButton", "OnOK", dialog.gameObject);
		Button(go, "dialog/CancelButton", "OnNG", dialog.gameObject);
	}

	/// <summary>
	/// As on the account screen: the carousel stands turned by 15 degrees; its arrows turn it.
	/// </summary>
	static void CountryScene(GameObject go)
	{
		GameObject panel = go.transform.Find("_selectAffilliation").gameObject;
		panel.transform.Find("_charactersRoot").localEulerAngles = new Vector3(0, 15, 0);
		CarouselNavi(panel.GetComponent<SelectAffiliationPanel>());
		Button(go, "_selectAffilliation/_btnSelect", "OnTapSelectAffilliation");
		Button(go, "_selectAffilliation/_btnChangeL", "OnTapChangeLeftAffilliation", panel);
		Button(go, "_selectAffilliation/_btnChangeR", "OnTapChangeRightAffilliation", panel);
		Button(go, "_selectAffilliation/_btnBack", "OnTapBack");
	}

	/// <summary>
	/// The name is typed into the input whose label the screen reads.
	/// </summary>
	static void ChangeNameScene(GameObject go)
	{
		UILabel label = go.transform.Find("_inputLabel").GetComponent<UILabel>();
		label.gameObject.AddComponent<UIInput>().label = label;
		Button(go, "_changeButton", "OnClickSetName");
		Button(go, "_returnButton", "OnClickReturn");
	}

	/// <summary>
	/// The campaigns' list: each row (named after its banner) has its two buttons, which report to the row.
	/// </summary>
	static void AppserialScene(GameObject go)
	{
		TDUITableContainer container = go.GetComponent<S134_Appserial>().container;
		GameObject row = TableContainer(go, container, typeof(S134_AppserialItemWidget), 5);
		UnityEngine.Object.DestroyImmediate(container.itemPrefab.GetComponent<TDUITableItem>());
		container.itemPrefab.AddComponent<S134_AppserialItem>();
		Button(row, "_leftButton", "OnTapLeftButton");
		Button(row, "_rightButton", "OnTapRightButton");
	}
}
