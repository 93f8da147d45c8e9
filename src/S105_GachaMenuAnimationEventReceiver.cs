/*
 * Animation event handlers for the sample-card slide. Each start event receives a duration in
 * frames, which is divided by the target frame rate to get seconds; for example, 30 frames at 60
 * fps gives a 0.5 s alpha tween. The end event tells _receiver to continue, and
 * S105_GachaMenuButton's OnEnd_CardAnimation answers it by showing the next card.
 */
using UnityEngine;
using System.Collections;	// for: IEnumerator

[RequireComponent(typeof(Animation))]
public class S105_GachaMenuAnimationEventReceiver : MonoBehaviour
{
	[SerializeField]
	private UIWidget			_cardBackImage;
	[SerializeField]
	private UIWidget 			_cardImage;
	[SerializeField]
	private UIWidget			_cardFlashImage;
	[SerializeField]
	private UILabel				_paramText;
	[SerializeField]
	private GameObject			_receiver;

	private void Awake()
	{
	}
	
	private void OnStartAnimation(float frameCount)
	{
		// The back image is made fully transparent first, so it fades in together with the card
		// and the text.
		_cardBackImage.alpha = 0;
		
		TweenAlpha.Begin( _cardImage.gameObject, frameCount / Application.targetFrameRate, 1.0f );
		TweenAlpha.Begin( _cardBackImage.gameObject, frameCount / Application.targetFrameRate, 1.0f );
		TweenAlpha.Begin( _paramText.gameObject, frameCount / Application.targetFrameRate, 1.0f );
	}
	
	private void OnStartFlashCard(float frameCount)
	{
		// The flash copies the card's scale so that it covers the same area while fading out.
		_cardFlashImage.transform.localScale = _cardImage.transform.localScale;
		_cardFlashImage.alpha = 1.0f;
		TweenAlpha.Begin( _cardFlashImage.gameObject, frameCount / Application.targetFrameRate, 0.0f );
	}
	
	private void OnStartHideCard(float frameCount)
	{
		_cardImage.alpha = 1.0f;
		_cardBackImage.alpha = 0;
		TweenAlpha.Begin( _cardImage.gameObject, frameCount / Application.targetFrameRate, 0.0f );
		TweenAlpha.Begin( _paramText.gameObject, frameCount / Application.targetFrameRate, 0.0f );
	}
	
	private void OnEndAnimation()
	{
		if (_receiver != null)
		{
			// SendMessage finds the method by name, so the receiver's method must stay named
			// OnEnd_CardAnimation.
			_receiver.SendMessage("OnEnd_CardAnimation");
		}
	}
}
