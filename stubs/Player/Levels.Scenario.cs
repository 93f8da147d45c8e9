// The Player's levels, continued: the scene data of the chain scene (S110), whose dialogs the story's
// issue covers with the scenario player (the scenario player's own parts: ScenarioStage in Levels.cs).
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// The chain scene's two dialogs stand beside the scene, hidden until the scene slides one in, and hand
	/// the next step to each other; each slides with its animation, and its buttons send to it.
	/// </summary>
	static void ChainScene(GameObject go)
	{
		S110_ChainDialog first = go.GetComponent<S110_Chain>().dialog;
		S110_ChainDialog second = first.nextDialog;
		SetPart(second, "nextDialog", first);
		foreach (S110_ChainDialog dialog in new[] { first, second })
		{
			dialog.gameObject.AddComponent<Animation>();
			Button(dialog.gameObject, dialog.yesButton.name, "OnYes");
			Button(dialog.gameObject, dialog.noButton.name, "OnNo");
			Button(dialog.gameObject, dialog.okButton.name, "OnOk");
			Outside(go, dialog.gameObject);
		}
	}
}
