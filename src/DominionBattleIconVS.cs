/*
 * Drives the VS icon. The loop tweeners start on the start-formation step, the sub icons are
 * destroyed when that sequence finishes, and FadeOut fades every hide tweener from its current
 * alpha down to zero.
 */
using UnityEngine;

public class DominionBattleIconVS : MonoBehaviour
{
	[SerializeField] private GameObject _mainIconsRoot;
	[SerializeField] private GameObject _subIconsRoot;

	[SerializeField] private GameObject _mainIcon;
	[SerializeField] private UITweener[] _loopTweeners;
	[SerializeField] private TweenAlpha[] _hideTweeners;

	private void OnStepStartFormation()
	{
		foreach (var loopTweener in _loopTweeners)
		{
			loopTweener.Play(true);
		}
	}

	private void OnFinishedStartFormation()
	{
		Destroy(_subIconsRoot);
	}

	public void FadeOut()
	{
		foreach (var tweenAlpha in _hideTweeners)
		{
			tweenAlpha.from = tweenAlpha.alpha;
			tweenAlpha.to = 0f;
			tweenAlpha.duration = tweenAlpha.from - tweenAlpha.to * 1.2f;
			tweenAlpha.Reset();
			tweenAlpha.Play(true);
		}
	}
}
