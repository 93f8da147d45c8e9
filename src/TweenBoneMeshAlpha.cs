/*
 * Tweens only the alpha of the mesh colour on the first SmoothMoves BoneAnimation in this object
 * or its children, leaving RGB unchanged. The animation is looked up in Awake, and alpha reads and
 * writes it.
 */
using UnityEngine;

/// <summary>
/// Tween the bone mesh's alpha.
/// </summary>
[AddComponentMenu("TD/Tween/BoneMeshAlpha")]
public class TweenBoneMeshAlpha : UITweener
{
	public float from = 1.0f;
	public float to = 1.0f;

	Transform mTrans;
	SmoothMoves.BoneAnimation mBone;

	public float alpha
	{
		get
		{
			Color c = mBone.mMeshColor;
			return c.a;
		}
		set
		{
			Color c = mBone.mMeshColor;
			c.a = value;
			mBone.SetMeshColor(c);
		}
	}

	void Awake()
	{
		mBone = GetComponentInChildren<SmoothMoves.BoneAnimation>();
	}
	
	// Tween the value
	protected override void OnUpdate (float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }
	
	/// <summary>
	/// Start the tweening operation.
	/// </summary>
	static public TweenBoneMeshAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenBoneMeshAlpha comp = UITweener.Begin<TweenBoneMeshAlpha>(go, duration);
		// Starting from the current alpha makes the tween continue from what is shown.
		comp.from = comp.alpha;
		comp.to = alpha;
		return comp;
	}
}
