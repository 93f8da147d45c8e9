/*
 * Screen-wide filter actor: it reports the stage size and the stage layer as its size and body.
 * For each act it applies every filter entry's alpha and color to one blend sprite, and it
 * finishes the act when the effects end.
 */
using UnityEngine;

using TDScenario;
using TDScenarioElement;

public class TDScenarioActor_Display : TDScenarioActor_Basis<Act_Display>
{
	[SerializeField]
	UISprite _blend_Display = null;

	TDScenario.EffectController _effectController = null;

	public override float actorWidth {
		get {	
			return scenarioPlayer.stageWidth;
		}
	}

	public override float actorHeight {
		get {
			return scenarioPlayer.stageHeight;
		}
	}

	public GameObject actorBody {
		get {
			return scenarioManager.layerStage.gameObject;
		}
	}

	protected override void OnInitializeScenario ()
	{
		_blend_Display.enabled = false;
		isAutoFinishBlankAct = true;
		isAutoStepNextAct = true;

		// Only the parent is set here; scale and position are left unchanged.
		transform.parent = scenarioManager.layerDisplay.transform;

		_effectController = new TDScenario.EffectController(this, OnEffectFinished);

		FinishScenarioInitialize ();
	}

	protected override void OnPlayScenario (PlayData playData)
	{
		_blend_Display.enabled = true;
		if (playData.act.filter != null) {
			// Every filter entry adds its effects to the same blend sprite.
			foreach (var blend in playData.act.filter) {
				_effectController.AddEffect (_blend_Display.gameObject, blend.alpha);
				_effectController.AddEffect (_blend_Display.gameObject, blend.color);
			}
		}

		_effectController.RunEffect ();
	}
	
	void OnEffectFinished (TDScenario.EffectController controller)
	{
		FinishScenarioAct ();
	}

	protected override void OnStepScenario (PlayData playData)
	{
		_effectController.StepEffect ();
	}
}
