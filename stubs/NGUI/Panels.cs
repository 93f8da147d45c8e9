// Stand-in for NGUI 2.x's panels: UIPanel (keeps its clipping and widget list), UIRoot, UIDraggablePanel
// and UIDragPanelContents (move the panel and its clip range as a drag would), SpringPanel and
// SpringPosition (move towards their target in game time, then switch off), UICenterOnChild.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	/// <summary>
	/// NGUI's name for the clipping values, as the UIDrawCall.Clipping that clipping holds.
	/// </summary>
	public static class ClippingStyle
	{
		public const UIDrawCall.Clipping None = UIDrawCall.Clipping.None;
	}

	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(40f, 40f);

	Transform _trans;
	readonly List<UIWidget> _widgets = new List<UIWidget>();

	public Transform cachedTransform { get { if (_trans == null) _trans = transform; return _trans; } }

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>
	/// Clipping rectangle in the panel's space: centre x, y, then width and height.
	/// </summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	internal void AddWidget(UIWidget w)
	{
		if (w != null && !_widgets.Contains(w)) _widgets.Add(w);
	}

	public void RemoveWidget(UIWidget w)
	{
		if (w != null && _widgets.Remove(w)) w.ForgetPanel(this);
	}

	/// <summary>
	/// Nothing is drawn: there are no draw calls to rebuild.
	/// </summary>
	public void UpdateDrawcalls() { }

	/// <summary>
	/// Nothing is drawn: the widgets are only marked as changed.
	/// </summary>
	public void Refresh()
	{
		for (int i = _widgets.Count - 1; i >= 0; --i)
		{
			if (_widgets[i] == null) _widgets.RemoveAt(i);
			else _widgets[i].MarkAsChanged();
		}
	}
}

public class UIRoot : MonoBehaviour
{
}

public class UIDraggablePanel : MonoBehaviour
{
	public enum ShowCondition
	{
		Always,
		OnlyIfNeeded,
		WhenDragging,
	}

	public delegate void OnDragFinished();

	public bool restrictWithinPanel = true;
	public Vector3 scale = Vector3.one;
	public float momentumAmount = 35f;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public UIScrollBar verticalScrollBar;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public OnDragFinished onDragFinished;

	Transform _trans;
	UIPanel _panel;
	Vector3 _momentum = Vector3.zero;

	public UIPanel panel
	{
		get { if (_panel == null) _panel = GetComponent<UIPanel>(); return _panel; }
	}

	public Vector3 currentMomentum
	{
		get { return _momentum; }
		set { _momentum = value; }
	}

	Transform cachedTransform { get { if (_trans == null) _trans = transform; return _trans; } }

