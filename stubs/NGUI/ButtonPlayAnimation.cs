// Stand-in for NGUI 2.x's UIButtonPlayAnimation, as a scene's buttons hold it: on its trigger it plays the
// target's animation through ActiveAnimation (switching the target on first when asked to).
using UnityEngine;
using AnimationOrTween;

public class UIButtonPlayAnimation : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnRelease,
	}

	// Not serialized here: with no scene data, an empty reference means what NGUI makes of it, not a blank placeholder.
	[System.NonSerialized] public Animation target;
	public string clipName;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Play();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Play();
	}

	void Play()
	{
		if (target == null) target = GetComponentInChildren<Animation>();
		if (target != null) ActiveAnimation.Play(target, clipName, playDirection, ifDisabledOnPlay, disableWhenFinished);
	}
}
