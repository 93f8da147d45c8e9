// Stand-in for NGUI 2.x's ActiveAnimation: plays a clip through the engine's Animation forward or in
// reverse, counts the clip's length in game time, and when it ends calls onFinished, sends
// callWhenFinished to eventReceiver and switches the object off when asked to. The direction and
// condition enums are the game's own AnimationOrTween ones.
using UnityEngine;
using AnimationOrTween;

public class ActiveAnimation : MonoBehaviour
{
	public delegate void OnFinished(ActiveAnimation anim);

	/// <summary>
	/// Called when the clip ends (kept between plays).
	/// </summary>
	public OnFinished onFinished;

	/// <summary>
	/// Gets callWhenFinished, with this as argument, when the clip ends (kept between plays).
	/// </summary>
	// Not serialized here: with no scene data, an empty reference means what NGUI makes of it, not a blank placeholder.
	[System.NonSerialized] public GameObject eventReceiver;
	public string callWhenFinished;

	Animation mAnim;
	string _clipName;
	Direction mLastDirection = Direction.Toggle;
	Direction mDisableDirection = Direction.Toggle;

	// Place in the clip, 0 (start) to 1 (end), and the clip's length in seconds at its speed.
	float _pos;
	float _length;

	void Play(string clipName, Direction playDirection)
	{
		if (mAnim == null) return;
		if (playDirection == Direction.Toggle)
		{
			playDirection = (mLastDirection != Direction.Forward) ? Direction.Forward : Direction.Reverse;
		}

		if (_clipName != clipName) _pos = (playDirection == Direction.Forward) ? 0f : 1f;
		else if (playDirection == Direction.Forward && _pos >= 1f) _pos = 0f;
		else if (playDirection == Direction.Reverse && _pos <= 0f) _pos = 1f;
		_clipName = clipName;

		if (string.IsNullOrEmpty(clipName)) mAnim.Play();
		else mAnim.Play(clipName);

		_length = 0f;
		AnimationState state = string.IsNullOrEmpty(clipName) ? null : mAnim[clipName];
		if (state != null)
		{
			state.time = _pos * state.length;
			_length = state.length;
		}

		mLastDirection = playDirection;
		enabled = true;
	}

	/// <summary>
	/// Runs the clip's time; at its end (or at once for a clip of no length) reports the finish.
	/// </summary>
	void Update()
	{
		if (mAnim == null) { enabled = false; return; }
		float step = (_length > 0f) ? Time.deltaTime / _length : 1f;
		_pos += (mLastDirection == Direction.Reverse) ? -step : step;
		if (_pos > 0f && _pos < 1f) return;
		_pos = Mathf.Clamp01(_pos);

		enabled = false;
		Direction finished = mLastDirection;

		if (onFinished != null) onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}

		// Switched off unless a callback has started it again.
		if (!enabled && mDisableDirection != Direction.Toggle && finished == mDisableDirection && gameObject != null)
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Plays clipName on anim (switching the object on first for EnableThenPlay; an inactive object is
	/// otherwise left alone and null returned), with the object switched off at the end when the
	/// direction matches disableCondition.
	/// </summary>
	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection,
		EnableCondition enableBeforePlay, DisableCondition disableCondition)
	{
		if (anim == null) return null;
		if (!NGUITools.GetActive(anim.gameObject))
		{
			if (enableBeforePlay != EnableCondition.EnableThenPlay) return null;
			anim.gameObject.SetActiveRecursively(true);
		}

		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		aa.mAnim = anim;
		aa.mDisableDirection = (Direction)(int)disableCondition;
		aa.Play(clipName, playDirection);
		return aa;
	}
}
