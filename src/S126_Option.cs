/*
 * Binds three sliders to the sound effect, BGM and voice volumes of TDSoundManager. OnStartScene
 * loads the current volumes into the sliders and sets init. From then on, OnSliderChange copies
 * slider values to the manager and the SVolume, BVolume and VVolume preferences. OnRemoveScene
 * copies them once more and saves PlayerPrefs.
 */
using UnityEngine;

public class S126_Option : MonoBehaviour
{
	[SerializeField]
	private	UISlider _sound_slider;
	[SerializeField]
	private	UISlider _bgm_slider;
	[SerializeField]
	private	UISlider _voice_slider;
	/// <summary>
	/// Until OnStartScene has filled the sliders, slider changes are not written to the manager or
	/// preferences.
	/// </summary>
	private	bool	init = false;

	private	void	OnStartScene()
	{
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		NaviCharacter.main.HideCharacter( NaviCharacter.Position.None, true);
		TDSoundManager	s = TDSoundManager.Instance;
		_sound_slider.sliderValue = s.SEVolume;
		_bgm_slider.sliderValue   = s.BGMVolume;
		_voice_slider.sliderValue = s.VoiceVolume;
		this.init = true;
	}
	private	void	OnRemoveScene()
	{
		TDSoundManager	s = TDSoundManager.Instance;
		s.SEVolume  = _sound_slider.sliderValue;
		s.BGMVolume = _bgm_slider.sliderValue;
		s.VoiceVolume = _voice_slider.sliderValue;
		PlayerPrefs.Save ();
	}
	public	void OnSliderChange()
	{
		if (!this.init)
			return	;
		TDSoundManager	s = TDSoundManager.Instance;
		s.SEVolume  = _sound_slider.sliderValue;
		s.BGMVolume = _bgm_slider.sliderValue;
		s.VoiceVolume = _voice_slider.sliderValue;
		PlayerPrefs.SetFloat ("SVolume", s.SEVolume);
		PlayerPrefs.SetFloat ("BVolume", s.BGMVolume);
		PlayerPrefs.SetFloat ("VVolume", s.VoiceVolume);
	}
}
