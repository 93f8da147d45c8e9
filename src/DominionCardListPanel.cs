using UnityEngine;

/// <summary>
/// The scrolling list that holds the hand (DominionCardGrid). The cards forward their own touches
/// to it: Press and Drag take the finger and the world positions from the card's CommonTouch, and
/// only the finger that pressed moves the list.
/// </summary>
public class DominionCardListPanel : UIDraggablePanel
{
	private int _pressedFingerId = -1;
	private Vector3 _lastPos;

	public void Press(bool pressed, int fingerId, Vector3 point)
	{
		if (pressed)
		{
			_pressedFingerId = fingerId;
			_lastPos = point;
			Press(true);
		}
		else if (fingerId == _pressedFingerId)
		{
			_pressedFingerId = -1;
			Press(false);
		}
	}

	/// <summary>
	/// lastPos is where the finger is now (world space); the list moves by the finger's way from
	/// where it was last seen (the press, the last drag or UpdateLastPos), delta being that way as
	/// the card measured it.
	/// </summary>
	public void Drag(Vector3 delta, Vector3 lastPos, int fingerId)
	{
		if (fingerId != _pressedFingerId) return;
		Transform space = transform.parent != null ? transform.parent : transform;
		Vector3 local = space.InverseTransformPoint(lastPos) - space.InverseTransformPoint(_lastPos);
		_lastPos = lastPos;
		Drag(new Vector2(local.x, local.y));
	}

	/// <summary>
	/// A card left the list under the finger: the list stops gliding and takes the finger's place
	/// from here.
	/// </summary>
	public void UpdateLastPos(Vector3 lastPos)
	{
		_lastPos = lastPos;
		currentMomentum = Vector3.zero;
	}

	/// <summary>
	/// Puts the list back to its start after the hand has changed.
	/// </summary>
	public void Recenter()
	{
		currentMomentum = Vector3.zero;
		ResetPosition();
	}
}
