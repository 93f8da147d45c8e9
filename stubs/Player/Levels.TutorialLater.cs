// The Player's levels of the tutorial's later screens: the tutorial's my page with its finishing presents
// (S4011), the tutorial card menu and synthesis (S4040, S4041), the tutorial dominion menu, enemy choice, battle and
// result (S4050, S4051, S4060, S4061).
using System;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// S4011, the tutorial's my page: the finishing presents (which the page hides as it shows) wait until the tutorial's end; their panel plays
	/// the presents' animation (S4011's and the result's own), its window lists each present (a S105_GachaPresentContent
	/// row, as the shop's presents) and its reward button closes it; the first mission dialog's button goes on.
	/// </summary>
	static void TutorialMyPageScene(GameObject go)
	{
		UIRoot_S4011_Tutorial_MyPage page = go.GetComponent<UIRoot_S4011_Tutorial_MyPage>();
		GameObject presents = page._tutorialResult.gameObject;
		ReplaceField(page, "gachaPresentPanel", presents.AddComponent<Animation>());
		Component window = Field<Component>(page._tutorialResult, "_tutorialFinishWindow");
		GameObject content = ShopPrefab("ShopPresentContent", o => Stars(Field<RewardIcons>(o.AddComponent<S105_GachaPresentContent>(), "_rewardIcon").skillIcon));
		ReplaceField(window, "presentContentPrefab", content.GetComponent<S105_GachaPresentContent>());
		Whole(Field<UIButton>(window, "rewardButton"));
		Button(window.gameObject, "rewardButton", "OnTapButton", window.gameObject);
		Button(go, "_firstMissionDialog/ReturnButton", "OnMissionDialogReturn");
	}

	/// <summary>
	/// S4040, the tutorial card menu: a button for each card screen, as the card menu (S104_Card) holds them, with its
	/// collider; the synthesis button opens the tutorial's synthesis.
	/// </summary>
	static void TutorialCardMenuScene(GameObject go)
	{
		string[][] buttons =
		{
			new[] { "BuildButton", "S104_Card_Build" }, new[] { "SynthesisButton", "S4041_Tutorial_CardSynthesis" },
			new[] { "ClassButton", "S104_Card_Class" }, new[] { "SkillButton", "S104_Card_Skill" },
			new[] { "SellButton", "S104_Card_Sell" }, new[] { "TransformButton", "S104_Card_Transform" },
			new[] { "ListButton", "S104_Card_List" }, new[] { "CatalogButton", "S104_Card_Catalog" },
		};
		Set(go.GetComponent<UIRoot_S4040_Tutorial_Card_Menu>(), "_buttons", Array.ConvertAll(buttons, button =>
		{
			GameObject o = Make(button[0], go.transform, typeof(BoxCollider), typeof(UIButton), typeof(S104_Button), typeof(UIButtonMessage));
			o.GetComponent<S104_Button>()._sceneId = (TDSceneId)Enum.Parse(typeof(TDSceneId), button[1]);
			o.GetComponent<UIButtonMessage>().functionName = "OnTap";
			return o.GetComponent<S104_Button>();
		}));
	}

	/// <summary>
	/// S4041, the tutorial's synthesis, as the synthesis (SynthesisScene): the base card's slot, the ten material slots and
	/// the buttons, each with its collider; the guidance points at the card selector's parts (its detail's OK and
	/// paging buttons, its return button); the animation ends on the result, whose back button opens the tutorial's my page.
	/// </summary>
	static void TutorialSynthesisScene(GameObject go)
	{
		Tutorial_CardSynthesis synthesis = go.GetComponent<Tutorial_CardSynthesis>();
		CardSelector selector = CardSelector(synthesis);
		SynthesisSlots(go, synthesis.baseCardObj, synthesis.table);
		CardDetail detail = selector._detail;
		ReplaceField(synthesis, "_cardDetail", detail);
		ReplaceField(synthesis, "_btnSelectCard", Whole(detail.okButton));
		ReplaceField(synthesis, "_btnDetailBack", Whole(detail.noButton));
		ReplaceField(synthesis, "_btnDetailPrev", Whole(detail.upButton));
		ReplaceField(synthesis, "_btnDetailNext", Whole(detail.downButton));
		ReplaceField(synthesis, "_btnSelectBack", Whole(selector.transform.Find("ReturnButton").gameObject.AddComponent<UIButton>()));
		foreach (string button in new[] { "_btnSelectBase", "_btnSelectMaterial", "synthesisButton" })
		{
			Whole(Field<UIButton>(synthesis, button));
		}
		Button(go, "_btnSelectBase", "OnTapBaseSelectButton");
		Button(go, "_btnSelectMaterial", "OnTapMaterialSelectButton");
		Button(go, "synthesisButton", "OnSynthesis");
		// The animation plays its own clip (whose end event it adds) and turns the scene's main part off while it plays.
		Tutorial_CardSynthesis_AnimationComposition composition = synthesis.composition;
		ReplaceField(composition, "anim", composition.gameObject.AddComponent<Animation>());
		SetObject(composition, "synthesisMain", Make("main", go.transform, o => { }));
		SetObject(composition, "result", synthesis._synthesisResult.gameObject);
		composition.resultFunction = "OnSynthesisFinished";
		foreach (GameObject card in new[] { composition.card1, composition.card2, composition.card3, composition.card4, composition.card5,
			composition.card6, composition.card7, composition.card8, composition.card9, composition.card10 })
		{
			// The card's face is a quad whose renderer's material shows the loaded card.
			Make("front", Make("CompositionCard01_RotZ", Make("CompositionCard01_RotY", card.transform, o => { }).transform, o => { }).transform, typeof(MeshRenderer));
		}
		Tutorial_CardSynthesis_Result result = synthesis._synthesisResult;
		foreach (Component part in new Component[] { result.before, result.after })
		{
			Remake(part, "costNumber", typeof(BitmapNumber));
			Remake(part, "card", typeof(UICard));
		}
		GameObject back = Field<UIButton>(result, "_btnBack").gameObject;
		Whole(back.GetComponent<UIButton>());
		back.AddComponent<S104_Button>()._sceneId = TDSceneId.S4011_Tutorial_Mypage;
		back.AddComponent<UIButtonMessage>().functionName = "OnTap";
		Hidden(composition.gameObject);
		Hidden(result.gameObject);
	}

	/// <summary>
	/// S4050, the tutorial dominion menu, as the dominion menu (S107_Dominion_001_Menu): each faction's icon in the menu
	/// and in the week's view, in faction order; the battle and back buttons with their colliders.
	/// </summary>
	static void TutorialDominionMenuScene(GameObject go)
	{
		UIRoot_S4050_DominionMenu menu = go.GetComponent<UIRoot_S4050_DominionMenu>();
		Parts<UISlicedSprite>(go, "_team_icon", Factions);
		Parts<UISlicedSprite>(go, "_week_team_icon", Factions);
		Whole(Field<UIButton>(menu, "_btnBattle"));
		Whole(Field<UIButton>(menu, "_btnBack"));
		Button(go, "_btnBattle", "OnClickButton_04_Battle");
		Button(go, "_btnBack", "OnClickButton_06_Back");
		// The purchase dialogs, which the tutorial never opens, stand beside the scene.
		foreach (string dialog in new[] { "_purchaseDialog", "_purchaseDialogSub" })
		{
			Outside(go, Field<Component>(menu, dialog).gameObject);
		}
	}

	/// <summary>
	/// S4051, the tutorial's enemy choice, as the enemy choice (S107_Dominion_005_SelectEnemy): its back and battle buttons
	/// with their colliders.
	/// </summary>
	static void TutorialSelectEnemyScene(GameObject go)
	{
		UIRoot_S4051_DominionSelectEnemy select = go.GetComponent<UIRoot_S4051_DominionSelectEnemy>();
		Whole(Field<UIButton>(select, "_btnBack"));
		Whole(Field<UIButton>(select, "_btnBattle"));
		Button(go, "_btnBack", "OnTapBack");
		Button(go, "_btnBattle", "OnTapBattle");
	}

	/// <summary>
	/// S4060, the tutorial dominion battle, as the dominion battle (S202_DominionBattle) and its stage (DominionBattleStage):
	/// its player, formation and resources shared by the scene's parts; the grids and summoners of each side; the units'
	/// and hand cards' prefabs; the footer's start button and the auto button that the guidance points at.
	/// </summary>
	static void TutorialDominionBattleScene(GameObject go)
	{
		Tutorial_DominionBattle_Player player = go.GetComponent<Tutorial_DominionBattle_Player>();
		Share(go, player);
		Share(go, go.GetComponent<Tutorial_DominionBattle_FormationManager>());
		Share(go, go.GetComponent<Tutorial_DominionBattle_Resource>());
		foreach (Tutorial_DominionBattle_Grid grid in new[] { player.allyGrid, player.enemyGrid })
		{
			Set(grid, "_girdDirection", grid == player.allyGrid ? Tutorial_DominionBattle_Grid.Direction.LeftSide : Tutorial_DominionBattle_Grid.Direction.RightSode);
			grid.transform.Find("_gridCollider").localScale = new Vector3(192f, 400f, 1f);
		}
		Replace(player.allySummoner, "_grid", player.allyGrid);
		Replace(player.enemySummoner, "_grid", player.enemyGrid);
		player.allySummoner._summonerType = Tutorial_DominionBattle_Summoner.Type.Ally;
		player.enemySummoner._summonerType = Tutorial_DominionBattle_Summoner.Type.Enemy;
		Parts<DominionLineStatus>(go, "_lineStatus", "line_1", "line_2", "line_3", "line_4", "line_5");
		Tutorial_DominionBattle_Resource resource = go.GetComponent<Tutorial_DominionBattle_Resource>();
		GameObject unit = Prefab("S4060_Tutorial_DominionBattle/Unit", typeof(Tutorial_DominionBattle_StageCard), typeof(CommonTouch), typeof(Tutorial_DominionBattle_Unit));
		GameObject card = Prefab("S4060_Tutorial_DominionBattle/UICard", typeof(BoxCollider), typeof(TweenAlphaChildren), typeof(ReversibleBillboard), typeof(Tutorial_DominionBattle_UICard));
		foreach (string field in new[] { "_player", "draggableListPanel", "dragMovePanel", "draggableGrid" })
		{
			Drop(card.GetComponent<Tutorial_DominionBattle_UICard>(), field);
		}
		Drop(unit.GetComponent<Tutorial_DominionBattle_StageCard>(), "_player");
		UnityEngine.Object.DestroyImmediate(resource.transform.Find("_prefab_Unit").gameObject);
		UnityEngine.Object.DestroyImmediate(resource.transform.Find("_prefab_UICard").gameObject);
		Set(resource, "_prefab_Unit", unit.GetComponent<Tutorial_DominionBattle_Unit>());
		Set(resource, "_prefab_UICard", card.GetComponent<Tutorial_DominionBattle_UICard>());
		Whole(Field<UIButton>(go.GetComponent<Tutorial_DominionBattle_FormationManager>(), "_btnAuto"));
		Button(go, "_btnAuto", "OnMakeAutoFormation");
		Button(go, "_footer/_button_Start", "OnFinishMakingFormation");

		// The stage, as the dominion battle's.
		DominionBattleStage(go, card.GetComponent<Tutorial_DominionBattle_UICard>(), "_commonTouch", player.uiAnchor, player.stageCamera,
			player.allyGrid, player.enemyGrid);
	}

	/// <summary>
	/// A button of the scene's data with its collider (a tap reaches it only while the collider is on).
	/// </summary>
	static UIButton Whole(UIButton button)
	{
		if (button.GetComponent<BoxCollider>() == null)
		{
			button.gameObject.AddComponent<BoxCollider>();
		}
		return button;
	}
}
