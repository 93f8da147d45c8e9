/*
 * Plays scenario sound acts on an AudioSource. A shot act fires its clip at the main camera from a
 * coroutine, a play act loads the clip, sets looping and starts it, and a stop act marks the
 * source to stop. Volume goes through a TweenVolumeEnabled created on the first non-shot act: a
 * stop with a fade stops the source when the fade finishes, and a stop without one stops it at
 * once. Every act finishes inside OnPlayScenario without waiting for the audio.
 */
using UnityEngine;
using System.Collections;

public class TDScenarioActor_Sound : TDScenarioActor_Basis<TDScenarioElement.Act_Sound> {
	[SerializeField]
	private AudioSource _audioSource;
	private TweenVolumeEnabled _tweenVolume;
	private bool _isStop;

	public string soundId {
		get; set;
	}

	protected override void OnInitializeScenario() {
		this.transform.parent = this.scenarioManager.layerChar.transform;
		this.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		this.isAutoStepNextAct = true;
		this.isAutoFinishBlankAct = true;

		this.transform.parent = this.scenarioManager.layerStage.transform;
		
		this.relativeId = this.soundId;

		this.FinishScenarioInitialize();
	}

	protected override void OnPlayScenario(PlayData playData) {
		AudioSource audioSource = this.GetComponent<AudioSource>();
		
		if (playData.act.shot != null) {
			this.StartCoroutine("CoShotSound", playData.act);
			this.FinishScenarioAct();
			return;
		}
		
		if (this._tweenVolume == null) {
			this._tweenVolume = this.gameObject.AddComponent<TweenVolumeEnabled>();
			this._tweenVolume.onFinished = this.OnFadeFinished;
		} else {
			this._tweenVolume.Reset();
			this._tweenVolume.duration = 0.0f;
			this._tweenVolume.delay = 0.0f;
			this._tweenVolume.Play(true);
		}
		
		TDScenarioElement.Effect_Fade volumeFade = null;
		if (playData.act.play != null) {
			this.StopCoroutine("CoLoopMonitoring");
			this._isStop = false;

			AudioClip audioClip = this.scenarioResouce.resouceSound.GetAudioClip(playData.act.relativeId);
			
			this._audioSource.clip = audioClip;
			this._audioSource.volume = 1.0f;
			
			volumeFade = playData.act.play.volume;
			
			// A loop value of 0 loops endlessly through the AudioSource; above 1 it plays once and
			// CoLoopMonitoring replays the rest, so 3 gives three plays in total; the default of 1
			// plays once.
			int loop = this.scenarioPlayer.scenarioParam.GetValue(playData.act.play.loop, 1);
			if (loop == 0) {
				this._audioSource.loop = true;
			} else {
				this._audioSource.loop = false;
			}
			
			this._audioSource.Play();

			if (loop > 1) {
				this.StartCoroutine("CoLoopMonitoring", loop - 1);
			}
			
		} else if (playData.act.stop != null) {
			this.StopCoroutine("CoShotSound");
			this._isStop = true;
		}

		// A fade given inside play takes precedence over the act-level volume fade.
		if (volumeFade == null) {
			volumeFade = playData.act.volume;
		}
		if (volumeFade != null) {
			this._audioSource.volume = this.scenarioParam.GetValue(volumeFade.from, this._audioSource.volume);
			this._tweenVolume.delay = this.scenarioParam.GetTime(volumeFade.delay);
			this._tweenVolume.duration = this.scenarioParam.GetTime(volumeFade.duration);
			this._tweenVolume.method = this.scenarioParam.GetUITweenerMethod(volumeFade.method);
			// Music is scaled with BGM volume and everything else with SE volume.
			if (playData.act.music != null) {
				this._tweenVolume.from = this.scenarioParam.GetSoundBGMVolume(volumeFade.from, this._audioSource.volume);
				this._tweenVolume.to = this.scenarioParam.GetSoundBGMVolume(volumeFade.to, this._tweenVolume.from);
			} else {
				this._tweenVolume.from = this.scenarioParam.GetSoundSEVolume(volumeFade.from, this._audioSource.volume);
				this._tweenVolume.to = this.scenarioParam.GetSoundSEVolume(volumeFade.to, this._tweenVolume.from);
			}
			this._tweenVolume.Play(true);
		} else if (this._isStop) {
			this.StopCoroutine("CoLoopMonitoring");
			this._audioSource.Stop();
		}

		this.FinishScenarioAct();
	}

	private IEnumerator CoShotSound(TDScenarioElement.Act_Sound act) {
		AudioClip clip = this.scenarioResouce.resouceSound.GetAudioClip(act.relativeId);
		if (clip == null) {
			yield break;
		}

		float delay = this.scenarioParam.GetTime(act.shot.delay);
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		
		float duration = this.scenarioParam.GetTime(act.shot.duration);
		float volume = this.scenarioParam.GetSoundSEVolume(act.shot.volume, 1.0f);
		int count = this.scenarioParam.GetValue(act.shot.count, 0);
		// A count of 0 becomes -1, which repeats the shot until a stop act stops this coroutine; a
		// count of 3 plays three times, waiting duration between plays, or one frame when duration
		// is 0.
		if (count == 0) {
			count = -1;
		}

		while (count == -1 || count-- > 0) {
			AudioSource.PlayClipAtPoint(clip, Camera.mainCamera.transform.position, volume);
			if (duration > 0) {
				yield return new WaitForSeconds(duration);
			} else {
				yield return 0;
			}
		}
	}

	private IEnumerator CoLoopMonitoring(int count) {
		while (count > 0) {
			// Waits for the current pass to end before starting the next one, counting down the
			// extra plays.
			while (this._audioSource.isPlaying) {
				yield return 0;
			}
			count--;
			this._audioSource.Play();
		}
	}

	private void OnFadeFinished(UITweener tweener) {
		if (this._isStop) {
			this.StopCoroutine("CoLoopMonitoring");
			this._audioSource.Stop();
		}
	}

	protected override void OnStepScenario(PlayData playData) {
	}
}
