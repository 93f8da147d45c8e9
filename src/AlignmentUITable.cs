/*
 * Lays out a UITable's children in a grid whose cells are sized by each child's scaled widget
 * bounds, adding a horizontal shift chosen by _align. RepositionVariableSize makes two passes over
 * the same children list. The first measures every child and gathers per-cell, per-column and
 * per-row bounds; the second places each child from those bounds. Both passes must walk the
 * children in the same order and advance row and column identically, or a child would be placed
 * using another child's measurements.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table is capable of repositioning its contents using the specified layout.
/// </summary>
public class AlignmentUITable : UITable
{
    /// <summary>
    /// Horizontal alignment of the contents.
    /// </summary>
    public TextAlignment _align = TextAlignment.Center;

    /// <summary>
    /// Reposition all children, taking their own size into consideration.
    /// </summary>
	protected override void RepositionVariableSize (List<Transform> children)
	{
        float x = 0f;
		float y = 0f;

        // With columns set, rows gets one extra: 5 children in 2 columns give 5/2+1 = 3 rows. With
        // columns at 0, everything goes into one row of children.Count cells.
        int rows = columns > 0 ? children.Count / columns + 1 : 1;
        int cols = columns > 0 ? columns : children.Count;

        // Calculate the width and height of each cell
        Bounds[,] bounds = new Bounds[rows, cols];
        // Column and row bounds start as zero-size boxes at the origin, so after Encapsulate each
        // one also contains the origin.
        Bounds[] colBounds = new Bounds[cols];
        Bounds[] rowBounds = new Bounds[rows];

        int col = 0, row = 0;
        float offx = 0f;
        for (int i = 0, imax = children.Count; i < imax; ++i)
        {
            Transform t = children[i];
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
            Vector3 scale = t.localScale;
            // Bounds are scaled by localScale so each cell matches the child's displayed size
            // rather than its unscaled size.
            b.min = Vector3.Scale(b.min, scale);
            b.max = Vector3.Scale(b.max, scale);

            bounds[row, col] = b;

            colBounds[col].Encapsulate(b);
            rowBounds[row].Encapsulate(b);
            switch (_align)
            {
                case TextAlignment.Center: offx -= (scale.x + padding.x)/2f; break;
                case TextAlignment.Right: offx -= (scale.x + padding.x*2f); break;
                default: break;
            }

            if (++col >= columns && columns > 0)
            {
                col = 0;
                ++row;
            }
        }
       
        // Left moves the whole grid one padding step left and Right one step right, on top of the
        // per-child shift gathered in the loop above.
        switch (_align)
        {
            case TextAlignment.Left: offx -= padding.x; break;
            case TextAlignment.Center: break;
            case TextAlignment.Right: offx += padding.x; break;
            default: break;
        }
        // Reset the column and row counters
        col = 0; row = 0;

        // Cycle through all the content
        for (int i = 0, imax = children.Count; i < imax; ++i)
        {
            Transform t = children[i];
            Bounds b = bounds[row, col];
            Bounds cb = colBounds[col];
            Bounds rb = rowBounds[row];
            Vector3 pos = t.localPosition;

            pos.x = x + b.extents.x - b.center.x + offx;
            // Shifts the child by the distance between its left edge and its column's left edge,
            // keeping it aligned inside a column that is wider than itself.
            pos.x += (b.min.x - cb.min.x) + padding.x;

            if (direction == Direction.Down)
            {
                pos.y = -y - b.extents.y - b.center.y;
                // Centres the child vertically in its row: a 20-high child in a 40-high row gets
                // (20 - 40) * 0.5 = -10, moving it down by 10.
                pos.y += ((b.max.y - b.min.y) - (rb.max.y - rb.min.y)) * 0.5f;
                pos.y -= padding.y;
            }
            else
            {
                pos.y = y + b.extents.y - b.center.y;
                pos.y -= ((b.max.y - b.min.y) - (rb.max.y - rb.min.y)) * 0.5f;
                pos.y += padding.y;
            }

            // x advances by the full column width plus padding on both sides, so columns line up
            // from one row to the next.
            x += (cb.max.x - cb.min.x) + padding.x * 2f;
			t.localPosition = pos;

            // Advance the column and row counters
            if (++col >= columns && columns > 0)
            {
                col = 0;
                ++row;

                x = 0f;
                // A new row resets x and steps y by the row's height plus two paddings; y then
                // counts downward or upward according to direction.
                y += rb.size.y + padding.y * 2f;
            }
        }
	}
}
