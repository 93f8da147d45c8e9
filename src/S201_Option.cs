/*
 * Holds the options window, which slides its panel in and out and ties three volume sliders to the
 * sound manager. OnStartScene loads the sliders from the current volumes and then sets init, so
 * OnSliderChange ignores slider callbacks that come before that load. Each later change is applied
 * right away and stored in PlayerPrefs, and OnRemoveScene writes the volumes back once more and
 * saves PlayerPrefs.
 */
using UnityEngine;

public partial class S201_Option : FadeWindow {
	[SerializeField] private Animation _options;
	[SerializeField] private UISlider _sound_slider;
	[SerializeField] private UISlider _bgm_slider;
	[SerializeField] private UISlider _voice_slider;

	private bool init = false;

	#region public
	/// <summary>
	/// ShowOption and HideOption play the same "SlideOption" clip, forward to show and in reverse
	/// to hide, and leave the object enabled afterwards.
	/// </summary>
	public ActiveAnimation ShowOption() {
		return TDGameObjectUtility.PlayAnimation(_options, "SlideOption", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable);
	}

	public ActiveAnimation HideOption() {
		return TDGameObjectUtility.PlayAnimation(_options, "SlideOption", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
	}

	private void OnStartScene(){
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		var v_sound = TDSoundManager.Instance;
		_sound_slider.sliderValue = v_sound.SEVolume;
		_bgm_slider.sliderValue = v_sound.BGMVolume;
		_voice_slider.sliderValue = v_sound.VoiceVolume;
		init = true;
	}

	private void OnRemoveScene(){
		var v_sound = TDSoundManager.Instance;
		v_sound.SEVolume = _sound_slider.sliderValue;
		v_sound.BGMVolume = _bgm_slider.sliderValue;
		v_sound.VoiceVolume = _voice_slider.sliderValue;
		// Writes the keys set in OnSliderChange to disk.
		PlayerPrefs.Save();
	}

	public void OnSliderChange(){
		if(!init){ return; }

		var v_sound = TDSoundManager.Instance;
		v_sound.SEVolume = _sound_slider.sliderValue;
		v_sound.BGMVolume = _bgm_slider.sliderValue;
		v_sound.VoiceVolume = _voice_slider.sliderValue;
		// These keys hold the volumes as floats; PlayerPrefs.Save in OnRemoveScene writes them to
		// disk.
		PlayerPrefs.SetFloat("SVolume", v_sound.SEVolume);
		PlayerPrefs.SetFloat("BVolume", v_sound.BGMVolume);
		PlayerPrefs.SetFloat("VVolume", v_sound.VoiceVolume);
	}
	#endregion
}
