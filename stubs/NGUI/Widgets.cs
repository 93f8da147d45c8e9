// Stand-in for NGUI 2.x's UIWidget and UIDrawCall: a widget keeps its colour, depth and pivot; nothing is drawn.
using System;
using UnityEngine;

// Not abstract here (NGUI has it abstract) so the engine stand-in can fill a blank UIWidget field or answer GetComponent<UIWidget>() on a placeholder.
public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected bool mChanged = true;

	public Color color
	{
		get { return mColor; }
		set { if (!mColor.Equals(value)) { mColor = value; mChanged = true; } }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; mChanged = true; } }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { if (mPivot != value) { mPivot = value; mChanged = true; } }
	}

	/// <summary>
	/// Where the widget's origin sits on its rectangle, as a fraction of its size: the rectangle spans
	/// x from offset.x to offset.x + 1 and y from offset.y - 1 to offset.y (TopLeft (0, 0), Center (-0.5, 0.5)).
	/// </summary>
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			switch (mPivot)
			{
				case Pivot.Top: case Pivot.Center: case Pivot.Bottom: v.x = -0.5f; break;
				case Pivot.TopRight: case Pivot.Right: case Pivot.BottomRight: v.x = -1f; break;
			}
			switch (mPivot)
			{
				case Pivot.Left: case Pivot.Center: case Pivot.Right: v.y = 0.5f; break;
				case Pivot.BottomLeft: case Pivot.Bottom: case Pivot.BottomRight: v.y = 1f; break;
			}
			return v;
		}
	}

	/// <summary>
	/// Size of the widget in its own space, before the transform's scale: one by one for sprites and textures.
	/// </summary>
	public virtual Vector2 relativeSize { get { return new Vector2(1f, 1f); } }

	public virtual Material material { get; set; }

	public virtual Texture mainTexture
	{
		get { Material mat = material; return (mat != null) ? mat.mainTexture : null; }
		set { }
	}

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>
	/// The panel that would draw this widget: the nearest UIPanel up the hierarchy.
	/// </summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) CheckParent();
			return mPanel;
		}
	}

	/// <summary>
	/// Nothing is drawn, so a change only raises the flag.
	/// </summary>
	public void MarkAsChanged() { mChanged = true; }

	/// <summary>
	/// Finds the panel again after the widget was moved under another parent.
	/// </summary>
	public void CheckParent()
	{
		UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
		if (mPanel != p)
		{
			if (mPanel != null) mPanel.RemoveWidget(this);
			mPanel = p;
			if (mPanel != null) mPanel.AddWidget(this);
		}
		mChanged = true;
	}

	internal void ForgetPanel(UIPanel p) { if (mPanel == p) mPanel = null; }

	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = (float)Math.Round(pos.x);
		pos.y = (float)Math.Round(pos.y);
		pos.z = (float)Math.Round(pos.z);
		t.localPosition = pos;
	}
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}
}
