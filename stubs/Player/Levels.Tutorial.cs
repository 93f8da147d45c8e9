// The Player's levels of the tutorial (S40xx): the tutorial's root (its header, footer buttons,
// guide character and pointing arrow) and the tutorial's screens.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// The tutorial root's scripts: the root's script, its background, header (TutorialRootHeader), footer with a
	/// button for each screen that the guidance opens, and the main guide character, as S101_Root holds them.
	/// </summary>
	static string[] TutorialRootScripts
	{
		get
		{
			return new[]
			{
				"UIRoot_S4010_Tutorial_Root", "Background/TDRootBackground",
				"01_Header/TweenPosition", "01_Header/TutorialRootHeader", "01_Header/Stamina/MonitoringStamina", "02_Footer/TweenPosition", "02_Footer/TDRootFooter",
				"Navi/MultipleAssetLoader", "Navi/CommonTouch", "Navi/BoxCollider", "Navi/TweenPosition", "Navi/NaviCharacter _isMain=true",
				"02_Footer/QuestButton/TutorialFooterButton _sceneId=S4020_Tutorial_QuestSelect",
				"02_Footer/CardButton/TutorialFooterButton _sceneId=S4040_Tutorial_CardMenu",
				"02_Footer/BattleButton/TutorialFooterButton _sceneId=S4050_Tutorial_DominionMenu",
			};
		}
	}

	/// <summary>
	/// The tutorial root stays while the tutorial's screens change under it (a static scene); a footer button takes
	/// taps on its collider (off while the guidance has not asked for it) and tells its TutorialFooterButton.
	/// </summary>
	static void TutorialRootScene(GameObject go)
	{
		Set(go.GetComponent<TDSceneRoot>(), "_uiType", TDUIType.Static);
		UIRoot_S4010_Tutorial_Root root = go.GetComponent<UIRoot_S4010_Tutorial_Root>();
		List<TutorialFooterButton> buttons = new List<TutorialFooterButton>();
		foreach (string name in new[] { "QuestButton", "CardButton", "BattleButton" })
		{
			Transform button = go.transform.Find("02_Footer/" + name);
			TutorialFooterButton footerButton = button.GetComponent<TutorialFooterButton>();
			button.gameObject.AddComponent<BoxCollider>();
			button.gameObject.AddComponent<UIButton>();
			button.gameObject.AddComponent<UIButtonMessage>().functionName = "OnTap";
			buttons.Add(footerButton);
		}
		Set(root, "_buttons", buttons.ToArray());
	}

	/// <summary>
	/// S4001, the first gacha: the gacha button and the deck's advice button send to the scene (the advice button to the
	/// deck too, which makes the deck); the deck's ten slots; the result (with the drawn cards' list) and its return
	/// button, which hides it; the shop's gacha dialogs, which the tutorial never opens, stand beside the scene.
	/// </summary>
	static void TutorialGacyaScene(GameObject go)
	{
		UIRoot_S4001_Tutorial_Gacya gacya = go.GetComponent<UIRoot_S4001_Tutorial_Gacya>();
		gacya.gacyaButton.gameObject.AddComponent<BoxCollider>();
		Button(go, gacya.gacyaButton.name, "OnEnter");
		// The advice button is one object: its button and its collider, sending to the scene and to the deck.
		GameObject advice = gacya._adviceButton;
		UnityEngine.Object.DestroyImmediate(gacya._adviceButton2.gameObject);
		gacya._adviceButton2 = advice.AddComponent<UIButton>();
		advice.AddComponent<BoxCollider>();
		Button(go, advice.name, "OnAdvicedDeck");
		TutorialGacyaDeck deck = Field<TutorialGacyaDeck>(gacya, "_deck");
		UIButtonMessage toDeck = advice.AddComponent<UIButtonMessage>();
		toDeck.target = deck.gameObject;
		toDeck.functionName = "OnAdvicedDeck";
		// The deck's table is the numbered deck (S104_UIDeckTable): ten slots in role order.
		S104_UIDeckTable table = Field<S104_UIDeckTable>(gacya, "_uideck");
		UnityEngine.Object.DestroyImmediate(deck.deckTable.gameObject);
		deck.deckTable = table;
		CardSelector(deck);
		for (int role = 1; role <= 10; role++)
		{
			Make(string.Format("Slot{0:D2}", role), table.transform, o =>
			{
				o.AddComponent<BoxCollider>();
				S104_UITableCardItem slot = o.AddComponent<S104_UITableCardItem>();
				UnityEngine.Object.DestroyImmediate(slot.settings);
				slot.settings = deck.gameObject;
			});
		}
		TutorialGacyaResult result = Field<TutorialGacyaResult>(gacya, "_gacyaResult");
		result.gameObject.AddComponent<Animation>();
		// The result's list of the drawn cards is the shop's draw list.
		Animation list = Make("CardSelector", result.transform, typeof(Animation), typeof(S104_CardSelector)).GetComponent<Animation>();
		ReplaceField(result, "cardSelector", list);
		GachaCardList(go, list);
		Button(result.gameObject, "ReturnButton", "OnReturn", result.gameObject);
		foreach (string dialog in new[] { "_gachaConfirm", "_S105gachaResult", "_gachaPresentDetail", "_gachaPresentResult" })
		{
			Outside(go, Field<Component>(gacya, dialog).gameObject);
		}
	}

	/// <summary>
	/// S4020, the tutorial's quest select: its stage and area selectors are the sub-scenes (S4021, S4022), set once
	/// they start.
	/// </summary>
	static void TutorialQuestSelectScene(GameObject go)
	{
		UIRoot_S4020_Tutorial_QuestSelect select = go.GetComponent<UIRoot_S4020_Tutorial_QuestSelect>();
		Drop(select, "stageSelecter");
		Drop(select, "areaSelecter");
	}

	/// <summary>
	/// S4021, the stage list: its grid in the draggable panel; a stage item reports its tap (to the scene's UIRoot).
	/// </summary>
	static void TutorialStageScene(GameObject go)
	{
		go.transform.Find("_uiGrid").parent = go.transform.Find("_draggablePanel");
		ListItem(go.transform.Find("_listItemPrefab").gameObject, typeof(S4022_StagePanel));
	}

	/// <summary>
	/// S4022, the area list: an area item (with its four reward icons whole) reports its tap; the back button has its collider.
	/// </summary>
	static void TutorialAreaScene(GameObject go)
	{
		go.transform.Find("_uiGrid").parent = go.transform.Find("_draggablePanel");
		GameObject item = go.transform.Find("_listItemPrefab").gameObject;
		ListItem(item, typeof(S4023_AreaPanel));
		foreach (string reward in new[] { "_reward1", "_reward2", "_reward3", "_reward4" })
		{
			Remake(item.GetComponent<S4023_AreaPanel>(), reward, typeof(RewardIcons));
		}
		go.transform.Find("_buttonBack").gameObject.AddComponent<BoxCollider>();
		Button(go, "_buttonBack", "OnTapBack");
	}

	/// <summary>
	/// S4023, the guest: three guest panels (the first one used); the guest's detail, hidden until a guest is tapped, with
	/// its OK and back buttons; the back button has its collider.
	/// </summary>
	static void TutorialGuestScene(GameObject go)
	{
		List<S103_GuestPanel> guests = new List<S103_GuestPanel>();
		for (int i = 1; i <= 3; i++)
		{
			guests.Add(Make("Guest" + i, go.transform, o =>
			{
				ListItem(o, typeof(S103_GuestPanel));
				o.AddComponent<BoxCollider>();
			}).GetComponent<S103_GuestPanel>());
		}
		Set(go.GetComponent<UIRoot_S4023_Tutorial_QuestSelect_Guest>(), "_guestList", guests);
		GameObject detail = go.transform.Find("_guestDetailPanel").gameObject;
		Hidden(detail);
		Button(go, "_guestDetailPanel/OkButton", "OnOk", detail);
		Button(go, "_guestDetailPanel/BackButton", "OnBack", detail);
		foreach (string button in new[] { "OkButton", "BackButton" })
		{
			GameObject part = detail.transform.Find(button).gameObject;
			part.AddComponent<BoxCollider>();
			ReplaceField(go.GetComponent<UIRoot_S4023_Tutorial_QuestSelect_Guest>(), button == "OkButton" ? "_buttonDetailOk" : "_buttonDetailBack", part.AddComponent<UIButton>());
		}
		go.transform.Find("_buttonBack").gameObject.AddComponent<BoxCollider>();
		Button(go, "_buttonBack", "OnTapBack");
	}

	/// <summary>
	/// S4024, the area's detail: its OK button answers yes, its other button no (each with its collider).
	/// </summary>
	static void TutorialDetailScene(GameObject go)
	{
		go.transform.Find("_okButton").gameObject.AddComponent<BoxCollider>();
		go.transform.Find("_noButton").gameObject.AddComponent<BoxCollider>();
		DialogButton(go, "_okButton", Dialog.YES);
		DialogButton(go, "_noButton", Dialog.No);
	}

	/// <summary>
	/// The first tutorial battle's area script (the scene's first of _areaScripts): its field and music; an enemy on the
	/// line that the guidance leaves open for the leader, a second that comes to the leader for its skill, then the wave of
	/// four that the guidance waits for before the leader skill.
	/// </summary>
	const string TutorialAreaScript = "field Stage_001\nbgm BGM_NormalQuest\nstart\nwait 2\ninc 1 10 3 1\nwait 1\ninc 1 10 3 1\nwait 5\ninc 1 10 4 1\ninc 1 10 5 1\ninc 1 10 4 1\ninc 1 10 5 1\nend\n@@AI DefaultAI\n@Block Summoned\n-Walk 0\n@End\n@@EndAI\n";

	/// <summary>
	/// S4030, the tutorial battle, as the quest battle (QuestScene): the scene's phases, guidance and leader skill effect
	/// shared by its scripts; the windows' buttons; the UI at the screen's foot before the UI camera; the ground under the
	/// grid, the selection marker, the blocked and advised cells' prefabs and the lines' warnings; the first battle's area
	/// script.
	/// </summary>
	static void TutorialBattleScene(GameObject go)
	{
		UIRoot_S4030_Tutorial_QuestBattle quest = go.GetComponent<UIRoot_S4030_Tutorial_QuestBattle>();
		Replace(quest, "_stageRoot", go.transform.Find("Stage").gameObject);
		Share(go, quest);
		Share(go, go.GetComponent<Tutorial_QuestBattle_P001_LoadAsset>());
		Set(go.GetComponent<Tutorial_QuestBattle_P001_LoadAsset>(), "_areaScripts", new[] { Text(TutorialAreaScript) });
		Share(go, go.GetComponent<Tutorial_QuestBattle_P002_PreStart>());
		Tutorial_QuestBattle_P003_Playing playing = go.GetComponent<Tutorial_QuestBattle_P003_Playing>();
		Share(go, playing);
		Share(go, go.transform.Find("Guidance").GetComponent<Tutorial_QuestBattle_TutorialController>());
		S201_LeaderSkillEffect leaderEffect = Field<S201_LeaderSkillEffect>(playing, "leaderEffect");
		Share(go, leaderEffect);
		// The leader's card stands in the effect's animated part, which the loading switches off and the leader skill's
		// animation switches on.
		leaderEffect.leaderCard.transform.parent = Field<Animation>(leaderEffect, "_leaderEffectAnimation").transform;

		// The continue window reports to the quest battle's phase, which this scene has not.
		Drop(go.transform.Find("_continueWindow").GetComponent<S201_ContinueWindow>(), "_reciever");
		Button(go, "_friendWindow/_yesButton", "OnClickYes", go.transform.Find("_friendWindow").gameObject);
		Button(go, "_friendWindow/_noButton", "OnClickNo", go.transform.Find("_friendWindow").gameObject);
		Button(go, "_continueWindow/_continueButton", "OnClickContinue", go.transform.Find("_continueWindow").gameObject);
		Button(go, "_continueWindow/_retireButton", "OnClickRetire", go.transform.Find("_continueWindow").gameObject);
		// The result window, as the quest battle's.
		ResultWindow(go.transform.Find("_resultWindow").GetComponent<S201_ResultWindow>(), "S4030_Tutorial_QuestBattle");
		// The level-up window closes on a tap on its close text.
		Button(go, "_levelupWindow/_closeButton", "OnTapClose", go.transform.Find("_levelupWindow").gameObject);

		Transform ui = go.transform.Find("UIRoot");
		ui.localScale = Vector3.one * (2f / Screen.height);
		ui.localPosition = new Vector3(0f, 0f, 5f);
		ui.GetComponent<Tutorial_QuestBattle_UIRoot_Quest>().cardContainer.transform.localPosition = new Vector3(0f, -250f, 0f);
		// The leader skill's button (on while the guidance allows it) sends to the playing phase.
		Field<UIButton>(ui.GetComponent<Tutorial_QuestBattle_UIRoot_Quest>(), "_leaderSkill").gameObject.AddComponent<BoxCollider>();
		Button(go, "UIRoot/_leaderSkill", "OnUseLeaderSkill");

		Transform stage = go.transform.Find("Stage");
		Ground(stage);
		Tutorial_QuestBattle_Area area = stage.GetComponent<Tutorial_QuestBattle_Area>();
		GameObject select = Field<GameObject>(area, "_select");
		select.AddComponent<OnGridObject>();
		select.SetActive(false);
		Replace(Field<Tutorial_QuestBattle_GridBlock>(area, "_block"), "_prefabBlock", Prefab("S4030_Tutorial_QuestBattle/Block", typeof(UISprite)));
		Replace(Field<Tutorial_QuestBattle_GridNotice>(area, "_notice"), "_prefabNotice", Prefab("S4030_Tutorial_QuestBattle/Notice", typeof(UISprite)));
		// A warning for each of the grid's five lines, which the guidance draws.
		List<S201_WarningBehaviour> warnings = new List<S201_WarningBehaviour>();
		for (int line = 0; line < Grid.GridDepth; line++)
		{
			warnings.Add(Make("Warning" + line, stage, typeof(S201_WarningBehaviour)).GetComponent<S201_WarningBehaviour>());
		}
		Set(area, "_warning", warnings);
	}
}
