// The Player's levels, continued: the scene data of the friend screens (S106 requests, S124 friends), the
// present box (S109), the beginner's missions (S501) and the collaboration screens (S204).
using System;
using System.Reflection;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// An object that the level holds beside its scene object (the scene manager switches on everything
	/// under the scene object, not these), inactive; it goes with the scene object.
	/// </summary>
	static void Outside(GameObject scene, GameObject obj)
	{
		obj.transform.parent = null;
		obj.SetActive(false);
		LevelParts parts = scene.GetComponent<LevelParts>() ?? scene.AddComponent<LevelParts>();
		parts.parts.Add(obj);
	}

	/// <summary>
	/// Puts value in a field that holds a placeholder, dropping the placeholder's object.
	/// </summary>
	static void SetPart(Component target, string field, Component value)
	{
		Component old = (Component)target.GetType().GetField(field).GetValue(target);
		if (old != null && old != value)
		{
			UnityEngine.Object.DestroyImmediate(old.gameObject);
		}
		Set(target, field, value);
	}

	/// <summary>
	/// A table container as its scene holds it: poolNum row widgets of the widget prefab, and rows of a
	/// row prefab whose dummy widget gives the row's height.
	/// </summary>
	static GameObject TableContainer(GameObject scene, TDUITableContainer container, Type widget, int poolNum)
	{
		UnityEngine.Object.DestroyImmediate(container.itemWidgetPrefab);
		UnityEngine.Object.DestroyImmediate(container.itemPrefab);
		container.itemWidgetPrefab = Prefab(scene.name + "/Row", widget);
		container.itemWidgetPrefab.name = "Row";
		container.itemPrefab = Prefab(scene.name + "/Item", typeof(TDUITableItem));
		GameObject dummy = Prefab(scene.name + "/Dummy", typeof(UIDummyWidget));
		dummy.transform.parent = container.itemPrefab.transform;
		dummy.transform.localScale = new Vector3(600, 100, 1);
		container.poolNum = poolNum;
		container.table.columns = 1;
		container.drag.panel.clipRange = new Vector4(0, 0, 600, 500);
		return container.itemWidgetPrefab;
	}

	/// <summary>
	/// The friend screens' dialog and the one it hands on to (each hands on to the other), closed; their
	/// buttons send to them; the friend panel shows the user (its tag label beside the login date).
	/// </summary>
	static void FriendDialogs(GameObject scene, S124_Friend_Dialog dialog, S124_FriendList friendList)
	{
		// The dialog opens and closes by its animation; the dialog it hands on to is one like it.
		if (dialog.GetComponent<Animation>() == null)
		{
			dialog.gameObject.AddComponent<Animation>();
		}
		UnityEngine.Object.DestroyImmediate(dialog.nextDialog.gameObject);
		S124_Friend_Dialog next = UnityEngine.Object.Instantiate(dialog) as S124_Friend_Dialog;
		next.name = "nextDialog";
		dialog.nextDialog = next;
		next.nextDialog = dialog;
		foreach (S124_Friend_Dialog d in new[] { dialog, next })
		{
			SetPart(d, "friendList", friendList);
			Button(d.gameObject, "yesButton", "OnYes");
			Button(d.gameObject, "noButton", "OnNo");
			Button(d.gameObject, "enterButton", "OnEnter");
			FriendRow(d.friendPanel);
			// The panel's card picture is made from a texture prefab, as a row's (the panel lies too deep for a
			// placeholder to hold one).
			Set(d.friendPanel.cardTexture, "texturePrefab", Prefab("FriendDialog/texturePrefab", typeof(UITexture)));
			Outside(scene, d.gameObject);
		}
	}

	/// <summary>
	/// A friend row as its prefab holds it: the tag label beside the login date.
	/// </summary>
	static void FriendRow(S124_TableItemWidget row)
	{
		if (row != null && row.transform.Find("Login") == null)
		{
			new GameObject("Login").transform.parent = row.transform;
			row.transform.Find("Login").gameObject.AddComponent<UILabel>();
		}
	}

	/// <summary>
	/// S106_Friend, the friend requests from others: the list (tagged for its rows, each taking a tap on
	/// its box) opens the request's dialog, which the scene shares.
	/// </summary>
	static void FriendRequestsScene(GameObject go)
	{
		S106_Friend friend = go.GetComponent<S106_Friend>();
		S106_FriendList list = friend.friendList.GetComponent<S106_FriendList>();
		SetPart(list, "dialog", friend.dialog);
		FriendDialogs(go, friend.dialog, null);
		list.gameObject.tag = "FriendList";
		TableContainer(go, list.container, typeof(S106_TableItemWidget), 5).AddComponent<BoxCollider>();
		Button(list.gameObject, "returnButton", "OnReturn");
		Outside(go, list.gameObject);
	}

	/// <summary>
	/// S124_Friend, the friend list (tagged for its rows): its tabs, buttons and the dialog; a row's tap
	/// asks to release that friend (or request); the comment and assist buttons open the dialog of their type.
	/// </summary>
	static void FriendListScene(GameObject go)
	{
		S124_FriendList list = go.GetComponent<S124_FriendList>();
		go.tag = "FriendList";
		FriendDialogs(go, list.dialog, list);
		GameObject row = TableContainer(go, list.container, typeof(S124_TableItemWidget), 5);
		S124_TableItemWidget widget = row.GetComponent<S124_TableItemWidget>();
		FriendRow(widget);
		// A row takes a tap on its box; a friend's release button (a request's is disabled) asks the same of its row.
		row.AddComponent<BoxCollider>();
		row.GetComponent<UIButtonMessage>().functionName = "OnReleaseFriend";
		Button(row, "releaseButton", "OnReleaseFriend");
		Button(go, "tabFriend", "OnShowFriend");
		Button(go, "tabRequestFriend", "OnShowRequestFriend");
		// The tabs are one group: the friends' checked first.
		list.tabFriend.radioButtonRoot = list.tabRequestFriend.radioButtonRoot = go.transform;
		list.tabRequestFriend.startsChecked = false;
		Button(go, "searchButton", "OnClickSearch");
		Button(go, "returnButton", "OnReturn");
		foreach (string button in new[] { "commentButton", "assistButton" })
		{
			S124_FriendMenuButton menu = go.transform.Find(button).gameObject.AddComponent<S124_FriendMenuButton>();
			menu.type = button == "commentButton" ? S124_Friend_FuncType.COMMENT : S124_Friend_FuncType.ASSIST;
			SetPart(menu, "dialog", list.dialog);
			UIButtonPlayAnimation play = menu.gameObject.AddComponent<UIButtonPlayAnimation>();
			play.target = list.dialog.GetComponent<Animation>();
			play.playDirection = AnimationOrTween.Direction.Reverse;
			play.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
			play.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterForward;
		}
	}

	/// <summary>
	/// S109_Present, the present box: its list of presents (a row's tap selects it), the buttons, and the
	/// present dialog with the result dialog it hands on to. The screen is an NGUI root of the screen's height in
	/// front of the UI camera; the list's rows (600 by 100, each taking touches on its box) lie in its draggable
	/// panel, whose window shows four of them (y 520 to 120 on the screen, the first row's centre at y 470), and a
	/// drag over them scrolls it up and down. The panel rests two and a half rows above the container, where the
	/// container's paging (which rows its pool draws) counts from.
	/// </summary>
	static void PresentScene(GameObject go)
	{
		S109_PresentList list = go.GetComponent<S109_PresentList>();
		TDUIGridContainer container = list.container;
		go.transform.localScale = Vector3.one * (2f / Screen.height);
		go.transform.localPosition = new Vector3(0f, 0f, 5f);
		container.transform.localPosition = new Vector3(0f, -250f, 0f);
		container.drag.transform.localPosition = new Vector3(0f, 250f, 0f);
		container.drag.scale = new Vector3(0f, 1f, 0f);
		container.drag.panel.clipRange = new Vector4(0f, 0f, 600f, 400f);
		SetPart(container, "grid", list.grid);
		list.grid.transform.parent = container.drag.transform;
		list.grid.transform.localPosition = new Vector3(0f, 150f, 0f);
		UnityEngine.Object.DestroyImmediate(container.itemWidgetPrefab);
		UnityEngine.Object.DestroyImmediate(container.itemPrefab);
		container.itemWidgetPrefab = Prefab(go.name + "/Row", typeof(S109_TableItemWidget), typeof(UIButtonMessage), typeof(UIDragPanelContents));
		container.itemWidgetPrefab.GetComponent<UIButtonMessage>().functionName = "OnSelect";
		container.itemWidgetPrefab.AddComponent<BoxCollider>().size = new Vector3(600f, 100f, 1f);
		container.itemWidgetPrefab.name = "Row";
		// A row's skill icon (an item's or a skill's present) has its grade stars.
		Stars(container.itemWidgetPrefab.GetComponent<S109_TableItemWidget>().skillIcon, go.name + "/Row");
		container.itemPrefab = Prefab(go.name + "/Item", typeof(TDUITableItem));
		Prefab(go.name + "/Dummy", typeof(UIDummyWidget)).transform.parent = container.itemPrefab.transform;
		container.itemPrefab.transform.Find("Dummy").localScale = new Vector3(600f, 100f, 1f);
		container.poolNum = 5;
		list.grid.maxPerLine = 1;
		list.grid.cellHeight = 100f;
		Button(go, "allRecieveButon", "OnAllReceive");
		Button(go, "returnButon", "OnReturn");
		S109_PresentDialog dialog = list.dialog;
		if (dialog.GetComponent<Animation>() == null)
		{
			dialog.gameObject.AddComponent<Animation>();
		}
		UnityEngine.Object.DestroyImmediate(dialog.nextDialog.gameObject);
		S109_PresentDialog next = UnityEngine.Object.Instantiate(dialog) as S109_PresentDialog;
		next.name = "nextDialog";
		dialog.nextDialog = next;
		next.nextDialog = dialog;
		foreach (S109_PresentDialog d in new[] { dialog, next })
		{
			SetPart(d, "presentList", list);
			// Its card's unit is the battle's, as the scene's cards' (the dialogs stand outside the scene).
			Drop(d.card, "unit");
			Button(d.gameObject, "yesButton", "OnYes");
			Button(d.gameObject, "noButton", "OnNo");
			Button(d.gameObject, "okButton", "OnOk");
			Outside(go, d.gameObject);
		}
	}

	/// <summary>
	/// S204_Collabo, the collaboration's page: its viewer builds the server's script from prefabs, the input
	/// button's tap opens the serial code's screen; the return button sends to the scene.
	/// </summary>
	static void CollaboScene(GameObject go)
	{
		Component viewer = Field<Component>(go.GetComponent<Collabo>(), "_xmlViewer");
		// The input button's prefab is the button itself, telling its script of a tap.
		if (!_prefabs.ContainsKey("S204_Collabo/_buttonInputPrefab"))
		{
			GameObject input = Prefab("S204_Collabo/_buttonInputPrefab", typeof(UIButton), typeof(TDXMLViewerButtonInput));
			ReplaceField(input.GetComponent<TDXMLViewerButtonInput>(), "button", input.GetComponent<UIButton>());
			input.AddComponent<UIButtonMessage>().functionName = "OnTapButton";
		}
		foreach (FieldInfo info in viewer.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (info.Name.EndsWith("Prefab") && typeof(Component).IsAssignableFrom(info.FieldType))
			{
				ReplaceField(viewer, info.Name, Prefab("S204_Collabo/" + info.Name, info.FieldType).GetComponent(info.FieldType.Name));
			}
		}
		Button(go, "ReturnButton", "OnTapReturn");
	}

	/// <summary>
	/// S204_SerialCode: the serial code's dialog, whose OK and cancel buttons send to it.
	/// </summary>
	static void SerialCodeScene(GameObject go)
	{
		GameObject dialog = go.GetComponent<SerialCode>().dialog.gameObject;
		Button(dialog, "okButton", "OnOK");
		Button(dialog, "ngButton", "OnNG");
	}
}

/// <summary>
/// The objects that a level holds beside its scene object: they go when the scene object goes, as a level's
/// objects go when it is unloaded.
/// </summary>
public class LevelParts : MonoBehaviour
{
	[NonSerialized] public System.Collections.Generic.List<GameObject> parts = new System.Collections.Generic.List<GameObject>();

	void OnDestroy()
	{
		foreach (GameObject part in parts)
		{
			if (part != null)
			{
				Destroy(part);
			}
		}
	}
}
