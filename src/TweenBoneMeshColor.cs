/*
 * Tweens the whole mesh colour of the first SmoothMoves BoneAnimation in this object or its
 * children, with UITweener supplying the factor to OnUpdate.
 */
using UnityEngine;

/// <summary>
/// Tween the bone mesh's color.
/// </summary>
[AddComponentMenu("TD/Tween/BoneMeshColor")]
public class TweenBoneMeshColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	SmoothMoves.BoneAnimation mBone;

	public Color color
	{
		get
		{
			// Without a BoneAnimation the getter reports black and the setter does nothing, so
			// Begin would tween from black.
			if (mBone != null)
			{
				return mBone.mMeshColor;
			}
			return Color.black;
		}
		set
		{
			if (mBone != null)
			{
				mBone.SetMeshColor(value);
			}
		}
	}

	void Awake() { mBone = GetComponentInChildren<SmoothMoves.BoneAnimation>(); }

	// Tween the value
	protected override void OnUpdate (float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	/// <summary>
	/// Start the tweening operation.
	/// </summary>
	static public TweenBoneMeshColor Begin (GameObject go, float duration, Color color) { TweenBoneMeshColor comp = UITweener.Begin<TweenBoneMeshColor>(go, duration); comp.from = comp.color; comp.to = color; return comp; }
}
