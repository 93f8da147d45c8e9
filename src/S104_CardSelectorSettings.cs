/*
 * Base settings for the card selector. Its virtual hooks default to no multi-select, nothing
 * selected, every card shown and selectable, and zero totals, and inspector flags choose which
 * plates the selector shows. It also drives opening and closing: ShowCardSelector and
 * HideCardSelector play one clip on the selector and the main window in opposite directions and
 * mark a pending show or hide. When the selector's animation ends, onFinished tells the selector
 * to build or clear its list, resets both flags and unblocks control that was blocked when the
 * animation started.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class S104_CardSelectorSettings : MonoBehaviour
{
	#region 変数群
	
		//	開くをつかさどるAnimation
	[SerializeField]
	protected Animation cardSelector = null;

	[SerializeField]
	protected Animation cardMainWindow = null;

	[SerializeField]
	protected string clipName = "S104_Card_Slide";

	public SortType defaultSort;

	//	選択枚数プレート
	[SerializeField]
	protected bool _showSelected;

	//	必要ＤＰプレート
	[SerializeField]
	protected bool _showDeckCost;

	//	VMプレート
	[SerializeField]
	protected bool _showVm;

	//	所持カード枚数プレート
	[SerializeField]
	protected bool _showCardCount;

	//	選択VM＆総VMプレート
	[SerializeField]
	protected bool _showSelectedAndTotalVm;

	[SerializeField]
	protected bool _showFilters;
	
	[SerializeField]
	protected bool _showSort;

	[SerializeField]
	protected bool _showRuru;
	
	[SerializeField]
	protected bool _showTotalRuru;

	/// <summary>
	/// True from ShowCardSelector until onFinished; while set, HideCardSelector returns without
	/// animating.
	/// </summary>
	protected bool isShowSelector;

	/// <summary>
	/// True from HideCardSelector until onFinished; while set, ShowCardSelector returns without
	/// animating.
	/// </summary>
	protected bool isHideSelector;

	public bool isChildDragging;
	
	#endregion
	
	#region プロパティ群
	
	public bool showSelected
	{
		get
		{
			return _showSelected;
		}
	}
	
	public bool showDeckCost
	{
		get
		{
			return _showDeckCost;
		}
	}

	public bool showVM
	{
		get
		{
			return _showVm;
		}
	}

	public bool showCardCount
	{
		get
		{
			return _showCardCount;
		}
	}
	
	public bool showSelectedAndTotalVm
	{
		get
		{
			return _showSelectedAndTotalVm;
		}
	}

	public bool showFilters
	{
		get
		{
			return _showFilters;
		}
	}
	
	public bool showSort
	{
		get
		{
			return _showSort;
		}
	}
	
	public bool showRuru
	{
		get
		{
			return _showRuru;
		}
	}
	
	public bool showTotalRuru
	{
		get
		{
			return _showTotalRuru;
		}
	}
	
	#endregion
	
	#region インスタンスメソッド

	//複数選択可否
	public virtual bool IsMultiSelect()
	{
		return false;
	}

	//カードが選択されているか
	public virtual bool IsSelectedCard( TDCardData cardData )
	{
		return false;
	}

	/// <summary>
	/// A card counts as in the deck when its seqId matches the leader card or any non-null deck
	/// slot; with no user data it never does.
	/// </summary>
	public virtual bool IsInDeck( TDCardData cardData )
	{
		TDUserData	data = TDDataManager.instance.userData;

		if( data != null )
		{
			if( data.leaderCard != null && data.leaderCard.seqId == cardData.seqId )
			{
				return true;
			}
			
			foreach( TDCardData deck in data.deckData )
			{
				if( deck != null && deck.seqId == cardData.seqId )
				{
					return true;
				}
			}
		}

		return false;
	}
	
	//カードリスト表示時にそのカードが表示可能かを確認
	public virtual bool IsShowCard( TDCardData cardData )
	{
		return true;
	}

	//カードが選択可能かを確認（ＤＰやレーン、属性条件で）
	public virtual bool IsCanSelectCard( TDCardData cardData )
	{
		return true;
	}

	//	選択されたカードを処理
	public virtual void OnSelectCard( TDCardData cardData )
	{

	}


	//	選択枚数を取得
	public virtual int GetSelectedCount()
	{
		return 0;
	}
	
	//	デッキコストを取得（残りＤＰ計算用に）
	public virtual int GetDeckCost()
	{
		return 0;
	}

	//	選択カードの合計VMを取得
	public virtual int GetTotalSelectedCardVm()	//選択したカードの合計vm
	{
		return 0;
	}
	
	//	選択されたカードから各枚数分のＭＰ消費を取得
	public virtual int GetTotalSelectedCardTransform()
	{
		return 0;
	}



	#endregion
	#region インスタンスメソッド


	public virtual void ShowCardSelector(TDCardData data = null )
	{
		if( isHideSelector == true )
		{
			return ; 
		}

		// The card to focus is handed to the selector before the animation starts, so its CoFinish
		// can show it.
		S104_CardSelector	script = ( cardSelector != null ) ? cardSelector.GetComponent<S104_CardSelector>() : null;
		if (script != null)
		{
			script.SetCurrentCard( data );
		}

		if( cardSelector != null )
		{
			PlayCardSelectorAnimation( cardSelector, true, AnimationOrTween.Direction.Reverse );
		}
		
		if( cardMainWindow != null )
		{
			PlayCardSelectorAnimation( cardMainWindow, true, AnimationOrTween.Direction.Forward );
		}

		isShowSelector = true;
	}

	public virtual void HideCardSelector()
	{
		if( isShowSelector == true )
		{
			return ;
		}

		if( cardSelector != null )
		{
			PlayCardSelectorAnimation( cardSelector, true, AnimationOrTween.Direction.Forward );
		}

		if( cardMainWindow != null )
		{
			PlayCardSelectorAnimation( cardMainWindow, true, AnimationOrTween.Direction.Reverse );
		}

		isHideSelector = true;
	}
	
	//	アニメーションを再生
	protected virtual void PlayCardSelectorAnimation( Animation target, bool forward, AnimationOrTween.Direction playDirection, ActiveAnimation.OnFinished onFinishedFunc = null)
	{
		// With no target given, the first Animation in this object's children is used.
		if( target == null )
		{
			target = GetComponentInChildren<Animation>();
		}
		
		if( target != null )
		{
			// NGUI's Direction has Reverse -1, Toggle 0 and Forward 1, so multiplying by -1 swaps
			// Forward and Reverse and leaves Toggle unchanged. The flipped value is used only when
			// forward is false.
			int playD= (int)playDirection * -1;

			AnimationOrTween.Direction playDir = (forward ? playDirection : (AnimationOrTween.Direction) playD );
			
			ActiveAnimation anim = ActiveAnimation.Play( target, clipName, playDir, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);

			if( onFinishedFunc != null )
			{
				anim.onFinished = onFinishedFunc;
			}
			else
			{
				// Only the selector's own animation, when no callback is passed in, blocks control
				// and routes its end to onFinished.
				if( target == cardSelector)
				{
					TDSceneManager.instance.BlockControl(true);
					anim.onFinished = onFinished;
				}
			}
		}
	}

	public virtual void onFinished( ActiveAnimation anim )
	{
		Debug.Log(isShowSelector);
		Debug.Log(isHideSelector);
		
		// A pending show wins over a pending hide, and both flags are cleared afterwards either
		// way.
		if( isShowSelector == true )
		{
				cardSelector.gameObject.GetComponent<S104_CardSelector>().OnFinish();
		}
		else if( isHideSelector == true )
		{
			cardSelector.gameObject.GetComponent<S104_CardSelector>().Clear();
			
		}

		isShowSelector = false;
		isHideSelector = false;
		TDSceneManager.instance.BlockControl(false);
	}
	
	/// <summary>
	/// Returns the user data's card list itself rather than a new list.
	/// </summary>
	public virtual List<TDCardData > GetCardList()
	{
		TDUserData data = TDDataManager.instance.userData;
		List<TDCardData> list = data.cardData;
		
		return list;
	}
	
	public virtual void OnReturn()
	{
		HideCardSelector();
	}
	


	#endregion

}
