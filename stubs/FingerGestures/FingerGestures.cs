// Stand-in for the FingerGestures input library: the static finger and gesture events the game listens
// to. No touch screen exists here, so nothing raises them but the two hooks for the console Player,
// SimulateTap and SimulateSwipe, which raise the events a real tap or swipe raises, in the library's
// order: the per-finger events first (down, move, up), then the gesture recognised on release.
using UnityEngine;

public static class FingerGestures
{
	public enum SwipeDirection
	{
		Right,
		Left,
		Up,
		Down,
	}

	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
	public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerSwipeEventHandler(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity);

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerUpEventHandler OnFingerUp;
	public static event FingerMoveEventHandler OnFingerMoveBegin;
	public static event FingerMoveEventHandler OnFingerMove;
	public static event FingerMoveEventHandler OnFingerMoveEnd;
	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerSwipeEventHandler OnFingerSwipe;

	// The simulated touches use the first finger.
	private const int FingerIndex = 0;

	/// <summary>
	/// Host hook for the Player: a tap of one finger at a screen position (pixels, origin bottom
	/// left). Raises OnFingerDown, OnFingerUp (held 0 s), then OnFingerTap.
	/// </summary>
	public static void SimulateTap(Vector2 position)
	{
		if (OnFingerDown != null) OnFingerDown(FingerIndex, position);
		if (OnFingerUp != null) OnFingerUp(FingerIndex, position, 0f);
		if (OnFingerTap != null) OnFingerTap(FingerIndex, position);
	}

	/// <summary>
	/// Host hook for the Player: one finger put down at start, moved to end and lifted, taking
	/// duration seconds. Raises OnFingerDown and OnFingerMoveBegin, then runs the frames of duration
	/// with one OnFingerMove a frame along the way (as a finger moving over the screen is reported),
	/// then OnFingerMoveEnd, OnFingerUp, and OnFingerSwipe with the main direction of the move (screen
	/// y grows upwards) and its speed in pixels per second.
	/// </summary>
	public static void SimulateSwipe(Vector2 start, Vector2 end, float duration)
	{
		Vector2 move = end - start;
		SwipeDirection direction;
		if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
		{
			direction = move.x >= 0f ? SwipeDirection.Right : SwipeDirection.Left;
		}
		else
		{
			direction = move.y >= 0f ? SwipeDirection.Up : SwipeDirection.Down;
		}
		float velocity = duration > 0f ? move.magnitude / duration : 0f;

		if (OnFingerDown != null) OnFingerDown(FingerIndex, start);
		if (OnFingerMoveBegin != null) OnFingerMoveBegin(FingerIndex, start);
		int frames = Mathf.Max(1, Mathf.RoundToInt(duration / Time.step));
		for (int i = 1; i <= frames; i++)
		{
			UnityHost.Frame();
			if (OnFingerMove != null) OnFingerMove(FingerIndex, start + move * ((float)i / frames));
		}
		if (OnFingerMoveEnd != null) OnFingerMoveEnd(FingerIndex, end);
		if (OnFingerUp != null) OnFingerUp(FingerIndex, end, duration);
		if (OnFingerSwipe != null) OnFingerSwipe(FingerIndex, start, direction, velocity);
	}
}
