/*
 * Background actor: it moves onto the background layer, shows the act's image on the main texture
 * and plays the act's alpha and color effects. It finishes the act when the effect controller
 * calls back.
 */
using UnityEngine;

using TDScenario;
using TDScenarioElement;

public class TDScenarioActor_Bg : TDScenarioActor_Basis<Act_Background>
{
	[SerializeField]
	UITexture _texture_main = null;
	[SerializeField]
	UITexture _texture_sub = null;
	TDScenario.EffectController _effectController = null;

	protected override void OnInitializeScenario ()
	{
		transform.parent = scenarioManager.layerBg.transform;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;

		gameObject.SetActive (true);
		isAutoFinishBlankAct = true;
		isAutoStepNextAct = true;

		// The controller calls OnEffectFinished once its effects complete, and that moves the base
		// class on to the next act.
		_effectController = new TDScenario.EffectController(this, OnEffectFinished);
		_texture_main.enabled = false;
		_texture_sub.enabled = false;

		FinishScenarioInitialize ();
	}

	protected override void OnPlayScenario (PlayData playData)
	{
		_texture_main.enabled = true;
		if (playData.act.image != null) {
			_texture_main.mainTexture = scenarioResouce.resouceBg.GetTexture (playData.act.image.number);
			if (_texture_main.mainTexture != null) {
				// The quad is sized from a 960 by 640 base scaled by the UV rect, so a uvRect
				// width of 0.5 gives an x scale of 480.
				var scale = _texture_main.cachedTransform.localScale;
				scale.x = 960f * _texture_main.uvRect.width;
				scale.y = 640f * _texture_main.uvRect.height;
				scale.z = 1f;
				_texture_main.cachedTransform.localScale = scale;
			}
		}
		
		_effectController.AddEffect (_texture_main.gameObject, playData.act.alpha);
		_effectController.AddEffect (_texture_main.gameObject, playData.act.color);
		_effectController.RunEffect ();
	}

	protected override void OnStepScenario (PlayData playData)
	{
		_effectController.StepEffect ();
	}

	void OnEffectFinished (TDScenario.EffectController controller)
	{
		FinishScenarioAct ();
	}
}
