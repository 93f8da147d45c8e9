/*
 * Entry point of the linking scene. OnAwakeScene reads the scene event data as a string, picks the
 * first dialog step and slides the dialog in, or otherwise returns to My Page.
 */
using System;
using UnityEngine;

public class S110_Chain : MonoBehaviour
{
	public S110_ChainDialog dialog;

	private void OnAwakeScene(TDSceneEvent ev)
	{
		string text = ev.data as string;
		if (!string.IsNullOrEmpty(text))
		{
			// Only "twitter" and "ralbenor" open a dialog; null, empty or other values go back to
			// My Page.
			if (text == "twitter")
			{
				// The type is set before the animation because EnableThenPlay enables the dialog,
				// and its OnEnable reads type to build the page.
				this.dialog.type = ChainType.TWITTER_CHAIN_START;
				TDActiveAnimation.Play(this.dialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			}
			else if (text == "ralbenor")
			{
				this.dialog.type = ChainType.RALBENOR;
				TDActiveAnimation.Play(this.dialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			}
			else
			{
				TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
			}
		}
		else
		{
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
		}
	}
}
