using UnityEngine;

/// <summary>
/// Tween the object's position.
/// </summary>

public class TweenPositionY : UITweener
{
	public float from;
	public float to;

	Transform mTrans;

	/// <summary>
	/// Cached version of 'transform', since transform isn't cached in this version of NGUI.
	/// </summary>

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

	/// <summary>
	/// Sets only the Y component each frame and keeps X and Z as they currently are. At factor 0.25
	/// with from 0 and to 100, y becomes 25.
	/// </summary>
	override protected void OnUpdate (float factor, bool isFinished) {
		Vector3 v = cachedTransform.localPosition;
		v.y = from * (1f - factor) + to * factor;
		cachedTransform.localPosition = v;
	}

	/// <summary>
	/// Tween the value.
	/// </summary>

	static public TweenPositionY Begin (GameObject go, float duration, float pos) {
		TweenPositionY comp = UITweener.Begin<TweenPositionY>(go, duration);
		comp.from = comp.position.y;
		comp.to = pos;
		return comp;
	}
}
