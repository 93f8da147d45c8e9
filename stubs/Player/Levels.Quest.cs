// The quest battle (S201_Quest) as its scene data holds it: the quest and its phases on the scene's object, the
// battle's UI (UIRoot_S201_Quest, an NGUI root seen by the UI camera, the hand of cards at the screen's foot) and
// its stage (UIRoot_S201_Area, with the ground that the quest camera's touches hit); and the boot's parts that the
// battle uses: the card prefab that the hand is dealt from and the quest camera.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// The layer of the battle's ground, which UIRoot_S201_Area casts the quest camera's touches against.
	/// </summary>
	const int GroundLayer = 10;

	static void QuestScene(GameObject go)
	{
		S201_Quest quest = go.GetComponent<S201_Quest>();
		Replace(quest, "_uiRoot", go.transform.Find("UIRoot").gameObject);
		Replace(quest, "_stageRoot", go.transform.Find("Stage").gameObject);
		// The phases wait, off, until the quest turns each on in its turn.
		go.GetComponent<P001_LoadAsset>().enabled = false;
		go.GetComponent<P002_Prestart>().enabled = false;
		go.GetComponent<P003_Playing>().enabled = false;
		// The windows report to the scene's playing phase; the loading and playing phases show the same leader skill effects.
		P003_Playing playing = go.GetComponent<P003_Playing>();
		Share(go, playing);
		Share(go, (S201_LeaderSkillEffect)typeof(P003_Playing).GetField("leaderEffect", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(playing));
		Share(go, playing.leaderSkillEffectEnemy);

		// The UI is an NGUI root of the screen's height in front of the UI camera; the hand lies at the screen's foot.
		Transform ui = go.transform.Find("UIRoot");
		ui.localScale = Vector3.one * (2f / Screen.height);
		ui.localPosition = new Vector3(0f, 0f, 5f);
		UIRoot_S201_Quest uiRoot = ui.GetComponent<UIRoot_S201_Quest>();
		uiRoot.cardContainer.transform.localPosition = new Vector3(0f, -250f, 0f);

		// The ground under the grid (11 by 5 cells of 100, z from -500 to 0) on the ground layer; the selection marker
		// that a dragged card puts on it.
		Transform stage = go.transform.Find("Stage");
		Make("Ground", stage, o =>
		{
			o.layer = GroundLayer;
			BoxCollider ground = o.AddComponent<BoxCollider>();
			ground.size = new Vector3(Grid.GridWidth * Grid.GridScale, 1f, Grid.GridDepth * Grid.GridScale);
			ground.center = new Vector3(0f, -0.5f, Grid.GridMinY / 2f);
		});
		GameObject select = (GameObject)stage.GetComponent<UIRoot_S201_Area>().GetType().GetField("_select", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stage.GetComponent<UIRoot_S201_Area>());
		select.AddComponent<OnGridObject>();
		select.SetActive(false);
		// The blocked cells are sprites made from the block prefab.
		S201_GridBlock block = (S201_GridBlock)typeof(UIRoot_S201_Area).GetField("_block", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stage.GetComponent<UIRoot_S201_Area>());
		Replace(block, "_prefabBlock", Prefab("S201_Quest/Block", typeof(UISprite)));
	}

	/// <summary>
	/// The card that the battle deals: its own box (of the hand's M size) takes the touches, which it passes on as
	/// the card's drag and drop.
	/// </summary>
	static void CardPrefab(TDCardManager manager)
	{
		// Made once: a later boot (a test's next run) finds the prefab made.
		bool made = _prefabs.ContainsKey("TDCardManager/Card");
		GameObject prefab = Prefab("TDCardManager/Card", typeof(BoxCollider), typeof(CommonTouch), typeof(Card));
		Replace(manager, "_cardPrefab", prefab.GetComponent<Card>());
		if (made)
		{
			return;
		}
		prefab.GetComponent<BoxCollider>().size = new Vector3(Card.mSize.x, Card.mSize.y, 1f);
		Card card = prefab.GetComponent<Card>();
		Replace(card, "_touch", prefab.GetComponent<CommonTouch>());
		Replace(prefab.GetComponent<CommonTouch>(), "_viewCamera", null);
		Replace(prefab.GetComponent<CommonTouch>(), "_targetCollider", null);
		Drop(card, "unit");
		Replace(card, "_reciever", null);
		foreach (string[] message in new[] { new[] { "OnDrag", "OnDragCard" }, new[] { "OnDrop", "OnDropCard" } })
		{
			CommonTouchMessage touchMessage = prefab.AddComponent<CommonTouchMessage>();
			touchMessage.trigger = (CommonTouchTrigger)Enum.Parse(typeof(CommonTouchTrigger), message[0]);
			touchMessage.methodName = message[1];
			Replace(touchMessage, "_target", prefab);
		}
	}

	/// <summary>
	/// The battle's unit (a SmoothMoves unit, its bone animation loaded into it): its six status icons in order.
	/// </summary>
	static void UnitPrefab(TDUnitManager manager)
	{
		bool made = _prefabs.ContainsKey("TDUnitManager/SMUnit");
		GameObject prefab = Prefab("TDUnitManager/SMUnit", typeof(SMUnit));
		Replace(manager, "_smUnitPrefab", prefab.GetComponent<SMUnit>());
		if (made)
		{
			return;
		}
		List<GameObject> icons = new List<GameObject>();
		foreach (string icon in new[] { "AtkUp", "AtkDown", "SpeedUp", "SpeedDown", "MoveUp", "MoveDown" })
		{
			icons.Add(Make(icon, prefab.transform, typeof(UISprite)));
		}
		Set(prefab.GetComponent<SMUnit>(), "_statusIcon", icons);
	}

	/// <summary>
	/// The quest camera looks straight down on the grid, its view a little wider than the grid.
	/// </summary>
	static void QuestCamera(TDQuestManager manager)
	{
		Camera camera = manager.QuestCamera;
		camera.orthographicSize = 370f;
		camera.transform.position = new Vector3(0f, 1000f, Grid.GridMinY / 2f);
		camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
	}
}
