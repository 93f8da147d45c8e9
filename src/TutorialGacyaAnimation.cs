/// <summary>
/// ガチャ演出[簡易版]
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialGacyaAnimation : MonoBehaviour {

	public delegate void GacyaEvent(TutorialGacyaAnimation gacya);

	[SerializeField] private Animation _gacyaEffect;

	[SerializeField] private GameObject _animationCard;		// アニメション上のカード.
	public  GameObject getCard0;
	public  GameObject getCard1;
	public  GameObject getCard2;
	public  GameObject getCard3;
	public  GameObject getCard4;
	public  GameObject getCard5;
	public  GameObject getCard6;
	public  GameObject getCard7;
	public  GameObject getCard8;
	public  GameObject getCard9;
	public  AudioClip se;

	[SerializeField] UISprite _filter;
	/// <summary>
	/// Set by PlayGacya and cleared only by FinishAnimation, so overlapping runs are refused.
	/// </summary>
	[SerializeField] private bool _isRunnning = false;
	private List<TDCardData> _cards;
	/// <summary>
	/// One texture per card slot, filled by the index passed as the load callback's data. There are
	/// ten slots.
	/// </summary>
	private Texture[] _textures;	// 取った[10枚]
	/// <summary>
	/// Counts down the texture loads still pending. When it reaches zero, the animation starts.
	/// </summary>
	private int _loadCount;
	private float _prevBGMVolume;
	private bool isLoadedSound = false;
	
	public event GacyaEvent onGacyaEffectFinished;
	
	void Awake() {
		_isRunnning = false;
		_textures = new Texture[10];
		_cards = new List<TDCardData>();
	}
	
	/// <summary>
	/// ガチャのカート演出を開始する
	/// </summary>
	public IEnumerator PlayGacya() {
		// A call made while a run is already in progress ends at once.
		if (_isRunnning) {
			yield break;
		}
		
		_isRunnning = true;
		
		TweenAlpha.Begin(_filter.gameObject,0.5f,1f);//画面暗転
		
		_cards.Clear();
		// GetRange returns a new list, so adding the leader below does not change the user's
		// deckData. The leader ends up last.
		_cards = TDDataManager.instance.userData.deckData.GetRange(0,TDDataManager.instance.userData.deckData.Count);
		_cards.Add( TDDataManager.instance.userData.leaderCard );
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true, false);//ロード画面

		// SE.
		AssetBundleLoader.instance.LoadAsset("Audio_Gatya_01", onLoadSound,null, null, null, true, true);
		
		// onLoadSound sets this flag whether or not the clip loaded, and nothing clears it, so
		// later runs skip this wait.
		while(!isLoadedSound) {
			yield return 0;
		}

		// The sound accounts for the first 20% of the progress, and the textures fill the
		// remaining 80%.
		TDSceneManager.instance.indicator.progress = 0.2f;

		// 現状カードは10枚？な...
		_loadCount = _cards.Count;
		int index = 0;
		foreach(TDCardData cd in _cards) {
			// The card's position travels as the callback's data, because loads may complete in
			// any order.
			AssetBundleLoader.instance.LoadAsset(TDAssetName.GetCardTexture(cd.cardId, Card.CardSize.L), OnLoadTexture,null, null, index++, true, true);
		}
	}
	
	public void onLoadSound(UnityEngine.Object assetBundle, System.Object data = null) {

		if(assetBundle != null) {
			AudioClip audioClip = assetBundle as AudioClip;

			if(audioClip != null) {
				se = audioClip;
			}
		}

		isLoadedSound = true;
	}

	private void OnLoadTexture(UnityEngine.Object assetBundle, System.Object data = null) {
		if (assetBundle != null && data != null) {
			Texture texture = assetBundle as Texture;
			if (texture != null && data is int) {
				int index = (int)(data);
				_textures[index] = texture;
			}
		}
		
		// Computed before the decrement. With 11 cards, the first callback shows 0.2 and the last
		// shows (1 - 1/11) * 0.8 + 0.2 ≈ 0.93.
		TDSceneManager.instance.indicator.progress = (1f - (float)_loadCount / _cards.Count) * 0.8f + 0.2f;
		
		// Failed loads still count down, so the animation starts even when some textures are
		// missing.
		if (--_loadCount <= 0) {
			gameObject.SetActiveRecursively(true);
			StartCoroutine("CoPlayAnimation");
		}
	}
	void OnGUI() {

	}
	
	// アニメーション全体の処理.
	private IEnumerator CoPlayAnimation() {
		yield return new WaitForSeconds(0.5f);
		TDSceneManager.instance.indicator.HideIndicator();

		_gacyaEffect.gameObject.SetActiveRecursively(true);
		_animationCard.renderer.material.mainTexture = _textures[0];
		
		GameObject[] cards = new GameObject[]{
			getCard0,
			getCard1,
			getCard2,
			getCard3,
			getCard4,
			getCard5,
			getCard6,
			getCard7,
			getCard8,
			getCard9,
		};
		
		// Slots whose load failed, or that had no card, leave a null texture on their display
		// object.
		for (int i = 0; i < _textures.Length; i++) {
			if (i < cards.Length && cards[i] != null) {
				cards[i].renderer.material.mainTexture = _textures[i];
			}
		}

		TDSoundManager.Instance.PlayAudio (se);
		// The volume is saved before it is lowered, so FinishAnimation can restore it.
		_prevBGMVolume = TDSoundManager.Instance.BGMVolume;
		TDSoundManager.Instance.TweenBGMVolume(_prevBGMVolume * 0.25f, 0.3f);		// BGMを0.25倍に下げる.
	
		_gacyaEffect.Play("gatya");
		
		while (_gacyaEffect.isPlaying) {
			yield return 0;
		}
		
		yield return new WaitForSeconds(2);
		// アニメーションの終了処理.
		FinishAnimation();
	}
	
	// ガチャの終了
	private void FinishAnimation() {
		// 連続タップによる複数回の呼び出しを防ぐ.
		if (! _isRunnning) {
			return;
		}
		_isRunnning = false;
		// ゲームオブジェクトの非表示.
		_gacyaEffect.Stop();
		_gacyaEffect.gameObject.SetActiveRecursively(false);
		gameObject.SetActiveRecursively(false);
	
		// 黒いフィルタを消す.
		TweenAlpha.Begin(_filter.gameObject,0.5f,0f);
		TDSoundManager.Instance.TweenBGMVolume(_prevBGMVolume, 0.5f);		// BGMをの音量に戻す.
		
		// イベントを送信.
		if (onGacyaEffectFinished != null) {
			// Listeners are notified only after the flag, the display and the volume have been
			// reset.
			onGacyaEffectFinished(this);
		}
	}
}
