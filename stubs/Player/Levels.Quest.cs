// The quest battle (S201_Quest) as its scene data holds it: the quest and its phases on the scene's object, the
// battle's UI (UIRoot_S201_Quest, an NGUI root seen by the UI camera, the hand of cards at the screen's foot) and
// its stage (UIRoot_S201_Area, with the ground that the quest camera's touches hit); and the boot's parts that the
// battle uses: the card prefab that the hand is dealt from, the unit prefab and the quest camera; and the quest select's
// scenario player prefab, which a story area plays on.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// A battle's result window: its card detail has its cost digits and card tile whole (as the card screens'
	/// details); its reward icon is a prefab whose skill icon has its five stars and whose card has no unit.
	/// </summary>
	static void ResultWindow(S201_ResultWindow result, string scene)
	{
		S104_CardDetail detail = Field<S104_CardDetail>(result, "cardDetail");
		Remake(detail, "costNumber", typeof(BitmapNumber));
		Remake(detail, "card", typeof(UICard));
		RewardIcons icons = Prefab(scene + "/dropItemContentPrefab", typeof(RewardIcons)).GetComponent<RewardIcons>();
		Stars(icons.skillIcon, scene + "/dropItemContentPrefab");
		if (icons.card != null)
		{
			Drop(icons.card, "unit");
		}
		Replace(result, "dropItemContentPrefab", icons.gameObject);
	}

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

		// The buttons of the friend, continue and level up windows answer to their windows.
		Button(go, "_friendWindow/_yesButton", "OnClickYes", go.transform.Find("_friendWindow").gameObject);
		Button(go, "_friendWindow/_noButton", "OnClickNo", go.transform.Find("_friendWindow").gameObject);
		Button(go, "_continueWindow/_continueButton", "OnClickContinue", go.transform.Find("_continueWindow").gameObject);
		Button(go, "_continueWindow/_retireButton", "OnClickRetire", go.transform.Find("_continueWindow").gameObject);
		// The level up window closes on a tap on it.
		Button(go, "_levelupWindow/_closeButton", "OnTapClose", go.transform.Find("_levelupWindow").gameObject);
		ResultWindow(Field<S201_ResultWindow>(playing, "_resultWindow"), "S201_Quest");

		// The UI is an NGUI root of the screen's height in front of the UI camera; the hand lies at the screen's foot.
		Transform ui = go.transform.Find("UIRoot");
		ui.localScale = Vector3.one * (2f / Screen.height);
		ui.localPosition = new Vector3(0f, 0f, 5f);
		UIRoot_S201_Quest uiRoot = ui.GetComponent<UIRoot_S201_Quest>();
		uiRoot.cardContainer.transform.localPosition = new Vector3(0f, -250f, 0f);

		// The ground under the grid (11 by 5 cells of 100, z from -500 to 0) on the ground layer; the selection marker
		// that a dragged card puts on it.
		Transform stage = go.transform.Find("Stage");
		Ground(stage);
		UIRoot_S201_Area area = stage.GetComponent<UIRoot_S201_Area>();
		GameObject select = (GameObject)typeof(UIRoot_S201_Area).GetField("_select", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(area);
		select.AddComponent<OnGridObject>();
		select.SetActive(false);
		// The blocked cells are sprites made from the block prefab.
		S201_GridBlock block = (S201_GridBlock)typeof(UIRoot_S201_Area).GetField("_block", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(area);
		Replace(block, "_prefabBlock", Prefab("S201_Quest/Block", typeof(UISprite)));
	}

	/// <summary>
	/// The ground under a quest battle's grid, on the ground layer, that a dragged card's ray lands on.
	/// </summary>
	static void Ground(Transform stage)
	{
		Make("Ground", stage, o =>
		{
			o.layer = GroundLayer;
			BoxCollider ground = o.AddComponent<BoxCollider>();
			ground.size = new Vector3(Grid.GridWidth * Grid.GridScale, 1f, Grid.GridDepth * Grid.GridScale);
			ground.center = new Vector3(0f, -0.5f, Grid.GridMinY / 2f);
		});
	}

	/// <summary>
	/// The scenario player prefab that a story area plays its story on (UIRoot_S103_QuestStage): a scenario player as the
	/// scenes hold one (ScenarioStage), hidden beside the scene; its back stage is its own, so that a copy's actors go with
	/// the copy.
	/// </summary>
	static void QuestScenarioPlayer(GameObject go)
	{
		GameObject prefab = Field<GameObject>(go.GetComponent<UIRoot_S103_QuestStage>(), "_scenarioPlayerPrefab");
		TDScenarioPlayer player = prefab.GetComponent<TDScenarioPlayer>();
		ScenarioStage(player);
		Field<GameObject>(player.GetComponent<TDScenarioManager>(), "_backStage").transform.parent = prefab.transform;
		Outside(go, prefab);
	}

	/// <summary>
	/// The card that the battle deals: its own box (of the hand's M size) takes the touches, which it passes on as
	/// the card's drag and drop.
	/// </summary>
	static void CardPrefab(TDCardManager manager)
	{
		GameObject prefab = Prefab("TDCardManager/Card", typeof(CommonTouch), typeof(Card));
		Replace(manager, "_cardPrefab", prefab.GetComponent<Card>());
		Card card = prefab.GetComponent<Card>();
		Replace(card, "_touch", prefab.GetComponent<CommonTouch>());
		Replace(prefab.GetComponent<CommonTouch>(), "_viewCamera", null);
		Drop(card, "unit");
		Replace(card, "_reciever", null);
		// Its art: a quad of 0..1 that the card scales to its size and moves by its pivot (the hand's M size, centred);
		// the quad's box takes the touches.
		GameObject art = Prefab("TDCardManager/Card/TextureSprite", typeof(MeshRenderer), typeof(BoxCollider), typeof(TextureSprite));
		art.GetComponent<BoxCollider>().center = new Vector3(0.5f, 0.5f, 0f);
		art.transform.parent = prefab.transform;
		art.transform.localPosition = new Vector3(-Card.mSize.x / 2, -Card.mSize.y / 2, 1f);
		art.transform.localScale = new Vector3(Card.mSize.x, Card.mSize.y, 1f);
		Replace(card, "_textureSprite", art);
		Replace(prefab.GetComponent<CommonTouch>(), "_targetCollider", art.GetComponent<BoxCollider>());
		foreach (KeyValuePair<CommonTouchTrigger, string> message in new Dictionary<CommonTouchTrigger, string>
		{
			{ CommonTouchTrigger.OnDrag, "OnDragCard" }, { CommonTouchTrigger.OnDrop, "OnDropCard" },
		})
		{
			CommonTouchMessage touchMessage = prefab.AddComponent<CommonTouchMessage>();
			touchMessage.trigger = message.Key;
			touchMessage.methodName = message.Value;
			Replace(touchMessage, "_target", prefab);
		}
	}

	/// <summary>
	/// The battle's unit (a SmoothMoves unit, its bone animation loaded into it): its six status icons in order; a tap on
	/// it. It is whole, not a placeholder: it holds no unit behaviour (a battle adds one on a summon), so a raid's units
	/// are pooled without one.
	/// </summary>
	static void UnitPrefab(TDUnitManager manager)
	{
		GameObject prefab = ShopPrefab("SMUnit", typeof(SMUnit));
		Replace(manager, "_smUnitPrefab", prefab.GetComponent<SMUnit>());
		List<GameObject> icons = new List<GameObject>();
		foreach (string icon in new[] { "AtkUp", "AtkDown", "SpeedUp", "SpeedDown", "MoveUp", "MoveDown" })
		{
			icons.Add(Make(icon, prefab.transform, typeof(UISprite)));
		}
		Set(prefab.GetComponent<SMUnit>(), "_statusIcon", icons);
		// Its touch takes taps on its own box (a cell's size), seen by the quest camera, and passes them on as the
		// unit's tap, which uses its skill.
		SMUnit unit = prefab.GetComponent<SMUnit>();
		UnityEngine.Object.DestroyImmediate(Field<CommonTouch>(unit, "_touch").gameObject);
		BoxCollider box = prefab.AddComponent<BoxCollider>();
		box.size = Vector3.one * Grid.GridScale;
		CommonTouch touch = prefab.AddComponent<CommonTouch>();
		Set(unit, "_touch", touch);
		Replace(touch, "_targetCollider", box);
		Replace(touch, "_viewCamera", null);
		CommonTouchMessage tap = prefab.AddComponent<CommonTouchMessage>();
		tap.trigger = CommonTouchTrigger.OnTap;
		tap.methodName = "OnUnitTap";
		Replace(tap, "_target", prefab);
	}

	/// <summary>
	/// The quest camera looks down on the grid's middle at the 70 degrees that the battle's shakes set it back to, its
	/// view a little wider than the grid.
	/// </summary>
	static void QuestCamera(TDQuestManager manager)
	{
		Camera camera = manager.QuestCamera;
		camera.orthographicSize = 370f;
		camera.transform.position = new Vector3(0f, 1000f, Grid.GridMinY / 2f - 1000f / Mathf.Tan(70f * Mathf.Deg2Rad));
		camera.transform.rotation = Quaternion.Euler(70f, 0f, 0f);
	}

	/// <summary>
	/// The endless quest's tabs in the stage select (its _endlessRoot): the quest tab's next reward and start button whole
	/// (the start asks the stage select for the endless quest), the ranking's and the rewards' tables; a button for each
	/// tab sends to the root.
	/// </summary>
	static void EndlessRoot(GameObject go)
	{
		S103_EndlessRoot root = Field<S103_EndlessRoot>(go.GetComponent<UIRoot_S103_QuestStage_001_SelectStage>(), "_endlessRoot");
		Remake(root.questTab, "nextReward", typeof(RewardIcons));
		Stars(Field<RewardIcons>(root.questTab, "nextReward").skillIcon);
		Remake(root.questTab, "levelNumber", typeof(S103_EndlessNumber));
		Remake(root.questTab, "rankingNumber", typeof(S103_EndlessNumber));
		Remake(root.questTab, "playQuest", typeof(UIButton));
		Field<UIButton>(root.questTab, "playQuest").gameObject.AddComponent<UIButtonMessage>();
		Button(root.questTab.gameObject, "playQuest", "OnSelectEndlessQuest", go);
		foreach (Component tab in new Component[] { root.rankingTab, root.rewardTab })
		{
			Remake(tab, "container", typeof(TDUITableContainer));
		}
		GameObject rank = TableContainer(root.rankingTab.gameObject, Field<TDUITableContainer>(root.rankingTab, "container"), typeof(S103_EndlessRankingTableItemWidget), 10);
		// The ranker's leader card shows no texture until it is loaded.
		Replace(Field<UITexture>(rank.GetComponent<S103_EndlessRankingTableItemWidget>(), "_leaderCard"), "mTexture", null);
		TableContainer(root.rewardTab.gameObject, Field<TDUITableContainer>(root.rewardTab, "container"), typeof(S103_EndlessRewardTableItemWidget), 10);
		Button(root.gameObject, "QuestTabButton", "OnSelectQuestTab");
		Button(root.gameObject, "RankingTabButton", "OnSelectRankingTab");
		Button(root.gameObject, "RewardTabButton", "OnSelectRewardTab");
	}
}
