/*
 * Narration actor built on the label base: it sits in the narration layer, aligns text left, right
 * or by default center, and after each label refresh starts position and alpha effects. An act
 * finishes only when both the label and the effect are done, because each completion callback
 * checks the other side and the last one to finish calls FinishScenarioAct. An act with no text
 * fades the existing labels out over 0.2 s instead of building text.
 */
using UnityEngine;

using TDScenarioElement;
using TDScenarioElement.Text;

public class TDScenarioActor_Narration : TDScenarioActor_LabelBasis<TDScenarioElement.Act_Narration> {
	private TDScenario.EffectController _effectController;

	public override float actorWidth {
		get {
			return base.actorWidth + 50.0f;
		}
	}
	
	protected override void OnInitializeScenario() {
		base.OnInitializeScenario();
		
		this._effectController = new TDScenario.EffectController(this, OnEffectFinished);

		this.transform.parent = this.scenarioManager.layerNarration.transform;
		this.transform.localPosition = new Vector3(0.0f, 0.0f, 0);
		
		this.isAutoStepNextAct = true;
		this.isAutoFinishBlankAct = true;
		
		this.textLabel.textAlignment = TextAlignment.Center;
		this.textLabel.onShowFinished += OnShowLabelFinished;
		this.textLabel.onRefreshed += this.OnLabelRefreshed;
		this.textLabel.onFadeOutFinished += OnFadeoutLabelFinished;
	}
	
	private void OnLabelRefreshed(TDScenarioLabel label) {
		this._effectController.AddEffect(this.gameObject, this.currentPlayData.act.position);
		this._effectController.AddEffect(this.gameObject, this.currentPlayData.act.alpha);
		
		// RunEffect is started through Invoke with zero delay rather than directly inside the
		// refresh callback.
		this.Invoke("RunEffect", 0.0f);
	}

	private void RunEffect() {
		this._effectController.RunEffect();
	}

	protected override void OnPlayScenario(PlayData playData) {
		switch (playData.act.alignment) {
		case "left":
			this.textLabel.textAlignment = TextAlignment.Left;
			break;

		case "right":
			this.textLabel.textAlignment = TextAlignment.Right;
			break;

		default:
			this.textLabel.textAlignment = TextAlignment.Center;
			break;
		}
		
		if (playData.act.text == null || string.IsNullOrEmpty(playData.act.text[0])) {
			this.gameObject.SetActive(true);
			this.textLabel.isWaitDelay = true;
			this.textLabel.FadeOutLabels(0.2f);
		} else {
			base.OnPlayScenario(playData);
		}
	}

	private void OnShowLabelFinished(TDScenarioLabel label) {
		if (! _effectController.isRunning) {
			this.FinishScenarioAct();
		}
	}

	private void OnFadeoutLabelFinished(TDScenarioLabel label) {
		if (! _effectController.isRunning) {
			this.FinishScenarioAct();
		}
	}

	private void OnEffectFinished(TDScenario.EffectController controller) {
		if (! this.textLabel.isBusy) {
			this.FinishScenarioAct();
		}
	}
}
