/*
 * Reveals a panel's content by growing its clip rectangle along one axis from 1 unit to
 * clippingSize over a given duration. ShowLabel sets the title and text, then starts CoShow and
 * returns the Coroutine so callers can yield on it. CoShow shifts the panel by an offset chosen
 * from style and direction and moves every child back by the same amount so they stay put on
 * screen. It then widens the clip each frame, and at the end undoes the shift and sets the full
 * clip range.
 */
using UnityEngine;
using System.Collections;

public class RaidResultScoreContent : MonoBehaviour
{
	[SerializeField]
	private UIPanel panel;
	
	[SerializeField]
	private UILabel titleLabel;
	
	[SerializeField]
	private UILabel textLabel;
		
	[SerializeField]
	private Style style;
	
	[SerializeField]
	private Direction direction;
	
	[SerializeField]
	private Vector2 clippingSize = Vector2.zero;

	private enum Style
	{
		Vertical,
		Horizontal,
	}
	
	/// <summary>
	/// Subtracting 1 from these values gives -1, 0 and +1, which set the side of the clip centre in
	/// CoShow.
	/// </summary>
	private enum Direction
	{
		Reverse,
		Center,
		Forward,
	}
	
	#region Methods
	public Coroutine ShowLabel(float duration, string title, string label)
	{
		titleLabel.text = title;
		textLabel.text = label;
		return StartCoroutine (CoShow(duration));
	}
	
	private IEnumerator CoShow(float duration)
	{
		Vector3 position = Vector3.zero;
		Vector2 size = Vector2.zero;
		switch(style)
		{
		case Style.Horizontal :
			// The clip starts at full size on the other axis and at 1 on the growing axis.
			size = clippingSize;
			size.x = 1.0f;
			break;
			
		case Style.Vertical :
			size = clippingSize;
			size.y = 1.0f;
			break;
		}
		switch(direction)
		{
		case Direction.Center :
			position = Vector2.zero;
			break;
			
		case Direction.Forward :
			if (style == Style.Horizontal)
			{
				// Forward puts the panel origin at the near edge of the area (minus half its
				// size), Reverse at the far edge (plus half).
				position.x = -clippingSize.x / 2.0f;
			}
			if (style == Style.Vertical)
			{
				position.y = -clippingSize.y / 2.0f;
			}
			break;
			
		case Direction.Reverse :
			if (style == Style.Horizontal)
			{
				position.x = clippingSize.x / 2.0f;
			}
			if (style == Style.Vertical)
			{
				position.y = clippingSize.y / 2.0f;
			}
			break;
		}
		panel.transform.localPosition = position;
		int numChildren = panel.transform.GetChildCount();
		for (int index = 0; index < numChildren; index++)
		{
			var child = panel.transform.GetChild(index);
			// Counter-shift so the children keep their on-screen place while the panel moves.
			child.transform.localPosition = child.transform.localPosition - position;
		}
		float time = 0.0f;
		while(time < duration)
		{
			time = time + Time.deltaTime;
			if (time > duration)
			{
				time = duration;
			}
			float t = time / duration;
			// The centre sits half the current size away from the panel origin, in the direction's
			// sign. For Reverse, Horizontal and a clippingSize.x of 400, the right edge stays
			// pinned at the origin while the window widens leftward.
			panel.clipRange = new Vector4(style == Style.Horizontal ? size.x / 2.0f * ((int)direction-1) : 0.0f, style == Style.Vertical ? size.y / 2.0f * ((int)direction-1) : 0.0f, size.x, size.y);
			switch(style)
			{
			case Style.Horizontal :
				// A linear step from 1 to the full size: at t = 0.5 with 400 it is 200.5. The new
				// size shows in the next iteration's clipRange.
				size.x = (clippingSize.x - 1.0f) * t + 1.0f;
				break;
				
			case Style.Vertical :
				size.y = (clippingSize.y - 1.0f) * t + 1.0f;
				break;
			}
			if (duration > 0)
			{
				yield return 0;
			}
		}
		numChildren = panel.transform.GetChildCount();
		for (int index = 0; index < numChildren; index++)
		{
			var child = panel.transform.GetChild(index);
			child.transform.localPosition = child.transform.localPosition + position;
		}
		panel.transform.localPosition = Vector3.zero;
		// Leaves the clip centred at full size with the children back in place.
		panel.clipRange = new Vector4(0.0f, 0.0f, clippingSize.x, clippingSize.y);
	}
	#endregion
}
