using UnityEngine;

/// <summary>
/// Tween the color's RGB values without affecting alpha.
/// </summary>

public class TweenColorRGB : TweenColor
{
	override protected void OnUpdate (float factor, bool isFinished)
	{
		Color c = Color.Lerp (from, to, factor);
		// Alpha is kept from the current colour so only RGB changes.
		c.a = color.a;
		color = c;
	}
}
