/*
 * Plays the card evolution cutscene, in the same way as the synthesis one. Textures for the base,
 * material and result cards come from the S104_CardClassChange object and go into card0 to card2.
 * Loading, sound and BGM ducking follow, then the model and camera animations. The end event and
 * OnSkip both lead to CoEndAnimation, which fades out, activates the result object, sends it
 * resultFunction and fades back in.
 */
using System;
using System.Collections;
using UnityEngine;

public class S104_animation_Evolve : MonoBehaviour
{
	public enum CardSize
	{
		S = 0,
		M = 1,
		L = 2,
		X = 3
	}

	public GameObject card0;

	public GameObject card1;

	public GameObject card2;

	public Animation anim;

	public GameObject result;

	public string resultFunction;

	public GameObject main;

	public AudioClip se;

	public Camera animCam;

	public GameObject skipObject;

	public UISprite fadeSprite;

	private int _loadCount;

	private float _prevBGMVolume;

	private bool _skipEnabled;

	private bool isLoadedSound;

	private bool _isAddedEndEvent;

	public void PlayEvolve()
	{
		if (fadeSprite != null)
		{
			fadeSprite.gameObject.SetActiveRecursively(false);
		}
		if (skipObject != null)
		{
			skipObject.gameObject.SetActiveRecursively(false);
		}
		base.gameObject.SetActiveRecursively(true);
		// The animation camera stays off until all assets are ready.
		animCam.enabled = false;
		StartCoroutine(CoPlayEvolve());
	}

	public IEnumerator CoPlayEvolve()
	{
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true, false);
		TDSceneManager.instance.indicator.progress = 0f;
		Animation camanim = animCam.GetComponent<Animation>();
		camanim.Stop("Camera");
		anim.Stop("Evolve");
		TDSceneManager.instance.HideBackground();
		main.SetActiveRecursively(false);
		GameObject[] cards = new GameObject[]
		{
			card0, card1, card2
		};
		S104_CardClassChange classchange = UnityEngine.Object.FindObjectOfType(typeof(S104_CardClassChange)) as S104_CardClassChange;
		if (classchange.baseCardData != null)
		{
			LoadTexture(classchange.baseCardData.cardId, CardSize.L, card0.transform);
		}
		if (classchange.materialCardData != null)
		{
			// For a cardType 2 material, the material slot shows the base card's image instead of
			// the material's own.
			if (classchange.materialCardData.cardType == 2)
			{
				LoadTexture(classchange.baseCardData.cardId, CardSize.L, card1.transform);
			}
			else
			{
				LoadTexture(classchange.materialCardData.cardId, CardSize.L, card1.transform);
			}
		}
		if (classchange.resultCardData != null)
		{
			LoadTexture(classchange.resultCardData.cardId, CardSize.L, card2.transform);
		}
		while (_loadCount > 0)
		{
			// Progress is (2 - pending) × 0.3: one pending load shows 0.3 and none shows 0.6,
			// before it is set to 0.7.
			TDSceneManager.instance.indicator.progress = (2 - _loadCount) * 0.3f;
			yield return 0;
		}
		TDSceneManager.instance.indicator.progress = 0.7f;
		AssetBundleLoader.instance.LoadAsset("Audio_Evolve_01", onLoadSound, null, null, null, true, true);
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
		TDSoundManager.Instance.TweenBGMVolume(_prevBGMVolume * 0.25f, 0.3f);
		AnimationEvent animEvtEnd = new AnimationEvent();
		animEvtEnd.time = anim.animation["Evolve"].length;
		animEvtEnd.functionName = "AnimEventEnd";
		_skipEnabled = true;
		if (skipObject != null)
		{
			skipObject.gameObject.SetActiveRecursively(true);
		}
		animCam.enabled = true;
		if (!_isAddedEndEvent)
		{
			base.animation["Evolve"].clip.AddEvent(animEvtEnd);
			_isAddedEndEvent = true;
		}
		camanim.Play("Camera");
		anim.Play("Evolve");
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
	/// Same naming as in the synthesis scene: id 42 at size L gives Card_00042L, with the transform
	/// passed as callback data.
	/// </summary>
	public Coroutine LoadTexture(int id, CardSize size = CardSize.M, Transform trans = null)
	{
		_loadCount++;
		string bundleName = string.Format("Card_{0:D5}{1}", id, size);
		return AssetBundleLoader.instance.LoadAsset(bundleName, OnLoadTexture, null, null, trans, true, true);
	}

	/// <summary>
	/// Decrements the pending count on every callback, even without a texture, so the wait loop in
	/// CoPlayEvolve ends.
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

	/// <summary>
	/// Target of the clip's end event: it holds the last frame for one second, then runs
	/// CoEndAnimation.
	/// </summary>
	public IEnumerator AnimEventEnd()
	{
		CommonDebug.Log("AnimEventEnd");
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(CoEndAnimation());
		yield break;
	}

	/// <summary>
	/// CoEndAnimation clears _skipEnabled in the part that runs at once on start, so a second skip
	/// is ignored.
	/// </summary>
	private void OnSkip()
	{
		if (_skipEnabled)
		{
			TDSoundManager.Instance.StopSE();
			StartCoroutine(CoEndAnimation());
		}
	}

	/// <summary>
	/// Blocks skipping and stops both animations, then fades to opaque over 0.5 seconds. It shows
	/// the background, swaps in the result object, sends resultFunction, restores BGM volume, and
	/// fades back over 0.5 seconds.
	/// </summary>
	private IEnumerator CoEndAnimation()
	{
		_skipEnabled = false;
		if (skipObject != null)
		{
			skipObject.gameObject.SetActiveRecursively(false);
		}
		animCam.GetComponent<Animation>().Stop("Camera");
		anim.Stop("Evolve");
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
		TDSceneManager.instance.ShowBackground();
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
