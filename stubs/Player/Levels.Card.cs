// The card screens' scene data: synthesis and its animation and result, class change and its
// animation and result, learning a skill, transform, the card list, the card selector's drop-down lists and the card
// library.
using System;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// A synthesis's base card slot and its ten material slots (a table), each taking taps.
	/// </summary>
	static void SynthesisSlots(GameObject go, S104_UITableCardItem baseCard, UITable table)
	{
		for (int i = 1; i <= 10; i++)
		{
			Make(string.Format("Material{0:D2}", i), table.transform, o =>
			{
				o.AddComponent<BoxCollider>();
				SetObject(o.AddComponent<S104_UITableCardItem>(), "settings", go);
				CardStatus(o.GetComponent<S104_UITableCardItem>());
			});
		}
		SetObject(baseCard, "settings", go);
		CardStatus(baseCard);
	}

	/// <summary>
	/// Synthesis: the base card's slot and the ten material slots (a table) stand in the main window, which the
	/// animation hides while it plays; the animation ends on the result, whose close button returns to the scene.
	/// </summary>
	static void SynthesisScene(GameObject go)
	{
		S104_CardSynthesis synthesis = go.GetComponent<S104_CardSynthesis>();
		CardSelector(synthesis);
		Transform main = Field<Component>(synthesis, "cardMainWindow").transform;
		Group(synthesis, "cardMainWindow", "baseCardObj", "table", "moneyLabel", "expLabel", "synthesisButton");
		SynthesisSlots(go, synthesis.baseCardObj, synthesis.table);
		Button(go, "cardMainWindow/BaseSelectButton", "OnTapBaseSelectButton");
		Button(go, "cardMainWindow/MaterialSelectButton", "OnTapMaterialSelectButton");
		Button(go, "cardMainWindow/synthesisButton", "OnSynthesis");
		synthesis.synthesisButton.gameObject.AddComponent<BoxCollider>();
		// The animation plays its own clip (whose end event it adds) and turns the main window off while it plays.
		S104_animation_Composition composition = synthesis.composition;
		ReplaceField(composition, "anim", composition.gameObject.AddComponent<Animation>());
		SetObject(composition, "synthesisMain", main.gameObject);
		SetObject(composition, "result", synthesis._synthesisResult.gameObject);
		composition.resultFunction = "OnSynthesisFinished";
		foreach (GameObject card in new[] { composition.card1, composition.card2, composition.card3, composition.card4, composition.card5,
			composition.card6, composition.card7, composition.card8, composition.card9, composition.card10 })
		{
			// The card's face is a quad whose renderer's material shows the loaded card.
			Make("front", Make("CompositionCard01_RotZ", Make("CompositionCard01_RotY", card.transform, o => { }).transform, o => { }).transform, typeof(MeshRenderer));
		}
		Button(composition.gameObject, "skipObject", "OnSkip", composition.gameObject);
		Button(go, "_synthesisResult/CloseButton", "OnCloseResult");
		foreach (Component detail in new Component[] { synthesis._synthesisResult.before, synthesis._synthesisResult.after })
		{
			Remake(detail, "costNumber", typeof(BitmapNumber));
			Remake(detail, "card", typeof(UICard));
		}
		Hidden(composition.gameObject);
		Hidden(synthesis._synthesisResult.gameObject);
	}

	/// <summary>
	/// Class change: the base and material slots and their buttons stand in the main window, which the evolve
	/// animation hides while it plays; the animation ends on the result (a part of the scene), whose close button
	/// returns to the scene.
	/// </summary>
	static void ClassChangeScene(GameObject go)
	{
		S104_CardClassChange classChange = go.GetComponent<S104_CardClassChange>();
		CardSelector(classChange);
		GameObject main = Field<Component>(classChange, "cardMainWindow").gameObject;
		Group(classChange, "cardMainWindow", "_mainBaseButton", "_subBaseButton", "_mainMaterialButton", "_subMaterialButton",
			"_baseBackground", "_materialBackground", "_classchangeButton", "_baseCard", "_materialCard", "vmLabel", "cardLabel");
		Button(go, "cardMainWindow/_mainBaseButton", "OnTapBase");
		Button(go, "cardMainWindow/_subBaseButton", "OnTapBase");
		Button(go, "cardMainWindow/_mainMaterialButton", "OnTapMaterial");
		Button(go, "cardMainWindow/_subMaterialButton", "OnTapMaterial");
		Button(go, "cardMainWindow/_classchangeButton", "OnClasschange");
		// The buttons take a tap on their collider, which they turn off while disabled.
		foreach (UIButton button in new[] { Field<UIButton>(classChange, "_mainBaseButton"), Field<UIButton>(classChange, "_subBaseButton"),
			Field<UIButton>(classChange, "_mainMaterialButton"), Field<UIButton>(classChange, "_subMaterialButton"), Field<UIButton>(classChange, "_classchangeButton") })
		{
			button.gameObject.AddComponent<BoxCollider>();
		}
		GameObject result = Make("ClassChangeResult", go.transform, typeof(S104_CardClassChangeResult));
		foreach (Component detail in new Component[] { result.GetComponent<S104_CardClassChangeResult>().beforeDetail, result.GetComponent<S104_CardClassChangeResult>().afterDetail })
		{
			Remake(detail, "costNumber", typeof(BitmapNumber));
			Remake(detail, "card", typeof(UICard));
		}
		Button(go, "ClassChangeResult/CloseButton", "OnCloseResult");
		S104_animation_Evolve evolve = classChange.evolve;
		ReplaceField(evolve, "anim", evolve.gameObject.AddComponent<Animation>());
		SetObject(evolve, "main", main);
		SetObject(evolve, "result", result);
		evolve.resultFunction = "OnClassChangeFinished";
		Button(evolve.gameObject, "skipObject", "OnSkip", evolve.gameObject);
		Hidden(evolve.gameObject);
		Hidden(result);
	}

	/// <summary>
	/// Learning a skill: the item side (its item selector, a table of the user's items, and the chosen item) and the
	/// card side (its card selector and the target card) stand on one object; the learn button opens the
	/// confirmation, whose yes learns; the result (before and after) closes back to the main window.
	/// </summary>
	static void LearnSkillScene(GameObject go)
	{
		S104_CardLearnSkillItem item = go.GetComponent<S104_CardLearnSkillItem>();
		S104_CardLearnSkillCard card = go.GetComponent<S104_CardLearnSkillCard>();
		CardSelector(card);
		ReplaceField(card, "_itemSettings", item);
		S104_ItemSelector selector = Field<S104_ItemSelector>(item, "itemSelector");
		selector.gameObject.AddComponent<Animation>();
		// A row takes a tap on its box and reports it to the item selector above it (its owner is left empty); its skill
		// icon has its stars. The selector's filters tell it when they change.
		S104_ItemSkillListContent row = TableContainer(go, selector.container, typeof(S104_ItemSkillListContent), 10).GetComponent<S104_ItemSkillListContent>();
		row.gameObject.AddComponent<BoxCollider>();
		row.gameObject.AddComponent<UIButtonMessage>().functionName = "OnTap";
		ItemFilters(selector);
		SetObject(row, "owner", null);
		Stars(row.skillIcon, go.name + "/Row");
		Stars(Field<S104_ItemSkillListContent>(item, "_skillItem").skillIcon);
		Button(selector.gameObject, "ReturnButton", "OnReturn", selector.gameObject);
		// The item and card sides share the main window; the chosen item's row stands in it.
		Transform main = Field<Component>(item, "itemMainWindow").transform;
		ReplaceField(card, "cardMainWindow", Field<Animation>(item, "itemMainWindow"));
		foreach (string field in new[] { "_targetButton", "_selectButton", "_skillItem", "_deselectButton", "_itemCountLabel" })
		{
			Field<Component>(item, field).transform.parent = main;
		}
		Field<Component>(item, "_deselectButton").name = "_deselectSkillButton";
		foreach (string field in new[] { "_targetButton", "_targetCard", "_learnSkillButton", "_deselectButton", "_cardCountLabel" })
		{
			Field<Component>(card, field).transform.parent = main;
		}
		Field<Component>(card, "_targetButton").name = "_targetCardButton";
		Field<Component>(card, "_deselectButton").name = "_deselectCardButton";
		Button(go, "itemMainWindow/_selectButton", "OnSelect");
		Button(go, "itemMainWindow/_targetButton", "OnTapTargetItem");
		Button(go, "itemMainWindow/_deselectSkillButton", "OnDeselectSkill");
		Button(go, "itemMainWindow/_targetCardButton", "OnTapTargetCard");
		Button(go, "itemMainWindow/_deselectCardButton", "OnDeselectCard");
		Button(go, "itemMainWindow/_learnSkillButton", "OnShowConfirmLearning");
		Button(go, "returnButton", "OnTap", Field<Component>(item, "returnButton").gameObject);
		Field<UIButton>(card, "_learnSkillButton").gameObject.AddComponent<BoxCollider>();
		// The confirmation holds its text and buttons; the result its before and after and its close button.
		Transform confirm = Field<Component>(item, "confirmDialog").transform;
		Field<Component>(card, "_confirmText").transform.parent = confirm;
		Button(go, "confirmDialog/YesButton", "OnLearnSkill");
		Button(go, "confirmDialog/NoButton", "OnHideConfirmLearning");
		Transform result = Field<Component>(card, "_resultWindow").transform;
		S104_CardLearnSkillResult resultView = Make("LearnSkillResult", result, typeof(S104_CardLearnSkillResult)).GetComponent<S104_CardLearnSkillResult>();
		foreach (Component detail in new Component[] { resultView.beforeDetail, resultView.afterDetail })
		{
			Remake(detail, "costNumber", typeof(BitmapNumber));
			Remake(detail, "card", typeof(UICard));
			Drop(Field<Card>(detail, "card"), "unit");
		}
		// A card's unit is set by the code that shows one; the scene holds none.
		Drop(Field<Card>(card, "_targetCard"), "unit");
		Button(go, "_resultWindow/CloseButton", "HideReseult");
		Hidden(confirm.gameObject);
		Hidden(result.gameObject);
		Hidden(selector.gameObject);
	}

	/// <summary>
	/// The card list: the card selector alone; in a card's detail a tap on a skill opens that skill's detail, a tap on
	/// it closes it.
	/// </summary>
	static void CardListScene(GameObject go)
	{
		CardDetail detail = CardSelector(go.GetComponent<S104_CardListHaving>())._detail;
		Drop(detail.card, "unit");
		Button(detail.gameObject, "normalSkillLabel", "OnTapNormalSkill", detail.gameObject);
		Button(detail.gameObject, "leaderSkillLabel", "OnTapLeaderSkill", detail.gameObject);
		Button(detail.gameObject, "_cardSkillDetail", "OnCloseSkillDetail", detail.gameObject);
	}

	/// <summary>
	/// A skill icon's five grade stars (of a prefab's icon: prefabs of that name too).
	/// </summary>
	static void Stars(SkillDetailIcon icon, string prefab = null)
	{
		Set(icon, "_gradeStarIcons", Array.ConvertAll(new[] { 1, 2, 3, 4, 5 }, i =>
		{
			if (prefab == null)
			{
				return Make("Star" + i, icon.transform, typeof(UISprite)).GetComponent<UISprite>();
			}
			GameObject star = Prefab(prefab + "/Star" + i, typeof(UISprite));
			star.transform.parent = icon.transform;
			return star.GetComponent<UISprite>();
		}));
	}

	/// <summary>
	/// Transform: like selling, the chosen cards' ruru (and the user's) shows in the selector's header; the transform button opens the
	/// confirmation.
	/// </summary>
	static void TransformScene(GameObject go)
	{
		CardSelector(go.GetComponent<S104_CardTransform>());
		Button(go, "_sellButton", "OnTransform");
		Button(go, "SellConfirm/OkButton", "OnSellOK");
		Button(go, "SellConfirm/NoButton", "OnSellNG");
	}

	/// <summary>
	/// A drop-down list of the card selector, closed: its drop part (the draggable panel holding the grid of contents,
	/// the button over the screen that closes it, the scroll bar) shows only while a tap on the top content has opened it.
	/// </summary>
	static void DropDown(DropDownList list)
	{
		list.isShowList = false;
		Group(list, "dropObjects", "dragPanel", "deselectButton", "scroller");
		list.grid.transform.parent = list.dragPanel.transform;
		list.deselectButton.gameObject.AddComponent<BoxCollider>();
		Button(list.gameObject, "dropObjects/deselectButton", "DeselectContent", list.gameObject);
	}

	/// <summary>
	/// The drop-down contents' prefabs (a tap on one's collider sends OnSelectContent to it) and the apply button,
	/// which the selector enables when a choice changes.
	/// </summary>
	static void DropDownContents(CardSelector selector)
	{
		foreach (Type type in new[] { typeof(DDL_AtkTypeContent), typeof(DDL_FilterContent), typeof(DDL_SortContent) })
		{
			GameObject content = Prefab(selector.transform.parent.name + "/" + type.Name, type, typeof(UIButtonMessage), typeof(BoxCollider));
			content.GetComponent<UIButtonMessage>().functionName = "OnSelectContent";
			SetObject(selector, type.Name, content);
		}
		selector.applyButton.gameObject.AddComponent<BoxCollider>();
		Button(selector.gameObject, "applyButton", "OnApplyFilterAndSort", selector.gameObject);
	}

	/// <summary>
	/// A card slot's status (its level, attack, HP, skill, type and rarity) shows only while it holds a card.
	/// </summary>
	static void CardStatus(S104_UITableCardItem item)
	{
		Group(item, "cardStatus", "level", "atk", "hp", "skill", "atkType", "rarity", "_levelBG");
	}

	/// <summary>
	/// Sets a GameObject field of the scene's data to that object, dropping the placeholder that stood for it.
	/// </summary>
	static void SetObject(Component script, string field, GameObject value)
	{
		GameObject placeholder = Field<GameObject>(script, field);
		if (placeholder != null && placeholder != value)
		{
			UnityEngine.Object.DestroyImmediate(placeholder);
		}
		Set(script, field, value);
	}

	/// <summary>
	/// A part of the scene's data made whole in place of its placeholder (a placeholder's own parts are not made).
	/// </summary>
	static void Remake(Component script, string field, Type type)
	{
		ReplaceField(script, field, Make(field, script.transform, type).GetComponent(type.Name));
	}

	/// <summary>
	/// A part of the scene hidden until a script shows it: it stays hidden when the scene manager shows the scene.
	/// </summary>
	static void Hidden(GameObject part)
	{
		part.AddComponent<HiddenAtStart>();
	}

	class HiddenAtStart : MonoBehaviour
	{
		bool _shown;

		void OnEnable()
		{
			if (!_shown)
			{
				_shown = true;
				gameObject.SetActive(false);
			}
		}
	}
}
