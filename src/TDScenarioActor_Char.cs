/*
 * Character actor: it sets relativeId from its characterId, so it only receives acts for that
 * character. It applies each act's position, scale, shake, color and alpha through an effect
 * controller. On an image change, the shown sprite is copied into the sub sprite, and the two can
 * crossfade with TweenAlpha components registered on the same controller. The act therefore
 * finishes only after those fades end too.
 */
using UnityEngine;

using TDScenario;
using TDScenarioElement;

public class TDScenarioActor_Char : TDScenarioActor_Basis<Act_Character>
{
	[SerializeField]
	string _characterId = null;
	public string characterId {
		get {
			return _characterId;
		}
		set {
			_characterId = value;
		}
	}

	[SerializeField]
	UISprite _sprite_Main = null;
	[SerializeField]
	UISprite _sprite_Sub = null;
	[SerializeField]
	GameObject _layer = null;
	TDScenario.EffectController _effectController = null;

	public GameObject actorBody {
		get {
			return gameObject;
		}
	}

	public override float actorWidth {
		get {
			return _sprite_Main.transform.localScale.x * this.transform.localScale.x;
		}
	}

	public override float actorHeight {
		get {
			return _sprite_Main.transform.localScale.y * this.transform.localScale.y;
		}
	}

	protected override void OnInitializeScenario ()
	{
		_effectController = new TDScenario.EffectController(this, OnEffectFinished);
		
		transform.parent = scenarioManager.layerChar.transform;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;

		// Main draws above sub, and sub only holds the outgoing image during a change.
		_sprite_Main.depth = 1;
		_sprite_Main.alpha = 0;
		_sprite_Main.gameObject.SetActive (false);
		
		_sprite_Sub.depth = 0;
		_sprite_Sub.alpha = 0;
		_sprite_Sub.gameObject.SetActive (false);

		isAutoStepNextAct = true;
		isAutoFinishBlankAct = true;

		relativeId = _characterId;
			
		FinishScenarioInitialize ();
	}

	protected override void OnPlayScenario (PlayData playData)
	{
		_effectController.AddEffect (gameObject, playData.act.position);
		_effectController.AddEffect (_layer, playData.act.scale);
		_effectController.AddEffect (_sprite_Main.gameObject, playData.act.shake);
		_effectController.AddEffect (_sprite_Main.gameObject, playData.act.color);

		// The result of AddEffect is negated: when it reports false for the alpha effect,
		// ChangeAtlas runs its own crossfade.
		bool forceAlphaTo1 = !_effectController.AddEffect (_sprite_Main.gameObject, playData.act.alpha);
		ChangeAtlas (playData.act.image, forceAlphaTo1);

		_effectController.RunEffect ();
	}

	protected override void OnStepScenario (PlayData playData)
	{		
		_effectController.StepEffect ();
	}

	void ChangeAtlas (Effect_Image effect, bool isFade)
	{
		if (effect.number == null && effect.pattern == null)
			return;

		var atlas = scenarioResouce.resouceChar.GetAtlas (effect.number);
		if (atlas == null)
			return;

		var name = TDAssetName.GetCharacterTexture (
			scenarioParam.GetValue (effect.number, 0),
			scenarioParam.GetValue (effect.pattern, 1));

		// Choosing the same atlas and sprite again changes nothing and starts no crossfade.
		if (atlas == _sprite_Main.atlas && _sprite_Main.spriteName == name)
			return;

		// For the first image there is nothing to fade out, so main is simply shown at full alpha.
		if (_sprite_Main.atlas == null) {
			_sprite_Main.atlas = atlas;
			_sprite_Main.gameObject.SetActive (true);
			_sprite_Main.alpha = 1;
			_sprite_Main.spriteName = name;
			_sprite_Main.MakePixelPerfect ();
		} else {
			// For later images the previous one moves to sub, so it can fade out beneath the new
			// main.
			_sprite_Sub.atlas = _sprite_Main.atlas;
			_sprite_Sub.spriteName = _sprite_Main.spriteName;
			_sprite_Main.atlas = atlas;
			_sprite_Main.spriteName = name;
			_sprite_Main.MakePixelPerfect ();
			_sprite_Sub.MakePixelPerfect ();
		}
		
		float duration = scenarioParam.GetTime (effect.duration);
		// Fades run only when requested and when the duration is positive; otherwise the swap is
		// instant.
		if (isFade && duration > 0) {
			var tweenMain = _sprite_Main.gameObject.GetComponent <TweenAlpha> ();
			var tweenSub = _sprite_Sub.atlas != null ? _sprite_Sub.gameObject.GetComponent <TweenAlpha> () : null;
			
			if (tweenSub != null) {
				_sprite_Sub.gameObject.SetActive (true);
				// Sub copies main's alpha before main is reset to 0 below; with these steps
				// swapped, sub would fade out from 0.
				_sprite_Sub.alpha = _sprite_Main.alpha;
				tweenSub.Reset ();
				tweenSub.from = _sprite_Sub.alpha;
				tweenSub.to = 0;
				tweenSub.delay = 0;
				tweenSub.duration = duration;
				_effectController.AddTweener (tweenSub);
			}
			
			if (tweenMain != null) {
				_sprite_Main.gameObject.SetActive (true);
				_sprite_Main.alpha = 0;
				tweenMain.Reset ();
				tweenMain.from = 0;
				tweenMain.to = 1;
				tweenMain.delay = 0;
				tweenMain.duration = duration;
				_effectController.AddTweener (tweenMain);
			}
		}
	}	

	void OnEffectFinished (TDScenario.EffectController controller)
	{
		// Marks the main sprite as changed before the base class moves on to the next act.
		_sprite_Main.MarkAsChanged ();
		FinishScenarioAct ();
	}
}
