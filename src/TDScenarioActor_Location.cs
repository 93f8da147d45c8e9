/*
 * Shows the act's location name in a label under the location layer, and shows or hides that
 * layer's UIPanel from the act's "visible" string, leaving the panel unchanged for any other
 * value. Each act finishes as soon as it plays, and stepping does nothing.
 */
using UnityEngine;

public class TDScenarioActor_Location : TDScenarioActor_Basis<TDScenarioElement.Act_Location> {
	[SerializeField]
	private UILabel _label;

	protected override void OnInitializeScenario() {
		this.transform.parent = this.scenarioManager.layerLocation.transform;
		this.transform.localScale = Vector3.one;
		this.transform.localPosition = new Vector3(0.0f, 0.0f, 0);
		
		this.gameObject.SetActive(true);

		this.isAutoFinishBlankAct = true;
		this.isAutoStepNextAct = true;
		
		this._label.gameObject.AddComponent<TweenAlpha>();

		this.FinishScenarioInitialize();
	}

	protected override void OnPlayScenario(PlayData playData) {
		if (playData.act.name != null) {
			// The one-second fade-in from transparent runs only when the label was empty, so
			// replacing one name with another skips the fade.
			if (this._label.text == string.Empty) {
                TweenAlpha alpha = this._label.gameObject.GetComponent<TweenAlpha>();
                alpha.Reset();
                alpha.duration = 1.0f;
                alpha.from = 0.0f;
                alpha.to = 1.0f;
                alpha.Play(true);
            }
			this._label.text = playData.act.name;
		} else {
			this._label.text = string.Empty;
		}
		
		if (playData.act.visible != null) {
			if (playData.act.visible == "true") {
				this.scenarioManager.layerLocation.GetComponent<UIPanel>().enabled = true;
			} else if (playData.act.visible == "false") {
				this.scenarioManager.layerLocation.GetComponent<UIPanel>().enabled = false;
			}
		}

		this.FinishScenarioAct();
	}

	protected override void OnStepScenario(PlayData playData) {
	}
}
