// Stand-in for SpriteStudio's SsSprite: plays an SsAnimation by frame, counts its loops and calls
// AnimationFinished when the play count is used up; draws nothing. No animation data exists here, so
// every animation is blank (no frames): one loop ends on each Update while playing.
using UnityEngine;

public class SsSprite : MonoBehaviour
{
	public delegate void AnimationCallback(SsSprite sprite);

	// Called when the last loop of the play count ends.
	public AnimationCallback AnimationFinished;

	public SsAnimation Animation;
	// Loops to play; 0 plays for ever.
	public int PlayCount = 1;
	public float Speed = 1f;
	public bool UpdateCollider;
	public bool hFlip;
	public float AnimFrame;

	private static readonly SsPart[] _noParts = new SsPart[0];
	private bool _isPlaying;
	private int _loopCount;

	public float StartFrame
	{
		// A blank animation has its only frame at 0.
		get { return 0f; }
	}

	public void Play()
	{
		_isPlaying = true;
		_loopCount = 0;
	}

	public void Pause()
	{
		_isPlaying = false;
	}

	public bool IsPlaying()
	{
		return _isPlaying;
	}

	public SsPart[] GetParts()
	{
		// The parts come from the animation data, which is blank.
		return _noParts;
	}

	void Update()
	{
		if (!_isPlaying || Speed <= 0f)
		{
			return;
		}
		// The blank animation has no frames past the start: each update ends one loop.
		AnimFrame = StartFrame;
		_loopCount++;
		if (PlayCount > 0 && _loopCount >= PlayCount)
		{
			_isPlaying = false;
			if (AnimationFinished != null)
			{
				AnimationFinished(this);
			}
		}
	}
}
