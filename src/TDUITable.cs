/*
 * Lays out NGUI table children in a grid of variable-sized cells: a first pass measures each
 * active child's scaled bounds and grows the bounds of its column and row, and a second pass
 * places each child left-aligned in its column and centred in its row, advancing by column widths
 * and row heights plus padding.
 */
using UnityEngine;
using System.Collections.Generic;

public class TDUITable : UITable
{
	public TDUITable():base(){}
	
	protected override void RepositionVariableSize (List<Transform> children)
	{
		float x = 0f;
		float y = 0f;

		// cols counts grid rows and rows counts columns; with columns 2 and 5 children cols is 3
		// and rows 2, and with columns 0 everything sits on one line.
		int cols = columns > 0 ? children.Count / columns + 1 : 1;
		int rows = columns > 0 ? columns : children.Count;

		Bounds[,] bounds = new Bounds[cols, rows];
		Bounds[] boundsRow = new Bounds[rows];
		Bounds[] boundsCol = new Bounds[cols];

		int col = 0, row = 0;

		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			if (!t.gameObject.active) continue;

			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);

			bounds[row, col] = b;
			// boundsRow is indexed by column and boundsCol by row.
			boundsRow[col].Encapsulate(b);
			boundsCol[row].Encapsulate(b);

			if (++col >= columns && columns > 0)
			{
				col = 0;
				++row;
			}
		}
		
		col = 0;
		row = 0;
		
		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			if (!t.gameObject.active) continue;

			Bounds b = bounds[row, col];
			Bounds br = boundsRow[col];
			Bounds bc = boundsCol[row];

			Vector3 pos = t.localPosition;
			pos.x = x + b.extents.x - b.center.x;
			// Together these give x minus the column's left edge plus padding, so every cell in a
			// column shares that edge.
			pos.x += b.min.x - br.min.x + padding.x;
			if (direction == Direction.Down)
			{
				pos.y = -y - b.extents.y - b.center.y;
				pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}
			else
			{
				pos.y = y + b.extents.y - b.center.y;
				pos.y -= (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}
			x += br.max.x - br.min.x + padding.x * 2f;
			
			t.localPosition = pos;
			
			if (++col >= columns && columns > 0)
			{
				col = 0;
				++row;
				x = 0f;
				y += bc.size.y + padding.y * 2f;
			}
		}
	}
}
