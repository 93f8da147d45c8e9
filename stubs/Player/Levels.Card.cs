// The card screens' scene data (issue 8): synthesis and its animation and result, class change and its
// animation and result, learning a skill, transform, the card list and the card library.
using System;
using UnityEngine;

public static partial class Levels
{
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
		for (int i = 1; i <= 10; i++)
		{
			Make(string.Format("Material{0:D2}", i), synthesis.table.transform, o =>
			{
				o.AddComponent<BoxCollider>();
				SetObject(o.AddComponent<S104_UITableCardItem>(), "settings", go);
				CardStatus(o.GetComponent<S104_UITableCardItem>());
			});
		}
		SetObject(synthesis.baseCardObj, "settings", go);
		CardStatus(synthesis.baseCardObj);
		Button(go, "cardMainWindow/BaseSelectButton", "OnTapBaseSelectButton");
		Button(go, "cardMainWindow/MaterialSelectButton", "OnTapMaterialSelectButton");
		Button(go, "cardMainWindow/synthesisButton", "OnSynthesis");
		// The animation plays its own clip (whose end event it adds) and turns the main window off while it plays.
		S104_animation_Composition composition = synthesis.composition;
		ReplaceField(composition, "anim", composition.gameObject.AddComponent<Animation>());
		SetObject(composition, "synthesisMain", main.gameObject);
		SetObject(composition, "result", synthesis._synthesisResult.gameObject);
		composition.resultFunction = "OnSynthesisFinished";
		foreach (GameObject card in new[] { composition.card1, composition.card2, composition.card3, composition.card4, composition.card5,
			composition.card6, composition.card7, composition.card8, composition.card9, composition.card10 })
		{
			Make("front", Make("CompositionCard01_RotZ", Make("CompositionCard01_RotY", card.transform, o => { }).transform, o => { }).transform, o => { });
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
		Button(go, "_mainBaseButton", "OnTapBase");
		Button(go, "_subBaseButton", "OnTapBase");
		Button(go, "_mainMaterialButton", "OnTapMaterial");
		Button(go, "_subMaterialButton", "OnTapMaterial");
		Button(go, "_classchangeButton", "OnClasschange");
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
