/*
 * Plays the synthesis animation using the choices held by the Tutorial_CardSynthesis in the scene.
 * It hides the main UI and loads textures for the base card (onto both the base and result cards)
 * and for each material. It hides unused card objects and shows a loading indicator until every
 * pending load and the sound effect are done. Then it dims the BGM and plays the camera and
 * composition clips. A clip-end event calls AnimEventEnd, which fades out, swaps to the result
 * object, sends it resultFunction, restores the BGM and fades back in.
 */
using UnityEngine;
using System;
using System.Collections;

public class Tutorial_CardSynthesis_AnimationComposition : MonoBehaviour
{
	public enum CardSize
	{
		S,
		M,
		L,
		X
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
	public Camera animCamera;
	
	public string resultFunction;

	public AudioClip se;
	/// <summary>
	/// Increased by each LoadTexture call and decreased in OnLoadTexture even when the asset fails,
	/// so the wait loop still ends.
	/// </summary>
	int _loadCount = 0;
	//再生中のBGMボリュームを一時退避
	float _prevBGMVolume;

	public UISprite fadeSprite;
	
	public void PlayComposition()
	{
		fadeSprite.gameObject.SetActiveRecursively(false);
		gameObject.SetActiveRecursively(true);
		//線のアニメーション
		StartCoroutine("CoPlayComposition");
	}

	IEnumerator CoPlayComposition()
	{
		animCamera.enabled = false;
		animCamera.GetComponent<Animation>().Stop("Camera");

		anim.Stop("Composition");
		TDSceneManager.instance.HideBackground();
		synthesisMain.SetActiveRecursively(false);
		// Slot i shows materialCards[i], so more than 10 materials would run past this array.
		// Selection is capped at 10.
		GameObject[] cards = {card1, card2, card3, card4, card5, card6, card7, card8, card9, card10};
		Tutorial_CardSynthesis synthesis = FindObjectOfType(typeof(Tutorial_CardSynthesis)) as Tutorial_CardSynthesis;
		TDSceneManager.instance.indicator.ShowIndicator (Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage);
		if (synthesis.baseCard != null)
		{
			//合成先カードのロード
			LoadTexture(synthesis.baseCard.cardId, CardSize.L, cardBase.transform);
			//合成先決定カードのロード
			LoadTexture(synthesis.baseCard.cardId, CardSize.L, cardResult.transform);
		}
		
		//素材カードのロード
		for(int i = 0; i < synthesis.materialCards.Count;i++)
		{
			LoadTexture(synthesis.materialCards[i].cardId, CardSize.L, GetMatrialCardObject(cards[i]));
		}
		
		//作っていない素材カードは非表示
		for(int i = synthesis.materialCards.Count; i < 10; i++)
		{
			cards[i].SetActiveRecursively(false);
		}
		
		while (_loadCount > 0)
		{
			// Progress is 1 − pending ÷ material count. For example, 2 pending with 4 materials
			// gives 0.5.
			TDSceneManager.instance.indicator.progress = 1f - ((float)_loadCount/synthesis.materialCards.Count);
			yield return 0;
		}
		TDSceneManager.instance.indicator.progress = 0.7f;
		AssetBundleLoader.instance.LoadAsset("Audio_Composition_01", new AssetBundleLoader.LoadAssetHandler(onLoadSound));
		// onLoadSound sets the flag even when loading fails. In that case se keeps its earlier
		// value.
		while (!isLoadedSound)
		{
			yield return 0;
		}

		while (se != null && !se.isReadyToPlay)
		{
			yield return 0;
		}

		TDSceneManager.instance.indicator.progress = 1f;
		yield return new WaitForSeconds (0.3f);
		TDSceneManager.instance.indicator.HideIndicator();

		AnimationEvent animEvtEnd = new AnimationEvent();
		// An event at the clip's end calls AnimEventEnd. It is added on the first play only, so
		// replaying does not stack more events.
		animEvtEnd.time = anim.animation["Composition"].length;
		animEvtEnd.functionName = "AnimEventEnd";
		if (!_isAddedEndEvent)
		{
			animation["Composition"].clip.AddEvent(animEvtEnd);
			_isAddedEndEvent = true;
		}

		TDSoundManager.Instance.PlayAudio(se);
		
		// Saves the BGM volume and dims it to a quarter over 0.3 s. For example, 0.8 drops to 0.2.
		_prevBGMVolume = TDSoundManager.Instance.BGMVolume;
		TDSoundManager.Instance.TweenBGMVolume(_prevBGMVolume * 0.25f, 0.3f);
		
		animCamera.enabled = true;
		animCamera.GetComponent<Animation>().Play("Camera");

		anim.Play("Composition");
	}
	bool isLoadedSound = false;
	bool _isAddedEndEvent = false;
	
