/*
 * Plays the card synthesis cutscene. PlayComposition activates the scene and starts
 * CoPlayComposition. That coroutine loads the base card texture into the base and result objects,
 * and material card textures into up to 10 slots taken from the S104_CardSynthesis object. It
 * waits for every load and the sound effect, ducks the BGM, and plays the model and camera
 * animations. Both the end event and OnSkip lead to EndAnimation, which fades out, activates the
 * result object, sends it resultFunction, restores BGM volume and fades back in.
 */
using System;
using System.Collections;
using UnityEngine;

public class S104_animation_Composition : MonoBehaviour
{
	public enum CardSize
	{
		S = 0,
		M = 1,
		L = 2,
		X = 3
	}

	public GameObject cardBase;

	public GameObject card1;

	public GameObject card2;

	public GameObject card3;

	public GameObject card4;

	public GameObject card5;

	public GameObject card6;

	public GameObject card7;

	public GameObject card8;

	public GameObject card9;

	public GameObject card10;

	public GameObject cardResult;

	public Animation anim;

	public GameObject result;

	public GameObject synthesisMain;

	public string resultFunction;

	public AudioClip se;

	public Animation cameraAnimation;

	public GameObject skipObject;

	public UISprite fadeSprite;

	/// <summary>
	/// Count of texture loads still pending: incremented in LoadTexture and decremented in
	/// OnLoadTexture.
	/// </summary>
	private int _loadCount;

	private float _prevBGMVolume;

	/// <summary>
	/// True only while the animation is playing, so skipping and the normal end cannot both run the
	/// ending.
	/// </summary>
	private bool _skipEnabled;

	private bool isLoadedSound;

	private bool _isAddedEndEvent;

	public void PlayComposition()
	{
		if (fadeSprite != null)
		{
			fadeSprite.gameObject.SetActiveRecursively(false);
		}
		if (skipObject != null)
		{
			skipObject.gameObject.SetActiveRecursively(false);
		}
		// The camera stays disabled until every asset is loaded, so a partly textured scene is not
		// shown.
		Camera component = cameraAnimation.GetComponent<Camera>();
		if (component != null)
		{
			component.enabled = false;
		}
		base.gameObject.SetActiveRecursively(true);
		StartCoroutine("CoPlayComposition");
	}

