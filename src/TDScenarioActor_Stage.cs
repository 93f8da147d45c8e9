/*
 * Stage effect actor: for each act it queues colour and alpha effects from every blend entry onto
 * the blend sprite, plus a shake on the stage layer, runs them together, and finishes the act when
 * the effect controller reports completion. Stepping forwards to StepEffect, and the actor's size
 * is the scenario player's stage size.
 */
using UnityEngine;

public class TDScenarioActor_Stage : TDScenarioActor_Basis<TDScenarioElement.Act_Stage> {
	[SerializeField]
	private UISprite _blend_Stage;
	private TDScenario.EffectController _effectController;

	public override float actorWidth {
		get {
			return this.scenarioPlayer.stageWidth;
		}
	}

	public override float actorHeight {
		get {
			return this.scenarioPlayer.stageHeight;
		}
	}
	
	public GameObject actorBody {
		get {
			return this.scenarioManager.layerStage.gameObject;
		}
	}

	protected override void OnInitializeScenario() {
		this.isAutoFinishBlankAct = true;
		this.isAutoStepNextAct = true;

		this.transform.parent = this.scenarioManager.layerStage.transform;

		this._effectController = new TDScenario.EffectController(this, OnEffectFinished);
		
		this.FinishScenarioInitialize();
	}

	protected override void OnPlayScenario(PlayData playData) {
		if (playData.act.blend != null) {
			foreach (var blend in playData.act.blend) {
				this._effectController.AddEffect(this._blend_Stage.gameObject, blend.color);
				this._effectController.AddEffect(this._blend_Stage.gameObject, blend.alpha);
			}
		}
		this._effectController.AddEffect(this.scenarioManager.layerStage, playData.act.shake);
		
		this._effectController.RunEffect();
	}

	private void OnEffectFinished(TDScenario.EffectController controller) {
		this.FinishScenarioAct();
	}

	protected override void OnStepScenario(PlayData playData) {
		this._effectController.StepEffect();
	}
}
