using UnityEngine;

/// <summary>
/// Plays one clip of a legacy Animation forward or in reverse, activating the object first when
/// asked, and when the clip has run out calls onFinished and deactivates the object as the
/// disable condition says. The component stays on the animated object and is reused by the next
/// Play on it.
/// </summary>
public class TDActiveAnimation : MonoBehaviour
{
	public delegate void OnFinished( TDActiveAnimation anim );

	/// <summary>
	/// Called once when the clip started by the last Play ends. Play clears it, so set it after
	/// each Play.
	/// </summary>
	public OnFinished onFinished;

	private Animation _animation;
	private string _clipName;
	private AnimationOrTween.Direction _lastDirection = AnimationOrTween.Direction.Toggle;
	private AnimationOrTween.DisableCondition _disableCondition = AnimationOrTween.DisableCondition.DoNotDisable;
	private bool _isRunning = false;

	/// <summary>
	/// An empty clipName plays the animation's default clip. Toggle plays opposite to the last
	/// play on this object (forward the first time). Returns null when there is no animation, or
	/// the object is inactive and enableBeforePlay is DoNothing.
	/// </summary>
	public static TDActiveAnimation Play( Animation anim, string clipName,
		AnimationOrTween.Direction playDirection,
		AnimationOrTween.EnableCondition enableBeforePlay,
		AnimationOrTween.DisableCondition disableCondition )
	{
		if( anim == null ) return null;

		GameObject go = anim.gameObject;
		if( !go.activeInHierarchy ) {
			if( enableBeforePlay != AnimationOrTween.EnableCondition.EnableThenPlay ) return null;
			go.SetActiveRecursively( true );
		}

		TDActiveAnimation result = go.GetComponent<TDActiveAnimation>();
		if( result == null ) result = go.AddComponent<TDActiveAnimation>();
		result.enabled = true;
		result.onFinished = null;
		result._animation = anim;
		result._disableCondition = disableCondition;
		result.PlayClip( clipName, playDirection );
		return result;
	}

	private void PlayClip( string clipName, AnimationOrTween.Direction playDirection )
	{
		if( string.IsNullOrEmpty( clipName ) && _animation.clip != null ) clipName = _animation.clip.name;
		_clipName = clipName;

		if( playDirection == AnimationOrTween.Direction.Toggle ) {
			playDirection = ( _lastDirection == AnimationOrTween.Direction.Forward )
				? AnimationOrTween.Direction.Reverse
				: AnimationOrTween.Direction.Forward;
		}
		_lastDirection = playDirection;

		if( string.IsNullOrEmpty( _clipName ) ) {
			_animation.Play();
		} else {
			_animation.Play( _clipName );
		}

		AnimationState state = CurrentState();
		if( state != null ) {
			// Reverse runs the clip from its end back to its start.
			bool forward = playDirection == AnimationOrTween.Direction.Forward;
			state.speed = forward ? Mathf.Abs( state.speed ) : -Mathf.Abs( state.speed );
			if( state.speed == 0f ) state.speed = forward ? 1f : -1f;
			state.time = forward ? 0f : state.length;
		}
		_isRunning = true;
	}

	private AnimationState CurrentState()
	{
		return string.IsNullOrEmpty( _clipName ) ? null : _animation[ _clipName ];
	}

	/// <summary>
	/// The clip has ended when the animation stopped or its time ran past either end.
	/// </summary>
	private bool IsClipOver()
	{
		if( !_animation.isPlaying ) return true;
		AnimationState state = CurrentState();
		if( state == null ) return false;
		return ( state.speed > 0f ) ? state.time >= state.length : state.time <= 0f;
	}

	void Update()
	{
		if( !_isRunning ) return;
		if( _animation == null ) {
			_isRunning = false;
			return;
		}
		if( !IsClipOver() ) return;

		_isRunning = false;
		OnFinished callback = onFinished;
		if( callback != null ) callback( this );

		// A callback may have started a new play on this object; that one keeps it active.
		if( _isRunning ) return;
		if( (int)_disableCondition != 0 && (int)_disableCondition == (int)_lastDirection ) {
			gameObject.SetActiveRecursively( false );
		}
	}
}
