/*
 * Shows the tutorial's gacha result by reusing the card-selector screen, with selection and deck
 * membership both switched off. ShowResult slides the result in. When that animation ends,
 * OnFinished refreshes the selector list and points it at the user's leader card, then hands
 * control to the base class. The card list is the leader card followed by the deck, built once and
 * then cached. HideCardSelector starts the hide animations and at once raises onHide, which the
 * owning scene assigns so it can continue its own tutorial sequence.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ガチャ結果画面(チュートリアル用)
/// </summary>
public class TutorialGacyaResult : S104_CardSelectorSettings
{
	/// <summary>
	/// ガチャアニメ
	/// </summary>
	public TutorialGacyaAnimation animGacha;

	/// <summary>
	/// 消灯時のイベント
	/// </summary>
	public Action onHide;

	/// <summary>
	/// カードリスト
	/// </summary>
	private List<TDCardData> _cardList;

	// ==================================================================
	// ■ 派生元のメソッドのOverride実装
	// ==================================================================
	/// <summary>
	/// カードがデッキに存在する場合は true 
	/// </summary>
	/// <param name='cardData'></param>
	public override bool IsInDeck(TDCardData cardData) { return false; }

	/// <summary>
	/// カードが選択出来る状態なら true 
	/// </summary>
	/// <param name='cardData'></param>
	public override bool IsCanSelectCard(TDCardData cardData) { return false; }

	/// <summary>
	/// カードセレクターを非表示にします
	/// </summary>
	public override void HideCardSelector()
	{
		// The object's own animation plays Forward while the main window plays Reverse. onHide
		// fires right after both start, without waiting for either to finish.
		PlayCardSelectorAnimation(base.animation, true, AnimationOrTween.Direction.Forward);
		if (cardMainWindow != null) PlayCardSelectorAnimation(cardMainWindow, true, AnimationOrTween.Direction.Reverse);
		if (onHide != null) onHide();
	}
	/// <summary>
	/// カードセレクターを表示
	/// </summary>
	/// <param name="data">カードデータ</param>
	public override void ShowCardSelector(TDCardData data = null) {
		// A non-null data only causes the current card to be reset to the user's leader card; the
		// passed card itself is never read.
		if (data != null) {
			S104_CardSelector S104_CardSelector=cardSelector.GetComponent<S104_CardSelector>();
			if(S104_CardSelector!=null){
				S104_CardSelector.SetCurrentCard(TDDataManager.instance.userData.leaderCard);
			}
		}
		// isShowSelector is set before the animations start, so it already reads true during the
		// slide-in.
		isShowSelector = true;
		if (cardSelector != null) PlayCardSelectorAnimation(cardSelector, true, AnimationOrTween.Direction.Reverse);
		if (cardMainWindow != null) PlayCardSelectorAnimation(cardMainWindow, true, AnimationOrTween.Direction.Forward);
	}
	/// <summary>
	/// Animationを実行
	/// </summary>
	/// <param name="target">対象物</param>
	/// <param name="forward">反転の場合 false</param>
	/// <param name="playDirection">実行ベクトル</param>
	protected void PlayCardSelectorAnimation(UnityEngine.Animation target, bool forward, AnimationOrTween.Direction playDirection){
		// A null target falls back to the first Animation found on this object or its children; if
		// there is none, nothing plays.
		if (target == null) target = GetComponentInChildren<UnityEngine.Animation>();
		if (target != null) {
			// Negating the direction's integer value swaps Forward and Reverse, so forward = false
			// with Forward requested plays Reverse.
			int reverse = -(int)playDirection;
			// 呼び出し時の実行タイプが最終的な方向、forward = false の場合は反転させる
			AnimationOrTween.Direction direction = forward ? playDirection : (AnimationOrTween.Direction)reverse;
			TDActiveAnimation anim = TDActiveAnimation.Play(target, clipName, direction, AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			// Only the cardSelector's animation reports completion to OnFinished; other targets
			// finish without a callback.
			if (target == cardSelector) anim.onFinished = OnFinished;
		}
	}

	/// <summary>
	/// カードリストを取得
	/// </summary>
	public override List<TDCardData> GetCardList()
	{
		// The list is built on the first call and reused after that, so later changes to the
		// leader or the deck are not reflected. Example: a deck of four cards gives five entries,
		// with the leader at index 0.
		if (_cardList == null) {
			_cardList = new List<TDCardData>();
			_cardList.Add(TDDataManager.instance.userData.leaderCard);
			_cardList.AddRange(TDDataManager.instance.userData.deckData);
		}
		return _cardList;
	}

	/// <summary>
	/// 結果表示
	/// </summary>
	public void ShowResult()
	{
		S104_CardSelector S104_CardSelector=cardSelector.GetComponent<S104_CardSelector>();
		if(S104_CardSelector!=null){
			S104_CardSelector.SetCurrentCard(TDDataManager.instance.userData.leaderCard);
		}
		// Plays the slide clip in Reverse on this object's own animation; its completion calls
		// OnFinished, which completes the result display.
		TDActiveAnimation anim = TDActiveAnimation.Play(base.animation, "S104_Card_Slide", AnimationOrTween.Direction.Reverse,AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		anim.onFinished = OnFinished;
	}

	/// <summary>
	/// Animation 終了
	/// </summary>
	/// <param name="anim"></param>
	private void OnFinished(TDActiveAnimation anim) {
		// UpdateCardList runs before SetCurrentCard, so the current card is chosen from the
		// refreshed list.
		S104_CardSelector S104_CardSelector = cardSelector.GetComponent<S104_CardSelector>();
		if (S104_CardSelector != null) {
			S104_CardSelector.UpdateCardList();
			S104_CardSelector.SetCurrentCard(TDDataManager.instance.userData.leaderCard);
		}
		TDSceneManager.instance.ShowBackground();
		// The selector is marked as shown only if no hide has been flagged in the meantime.
		if (isHideSelector == false) isShowSelector = true;
		// Passes null rather than the finished animation to the base handler.
		base.onFinished(null);
	}
}
