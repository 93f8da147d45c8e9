/*
 * Plays a card-reveal effect once for each card in the user's card data: PlayGacya fades a filter
 * in and requests every card's texture, OnLoadTexture stores each by the index sent with its
 * request and starts CoPlayAnimation after the last callback, and FinishAnimation, reached at the
 * end or by a click during the effect, hides everything, fades the filter out and raises
 * onGacyaEffectFinished. _isRunnning keeps a second run from starting and the finish from running
 * twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleAccountGacya : MonoBehaviour {
	public delegate void GacyaEvent(TitleAccountGacya gacya);
	public event GacyaEvent onGacyaEffectFinished;
	
	[SerializeField] private Animation _gacyaEffect;
	[SerializeField] private GameObject _animationCard;
	[SerializeField] private UISprite _filter;
	[SerializeField] private bool _isRunnning = false;
	private Texture[] _textures;
	
	void Awake() {
		this._isRunnning = false;
		// Starts at 10 slots and grows in PlayGacya to fit the card count. Each card index is
		// used as its slot.
		this._textures = new Texture[10];
	}

	public void PlayGacya() {
		if (_isRunnning) {
			return;
		}	
		_isRunnning = true;

		TweenAlpha.Begin (_filter.gameObject, 0.5f, 1f);

		List<TDCardData> listCardData = TDDataManager.instance.userData.cardData;
		this._loadCount = listCardData.Count;
		if (listCardData.Count > this._textures.Length) {
			System.Array.Resize(ref this._textures, listCardData.Count);
		}
		int index = 0;
		listCardData.ForEach((TDCardData c) => {
			AssetBundleLoader.instance.LoadAsset(
				TDAssetName.GetCardTexture(c.cardId, Card.CardSize.M),
				this.OnLoadTexture,
				null,
				null,
				index++);
		});
	}
	private int _loadCount = 0;
	/// <summary>
	/// Each callback decrements the count whether or not a texture arrived, so a failed load leaves
	/// a null slot instead of stalling the sequence.
	/// </summary>
	private void OnLoadTexture(UnityEngine.Object assetBundle, object data = null) {
		if (assetBundle != null) {
			if (data != null) {
				Texture t = assetBundle as Texture;
				if (t != null) {
					if (data is int) {
						int index = (int)data;
						this._textures[index] = t;
					}
				}
			}
		}
		--this._loadCount;
		if (this._loadCount <= 0) {
			this.gameObject.SetActiveRecursively(true);
			StartCoroutine("CoPlayAnimation");
		}
	}
	void OnGUI() {
		if (this._gacyaEffect.isPlaying && Event.current.isMouse && Input.GetMouseButton(0)) {
			StopAllCoroutines();
			FinishAnimation();
		}
	}
	/// <summary>
	/// Shows each card for the length of the clip plus two seconds; the loop rereads the card count
	/// each pass.
	/// </summary>
	private IEnumerator CoPlayAnimation() {
		int index = 0;
		while (index < TDDataManager.instance.userData.cardData.Count) {
			this._animationCard.renderer.material.mainTexture = this._textures[index];
			this._gacyaEffect.Play("gatya");
			while (this._gacyaEffect.isPlaying) {
				yield return 0;
			}
			// エフェクトが終わって2秒待つ
			yield return new WaitForSeconds(2f);
			++index;
		}
		FinishAnimation();
	}
	void FinishAnimation() {
		if (!this._isRunnning) {
			return;
		}
		_isRunnning = false;
		_gacyaEffect.Stop();
		this.gameObject.SetActiveRecursively(false);
		TweenAlpha.Begin (this._filter.gameObject, 0.5f, 0f);
		
		if (this.onGacyaEffectFinished != null) {
			this.onGacyaEffectFinished(this);
		}
	}

}
