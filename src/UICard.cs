/*
 * Card view that loads the card's texture and shows the reverse sprite until it arrives.
 * LoadTexture records the data and size, scales the reverse and asks the base class to load.
 * OnLoadTexture accepts only a result whose name matches the current card and size, so a result
 * for an earlier card is ignored, then shows the texture or falls back to the reverse. Taps play a
 * sound and report to the nearest parent S104_CardSelector.
 */
using UnityEngine;

public class UICard : Card
{
	public UISprite selected;
	public UISprite used;
	public UISprite reverse;
	public TDCardData cardData;

	protected CardSize size;

	public TweenScale tweenScale;
	
	public UIDragPanelContents dragPanelContents;
	
	new public void setCardSize(CardSize size = CardSize.M)
	{
		this.size = size;
		reverse.gameObject.transform.localScale = GetCardSize(size);
	}
	
	new public Coroutine LoadTexture( TDCardData cardData, CardSize size = CardSize.M)
	{
		if(this == null) {
			return null;
		}
		
		isLoadComplete	= false;
		
		this.size = size;
		this.cardData = cardData;
		reverse.gameObject.transform.localScale = GetCardSize(size);
		
		return base.LoadTexture(cardData.cardId, size, false);
	}

	protected override void OnLoadTexture( Object assetBundle, object data = null)
	{
		if(this == null) {
			return;
		}
		
		string		name	= (string)data;

		if (cardData == null) {
			base.OnLoadTexture(assetBundle, data);
			return;
		}

		// For card id 42 and size M the expected name is Card_00042M.
		string		n		= string.Format("Card_{0:D5}{1}", cardData.cardId, size);
		if (n.CompareTo(name) == 0)
		{
			bool	isError	= false;
			
			if (assetBundle != null)
			{
				Texture tex = assetBundle as Texture;
				if (tex != null)
				{
					isLoadComplete = true;
					reverse.alpha = 0.0f;
					reverse.enabled = false;
					
					isError = true;
					if (gameObject.active) {
						StartCoroutine(CoSetTexture(tex));
					}
				}
			}
			
			if (isError == false)
			{
				isLoadComplete = false;
				textureSprite.SetActiveRecursively(false);
				reverse.alpha = 1.0f;
				reverse.enabled = true;
			}
		}
	}
	
	public virtual void tweenReset() {
		tweenScale.to = Vector3.one;
		tweenScale.Reset();
		tweenScale.Play(true);
	}

	public virtual void tweenZoom() {
		tweenScale.to = new Vector3(1.5f, 1.5f, 1);
		tweenScale.Reset();
		tweenScale.Play(true);
	}

	public void OnTapCard() {
		TDSoundManager.Instance.PlaySE(UISound.SE_TapSound, false);
		S104_CardSelector selector = NGUITools.FindInParents<S104_CardSelector>(gameObject);		
		if(selector != null) {
			selector.OnTapListCard(this);
		}
	}
}