	public void onLoadSound(UnityEngine.Object assetBundle, object data = null)
	{
		if (assetBundle != null)
		{
			AudioClip audio = assetBundle as AudioClip;
			if (audio != null)
			{
				se = audio;
			}
		}
		
		isLoadedSound = true;
	}
	
	public Coroutine LoadTexture(int id, CardSize size = CardSize.M, Transform trans = null)
	{
		_loadCount ++;
		// The id is padded to five digits and followed by the size name. For example, id 123 with
		// size L gives "Card_00123L".
		string assetName = string.Format ("Card_{0:D5}{1}", id, size);
		// The target transform is passed as the last argument, and OnLoadTexture reads its data
		// back as a Transform.
		return AssetBundleLoader.instance.LoadAsset (assetName, new AssetBundleLoader.LoadAssetHandler (OnLoadTexture),null,null,trans);
	}
	
	private void OnLoadTexture(UnityEngine.Object assetBundle, object data = null)
	{
		if (assetBundle != null && data != null)
		{
			Texture texture = assetBundle as Texture;
			if (texture != null)
			{
				Transform trans = data as Transform;
				if(trans != null)
				{
					trans.renderer.material.mainTexture = texture;
				}
			}
		}
		_loadCount --;
	}
	
	private Transform GetMatrialCardObject(GameObject obj)
	{
		// Looks up the front face through a fixed chain of child names under each card object.
		return obj.transform.FindChild("CompositionCard01_RotY").FindChild("CompositionCard01_RotZ").FindChild ("front");
	}

	//実行されないためPublic化
	public void AnimEventEnd()
	{
		CommonDebug.Log("AnimEventEnd");
		StartCoroutine(EndAnimation());
	}
	
	private IEnumerator EndAnimation()
	{
		// The objects are swapped only after the fade reaches full opacity, so the change is
		// hidden behind the sprite.
		TDSceneManager.instance.ShowBackground();
		
		if (fadeSprite != null)
		{
			fadeSprite.alpha = 0f;
			fadeSprite.gameObject.SetActiveRecursively(true);
			TweenAlpha tw = TweenAlpha.Begin(fadeSprite.gameObject, 0.3f, 1f);
			while (tw.enabled)
			{
				yield return 0;
			}
		}
		
		gameObject.SetActiveRecursively(false);
		result.SetActiveRecursively(true);
		// The method name comes from the inspector. With DontRequireReceiver, nothing happens if
		// no component on the result object has that method.
		result.SendMessage(resultFunction, null, SendMessageOptions.DontRequireReceiver);
		
		TDSoundManager.Instance.TweenBGMVolume(_prevBGMVolume, 0.5f);
		
		if (fadeSprite != null)
		{
			fadeSprite.alpha = 1f;
			TweenAlpha tw = TweenAlpha.Begin(fadeSprite.gameObject, 0.3f, 0f);
			while (tw.enabled)
			{
				yield return 0;
			}
			fadeSprite.gameObject.SetActiveRecursively(false);
		}
	}
}
