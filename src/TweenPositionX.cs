/*
 * Tweens only the local x position; y and z are read back unchanged on each update.
 */
using UnityEngine;

public class TweenPositionX : UITweener
{
	public float from;
	public float to;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

	override protected void OnUpdate (float factor, bool isFinished) { 
		Vector3 v = cachedTransform.localPosition;
		// A linear blend: with from 0, to 100 and factor 0.25, x becomes 25.
		v.x =  from * (1f - factor) + to * factor;
		cachedTransform.localPosition = v;
	}

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenPositionX Begin (GameObject go, float duration, float pos)
	{
		TweenPositionX comp = UITweener.Begin<TweenPositionX>(go, duration);
        // from is taken from the current x when the tween begins, so the move starts where the
        // object is.
        comp.from = comp.position.x;
		comp.to = pos;
		return comp;
	}

	/// <summary>
	/// Start the tweening operation with the given easing method.
	/// </summary>

	static public TweenPositionX Begin (GameObject go, float duration, float pos, UITweener.Method m)
	{
		TweenPositionX comp = UITweener.Begin<TweenPositionX>(go, duration);
		comp.method = m;
        comp.from = comp.position.x;
		comp.to = pos;
		return comp;
	}
}