	private IEnumerator CoPlayComposition()
	{
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true, false);
		anim.Stop("Composition");
		cameraAnimation.Stop("Camera");
		TDSceneManager.instance.HideBackground();
		synthesisMain.SetActiveRecursively(false);
		GameObject[] cards = new GameObject[]
		{
			card1, card2, card3, card4, card5, card6, card7, card8, card9, card10
		};
		S104_CardSynthesis synthesis = UnityEngine.Object.FindObjectOfType(typeof(S104_CardSynthesis)) as S104_CardSynthesis;
		if (synthesis.baseCard != null)
		{
			LoadTexture(synthesis.baseCard.cardId, CardSize.L, cardBase.transform);
			LoadTexture(synthesis.baseCard.cardId, CardSize.L, cardResult.transform);
		}
		// Material card i goes into the front face of slot i+1; with 3 materials, card4 to card10
		// are hidden.
		for (int i = 0; i < synthesis.materialCards.Count; i++)
		{
			LoadTexture(synthesis.materialCards[i].cardId, CardSize.L, GetMatrialCardObject(cards[i]));
		}
		for (int j = synthesis.materialCards.Count; j < 10; j++)
		{
			cards[j].SetActiveRecursively(false);
		}
		// Progress grows 0.07 per frame while textures load, then is set to 0.7 before the sound
		// loads.
		while (_loadCount > 0)
		{
			TDSceneManager.instance.indicator.progress += 0.07f;
			yield return 0;
		}
		TDSceneManager.instance.indicator.progress = 0.7f;
		AssetBundleLoader.instance.LoadAsset("Audio_Composition_01", onLoadSound, null, null, null, true, true);
		// onLoadSound sets isLoadedSound even when no clip arrives, and a null se skips the
		// readiness wait.
		while (!isLoadedSound)
		{
			yield return 0;
		}
		while (se != null && !se.isReadyToPlay)
		{
			yield return 0;
		}
		TDSceneManager.instance.indicator.progress = 1f;
		yield return new WaitForSeconds(0.3f);
		TDSceneManager.instance.indicator.HideIndicator();
		TDSoundManager.Instance.PlayAudio(se);
		_prevBGMVolume = TDSoundManager.Instance.BGMVolume;
		// BGM drops to a quarter of its current volume; _prevBGMVolume keeps the old level for
		// EndAnimation to restore.
		TDSoundManager.Instance.TweenBGMVolume(_prevBGMVolume * 0.25f, 0.3f);
		Camera cam = cameraAnimation.GetComponent<Camera>();
		if (cam != null)
		{
			cam.enabled = true;
		}
		_skipEnabled = true;
		if (skipObject != null)
		{
			skipObject.gameObject.SetActiveRecursively(true);
		}
		// An end event placed at the clip's length triggers AnimEventEnd when playback finishes. It
		// is added on the first play only.
		AnimationEvent animEvtEnd = new AnimationEvent();
		animEvtEnd.time = anim.animation["Composition"].length;
		animEvtEnd.functionName = "AnimEventEnd";
		if (!_isAddedEndEvent)
		{
			base.animation["Composition"].clip.AddEvent(animEvtEnd);
			_isAddedEndEvent = true;
		}
		anim.Play("Composition");
		cameraAnimation.Play("Camera");
	}

	public void onLoadSound(UnityEngine.Object assetBundle, object data = null)
	{
		if (assetBundle != null)
		{
			AudioClip audioClip = assetBundle as AudioClip;
			if (audioClip != null)
			{
				se = audioClip;
			}
		}
		isLoadedSound = true;
	}

	/// <summary>
	/// Builds the bundle name from a five-digit padded id and the size name, for example 42 with L
	/// gives Card_00042L. The target transform is passed as callback data.
	/// </summary>
	public Coroutine LoadTexture(int id, CardSize size = CardSize.M, Transform trans = null)
	{
		_loadCount++;
		string bundleName = string.Format("Card_{0:D5}{1}", id, size);
		return AssetBundleLoader.instance.LoadAsset(bundleName, OnLoadTexture, null, null, trans, true, true);
	}

	/// <summary>
	/// Applies the loaded texture to the transform's renderer. The counter is decremented on every
	/// callback, even one with no texture, so the wait loop cannot stall on a missing asset.
	/// </summary>
	private void OnLoadTexture(UnityEngine.Object assetBundle, object data = null)
	{
		if (assetBundle != null && data != null)
		{
			Texture texture = assetBundle as Texture;
			if (texture != null)
			{
				Transform transform = data as Transform;
				if (transform != null)
				{
					transform.renderer.material.mainTexture = texture;
				}
			}
		}
		_loadCount--;
	}

	private Transform GetMatrialCardObject(GameObject obj)
	{
		return obj.transform.FindChild("CompositionCard01_RotY").FindChild("CompositionCard01_RotZ").FindChild("front");
	}

	public void AnimEventEnd()
	{
		CommonDebug.Log("AnimEventEnd");
		StartCoroutine(CoEndAnimation());
	}

	/// <summary>
	/// Reached from the end event: it blocks skipping at once, then holds the last frame for one
	/// second before EndAnimation.
	/// </summary>
	private IEnumerator CoEndAnimation()
	{
		_skipEnabled = false;
		if (skipObject != null)
		{
			skipObject.gameObject.SetActiveRecursively(false);
		}
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(EndAnimation());
		yield break;
	}

	/// <summary>
	/// Works only while _skipEnabled, which it clears first; it stops the sound effect and ends
	/// immediately without the one-second hold.
	/// </summary>
	private void OnSkip()
	{
		if (_skipEnabled)
		{
			_skipEnabled = false;
			if (skipObject != null)
			{
				skipObject.gameObject.SetActiveRecursively(false);
			}
			TDSoundManager.Instance.StopSE();
			StartCoroutine(EndAnimation());
		}
	}

	/// <summary>
	/// Fades the overlay to opaque over 0.5 seconds, swaps this scene for the result object, then
	/// fades back over 0.5 seconds. The background, animations and BGM volume are restored along
	/// the way.
	/// </summary>
	private IEnumerator EndAnimation()
	{
		TDSceneManager.instance.ShowBackground();
		anim.Stop("Composition");
		cameraAnimation.Stop("Camera");
		if (fadeSprite != null)
		{
			fadeSprite.alpha = 0f;
			fadeSprite.gameObject.SetActiveRecursively(true);
			TweenAlpha tw = TweenAlpha.Begin(fadeSprite.gameObject, 0.5f, 1f);
			while (tw.enabled)
			{
				yield return 0;
			}
		}
		base.gameObject.SetActiveRecursively(false);
		result.SetActiveRecursively(true);
		result.SendMessage(resultFunction, null, SendMessageOptions.DontRequireReceiver);
		TDSoundManager.Instance.TweenBGMVolume(_prevBGMVolume, 0.5f);
		if (fadeSprite != null)
		{
			fadeSprite.alpha = 1f;
			TweenAlpha tw = TweenAlpha.Begin(fadeSprite.gameObject, 0.5f, 0f);
			while (tw.enabled)
			{
				yield return 0;
			}
			fadeSprite.gameObject.SetActiveRecursively(false);
		}
		yield break;
	}
}
