/*
 * Provides base hooks for an item selector. By default every item is shown and selectable, and a
 * selection does nothing; subclasses override these. Show and hide play the same clip on the
 * selector and on the main window in opposite directions. Scene input stays blocked until the
 * selector's slide ends.
 */
using System.Collections.Generic;
using TDUIComponent;
using UnityEngine;

public class S105_ItemSelectorSettings : MonoBehaviour
{
	[SerializeField]
	protected S105_ItemSelector itemSelector;
	[SerializeField]
	protected UnityEngine.Animation itemMainWindow;
	[SerializeField]
	private string clipName = "S104_Card_Slide";

	public virtual bool IsShowItem(List<TDItemData> source, TDItemData itemData)
	{
		return true;
	}

	public virtual bool IsCanSelectItem(TDItemData itemData)
	{
		return true;
	}

	public virtual void OnSelectItem(TDItemData itemData)
	{
		
	}

	public virtual void ShowItemSelector()
	{
		if(itemSelector != null)
		{
			TDSceneManager.instance.BlockControl(true);
			PlayItemSelectorAnimation(itemSelector.gameObject.GetComponent<UnityEngine.Animation>(),true,AnimationOrTween.Direction.Reverse,OnEndShowSelector);
		}

		if(itemMainWindow != null)
		{
			PlayItemSelectorAnimation(itemMainWindow,true,AnimationOrTween.Direction.Forward);
		}
	}

	public virtual void HideItemSelector()
	{
		if(itemSelector != null)
		{
			TDSceneManager.instance.BlockControl(true);
			PlayItemSelectorAnimation(itemSelector.gameObject.GetComponent<UnityEngine.Animation>(),true,AnimationOrTween.Direction.Forward,OnEndHideSelector);
		}	
		if(itemMainWindow != null)
		{
			PlayItemSelectorAnimation(itemMainWindow,true,AnimationOrTween.Direction.Reverse);
		}
	}

	private void PlayItemSelectorAnimation(Animation target,bool forward,AnimationOrTween.Direction playDirection, ActiveAnimation.OnFinished onFinished = null)
	{
		if(target == null)
		{
			// When no Animation is given, the first one on this object or its children is used. If
			// there is none, nothing plays.
			target = GetComponentInChildren<Animation>();
		}
		if(target != null)
		{
			// NGUI's Direction values are Forward = 1 and Reverse = -1, so negating flips the
			// direction when forward is false: Reverse becomes Forward.
			int invDirection = -((int)playDirection);
			AnimationOrTween.Direction direction = ((forward)? playDirection : (AnimationOrTween.Direction)invDirection);
			ActiveAnimation anim = ActiveAnimation.Play(target,clipName,direction,AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			// Clearing eventReceiver leaves the onFinished delegate as the only completion
			// callback.
			anim.eventReceiver = null;
			if(onFinished != null)
			{
				anim.onFinished = onFinished;
			}
		}
	}

	protected virtual void OnEndShowSelector(ActiveAnimation anim)
	{
		// Releases the input block set in ShowItemSelector; OnEndHideSelector does the same for
		// HideItemSelector.
		TDSceneManager.instance.BlockControl(false);
	}

	protected virtual void OnEndHideSelector(ActiveAnimation anim)
	{
		TDSceneManager.instance.BlockControl(false);
	}
}