	/// <summary>
	/// Bounds of the widgets under the panel, in the panel's space.
	/// </summary>
	Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(cachedTransform); } }

	/// <summary>
	/// Puts the clip window at (x, y) across the content, 0 to 1 (0, 0: top left): the panel moves the
	/// other way, so the window stays where it is and the content moves under it.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = p.clipRange;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		Vector3 relative = Vector3.zero;
		if (scale.x != 0f) relative.x = clip.x - ox;
		if (scale.y != 0f) relative.y = clip.y - oy;
		MoveRelative(relative, updateScrollbars);
	}

	/// <summary>
	/// Back to relativePositionOnReset.
	/// </summary>
	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	/// <summary>
	/// Sets the scroll bar from where the clip window sits over the content.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		UIPanel p = panel;
		if (p == null || verticalScrollBar == null) return;
		Bounds b = bounds;
		Vector4 clip = p.clipRange;
		float contentSize = b.max.y - b.min.y;
		float viewSize = clip.w;
		if (contentSize <= 0f || viewSize <= 0f || contentSize <= viewSize)
		{
			verticalScrollBar.barSize = 1f;
			verticalScrollBar.scrollValue = 0f;
			return;
		}
		float viewTop = clip.y + viewSize * 0.5f;
		verticalScrollBar.barSize = viewSize / contentSize;
		verticalScrollBar.scrollValue = Mathf.Clamp01((b.max.y - viewTop) / (contentSize - viewSize));
	}

	/// <summary>
	/// A press on the contents stops the panel; the release puts the contents back inside the clip
	/// window (when restrictWithinPanel) and reports the end of the drag.
	/// </summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (pressed)
		{
			_momentum = Vector3.zero;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
		}
		else
		{
			if (restrictWithinPanel) RestrictWithinBounds();
			if (onDragFinished != null) onDragFinished();
		}
	}

	/// <summary>
	/// Moves the contents by the drag delta (in pixels), on the axes that scale allows.
	/// </summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		Vector3 offset = Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
		_momentum = Vector3.Lerp(_momentum, offset * (0.01f * momentumAmount), 0.67f);
		MoveRelative(offset, true);
	}

	/// <summary>
	/// Moves the panel by relative and its clip window the other way: the contents move, the window stays.
	/// </summary>
	void MoveRelative(Vector3 relative, bool updateScrollbars)
	{
		UIPanel p = panel;
		cachedTransform.localPosition += relative;
		if (p != null)
		{
			Vector4 clip = p.clipRange;
			clip.x -= relative.x;
			clip.y -= relative.y;
			p.clipRange = clip;
		}
		if (updateScrollbars) UpdateScrollbars(false);
	}

	void RestrictWithinBounds()
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 clip = p.clipRange;
		Vector3 offset = Vector3.zero;
		if (scale.x != 0f) offset.x = ConstrainAxis(b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, false);
		if (scale.y != 0f) offset.y = ConstrainAxis(b.min.y, b.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, true);
		if (Vector3.Distance(offset, Vector3.zero) > 0.01f) SpringPanel.Begin(gameObject, cachedTransform.localPosition + offset, 13f);
	}

	/// <summary>
	/// How far the contents (min..max) must move to cover the window (viewMin..viewMax), or, when
	/// smaller, to sit at its top (or left) edge.
	/// </summary>
	static float ConstrainAxis(float min, float max, float viewMin, float viewMax, bool alignToMax)
	{
		if (max - min <= viewMax - viewMin) return alignToMax ? viewMax - max : viewMin - min;
		if (min > viewMin) return viewMin - min;
		if (max < viewMax) return viewMax - max;
		return 0f;
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	// Not serialized here: with no scene data, an empty reference means what NGUI makes of it, not a blank placeholder.
	[System.NonSerialized] public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (enabled && gameObject.activeInHierarchy && draggablePanel != null) draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && gameObject.activeInHierarchy && draggablePanel != null) draggablePanel.Drag(delta);
	}
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	UIPanel _panel;
	UIDraggablePanel _drag;

	void Start()
	{
		_panel = GetComponent<UIPanel>();
		_drag = GetComponent<UIDraggablePanel>();
	}

	/// <summary>
	/// Moves the panel towards target (and its clip window the other way), in game time; switches
	/// itself off once there.
	/// </summary>
	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - (float)Math.Exp(-strength * Time.deltaTime));
		if (Vector3.Distance(after, target) < 0.01f)
		{
			after = target;
			enabled = false;
		}
		t.localPosition = after;
		Vector3 offset = after - before;
		if (_panel != null)
		{
			Vector4 clip = _panel.clipRange;
			clip.x -= offset.x;
			clip.y -= offset.y;
			_panel.clipRange = clip;
		}
		if (_drag != null) _drag.UpdateScrollbars(false);
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		if (!sp.enabled) sp.enabled = true;
		return sp;
	}
}

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	/// <summary>
	/// Moves the object towards target in game time; once there it sits exactly on it and switches off.
	/// </summary>
	void Update()
	{
		Transform t = transform;
		Vector3 pos = Vector3.Lerp(t.localPosition, target, 1f - (float)Math.Exp(-strength * Time.deltaTime));
		if (Vector3.Distance(pos, target) < 0.01f)
		{
			pos = target;
			enabled = false;
		}
		t.localPosition = pos;
	}
}

/// <summary>
/// Stand-in for NGUI's UICenterOnChild: the game only keeps a field of this type.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
}
