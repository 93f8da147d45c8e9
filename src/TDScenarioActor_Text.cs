/*
 * Dialogue text actor built on the label base: it moves the name label under the name layer and
 * itself under the text layer at fixed offsets. When an act gives a speaker name it is set, and
 * otherwise the previous name stays. The "visible" string shows or hides both panels, and then the
 * base builds the text. The act finishes when the label has finished showing.
 */
using UnityEngine;

using TDScenarioElement;
using TDScenarioElement.Text;

public class TDScenarioActor_Text : TDScenarioActor_LabelBasis<TDScenarioElement.Act_Text> {
	[SerializeField]
	private UILabel _nameLabel;
	
	protected override void OnInitializeScenario() {
		base.OnInitializeScenario();
		
		this._nameLabel.transform.parent = this.scenarioManager.layerName.transform;
		this._nameLabel.transform.localPosition = new Vector3(30.0f, 0.0f, 0.0f);

		this.transform.parent = this.scenarioManager.layerText.transform;
		this.transform.localPosition = new Vector3(39.0f, 9.0f, 0.0f);

		this.textLabel.onShowFinished += OnShowLabelsFinished;
	}
	
	protected override void OnPlayScenario(PlayData playData) {
		if (playData.act.name != null) {
			this._nameLabel.text = playData.act.name;
		}

		if (playData.act.visible != null) {
			if (playData.act.visible == "true") {
				this.scenarioManager.layerName.GetComponent<UIPanel>().enabled = true;
				this.scenarioManager.layerText.GetComponent<UIPanel>().enabled = true;
			} else if (playData.act.visible == "false") {
				this.scenarioManager.layerName.GetComponent<UIPanel>().enabled = false;
				this.scenarioManager.layerText.GetComponent<UIPanel>().enabled = false;
			}
		}

		base.OnPlayScenario(playData);
	}

	private void OnShowLabelsFinished(TDScenarioLabel label) {
		this.FinishScenarioAct();
	}
}
