// Stand-in for NGUI 2.x's UITable and UIGrid: they arrange their children's localPosition for real
// (the table by the children's widget bounds in columns, the grid in fixed cells), on Start, on
// Reposition, and in LateUpdate when repositionNow is set.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();
	public delegate bool IsChildActive(GameObject go);

	public enum Direction
	{
		Down,
		Up,
	}

	/// <summary>
	/// Children per row (0: all in one row).
	/// </summary>
	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;

	/// <summary>
	/// Children in name order (unless comparison is given).
	/// </summary>
	public bool sorted = false;

	/// <summary>
	/// Leaves out the children that isChildActive says are inactive.
	/// </summary>
	public bool hideInactive = true;
	public bool repositionNow = false;

	/// <summary>
	/// After a reposition, the draggable panel above updates its scroll bars.
	/// </summary>
	public bool keepWithinPanel = false;
	public OnReposition onReposition;
	public IsChildActive isChildActive = NGUITools.GetActive;

	/// <summary>
	/// Order of the children when given.
	/// </summary>
	public Comparison<Transform> comparison;

	List<Transform> mChildren = new List<Transform>();
	protected bool mStarted = false;

	/// <summary>
	/// The children laid out, in order; the list is kept until the next Reposition (callers may edit it).
	/// </summary>
	public List<Transform> children
	{
		get
		{
			if (mChildren.Count == 0)
			{
				Transform myTrans = transform;
				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform child = myTrans.GetChild(i);
					if (child != null && child.gameObject != null && (!hideInactive || isChildActive == null || isChildActive(child.gameObject)))
					{
						mChildren.Add(child);
					}
				}
				if (comparison != null) mChildren.Sort(comparison);
				else if (sorted) mChildren.Sort(SortByName);
			}
			return mChildren;
		}
	}

	static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }

	/// <summary>
	/// Places the children in rows of columns: each column as wide as its widest child, each row as
	/// high as its highest, padding around every cell, rows going down (or up).
	/// </summary>
	protected virtual void RepositionVariableSize(List<Transform> children)
	{
		float x = 0f;
		float y = 0f;
		int cols = columns > 0 ? columns : children.Count;
		int rows = columns > 0 ? (children.Count + columns - 1) / columns : 1;
		if (cols < 1 || rows < 1) return;

		Bounds[,] bounds = new Bounds[rows, cols];
		Bounds[] colBounds = new Bounds[cols];
		Bounds[] rowBounds = new Bounds[rows];

		int col = 0, row = 0;
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			Bounds wb = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 min = Vector3.Scale(wb.min, t.localScale);
			Vector3 max = Vector3.Scale(wb.max, t.localScale);
			Bounds b = new Bounds((min + max) * 0.5f, max - min);
			bounds[row, col] = b;
			colBounds[col].Encapsulate(b);
			rowBounds[row].Encapsulate(b);
			if (++col >= cols) { col = 0; ++row; }
		}

		col = 0;
		row = 0;
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			Bounds b = bounds[row, col];
			Bounds cb = colBounds[col];
			Bounds rb = rowBounds[row];

			Vector3 pos = t.localPosition;
			pos.x = x + b.extents.x - b.center.x + (b.min.x - cb.min.x) + padding.x;
			if (direction == Direction.Down) pos.y = -y - b.extents.y - b.center.y;
			else pos.y = y + b.extents.y - b.center.y;
			pos.y += (b.max.y - b.min.y - rb.max.y + rb.min.y) * 0.5f - padding.y;
			t.localPosition = pos;

			x += cb.size.x + padding.x * 2f;
			if (++col >= cols)
			{
				col = 0;
				++row;
				x = 0f;
				y += rb.size.y + padding.y * 2f;
			}
		}
	}

	/// <summary>
	/// Lays the children out now (after Start; before it, on Start), then tells onReposition.
	/// </summary>
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		mChildren.Clear();
		List<Transform> ch = children;
		if (ch.Count > 0) RepositionVariableSize(ch);
		if (keepWithinPanel)
		{
			UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (drag != null) drag.UpdateScrollbars(true);
		}
		if (onReposition != null) onReposition();
	}

	void Start()
	{
		mStarted = true;
		repositionNow = false;
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;

	/// <summary>
	/// Cells per line (0: one line).
	/// </summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	bool mStarted = false;

	/// <summary>
	/// Puts each child at its cell (x by cellWidth to the right, y by cellHeight down; Vertical swaps
	/// them), keeping its z.
	/// </summary>
	public virtual void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t != null && (!hideInactive || NGUITools.GetActive(t.gameObject))) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}

	void Start()
	{
		mStarted = true;
		repositionNow = false;
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
}
