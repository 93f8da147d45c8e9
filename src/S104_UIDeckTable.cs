/*
 * Lays out a UITable grid in two passes, with the first row starting itemPadding cells in. The
 * first pass records each child's scaled bounds, along with the combined bounds per column and per
 * row. The second pass places active children from those bounds and the table's padding.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 横並びのテーブル
/// </summary>
/// <remarks>
/// 1行目の先頭をitemPadding分空けてアイテムを並べる
/// </remarks>
public class S104_UIDeckTable : UITable
{
		[SerializeField]
		public int itemPadding = 2;

		[SerializeField]
		public Vector2 itemScale = new Vector2(160f, 200f);

	protected override void RepositionVariableSize(List<Transform> children)
	{
		Debug.Log("RepositionVariableSize");

		var mTrans = children;
		float x = 0f;
		float y = 0f;

		// One extra row is reserved. For example, 7 children with itemPadding 2 and 4 columns
		// gives (7 + 2) / 4 + 1 = 3 rows.
		int rows		= columns > 0 ? ((mTrans.Count + Mathf.Max(itemPadding, 0)) / columns) + 1 : 1;
		int cols		= columns > 0 ? columns : mTrans.Count;
		Bounds[,] wb	= new Bounds[rows, cols];

		// 1行目のバウンドを求める
		var first			= new Bounds[cols];
		var firstByRow	= new Bounds[rows];

		int cnt = 0;
		int row = 0;

		int pad = itemPadding;
		for (int i = 0, imax = mTrans.Count; i < imax; ++i)
		{
			Transform t = mTrans[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);

			wb[row, cnt]			= b;
			first[cnt].Encapsulate(b);
			firstByRow[row].Encapsulate(b);

			// The first row holds columns - pad items, and pad then drops to 0 so later rows are
			// full. With 4 columns and pad 2, the first row wraps after 2 items.
			if (++cnt >= columns - pad && columns - pad > 0)
			{
				pad = 0;
				cnt = 0;
				++row;
			}
		}

		cnt = 0;
		row = 0;
		pad = itemPadding;

		for (int i = 0, imax = mTrans.Count; i < imax; ++i)
		{
			Transform t = mTrans[i];
			if (!t.gameObject.active)
				continue;

			Bounds b		= wb[row, cnt];
			Bounds fb	= first[cnt];
			Bounds fbr	= firstByRow[row];

			Vector3 pos = t.localPosition;
			// Shifts the item right by pad empty cells, each itemScale.x wide plus padding on both
			// sides; pad is 0 after the first row.
			pos.x = x + b.extents.x - b.center.x + (pad * (itemScale.x + (padding.x * 2f)));
			pos.x += (b.min.x - fb.min.x) + padding.x;

			if (direction == Direction.Down)
			{
				pos.y = -y - b.extents.y - b.center.y;
				// Centers the item vertically within the combined height of its row.
				pos.y += (((b.max.y - b.min.y) - (fbr.max.y - fbr.min.y)) * 0.5f) - padding.y;
			}
			else
			{
				pos.y = y + b.extents.y - b.center.y;
				pos.y -= (((b.max.y - b.min.y) - (fbr.max.y - fbr.min.y)) * 0.5f) - padding.y;
			}

			x += ((fb.max.x - fb.min.x) + (padding.x * 2f));

			t.localPosition = pos;

			if (++cnt >= columns - pad && columns - pad > 0)
			{
				pad = 0;
				cnt = 0;
				++row;
				x = 0f;
				// The next row starts below this row's combined height plus padding on both sides.
				y += (fbr.size.y + (padding.y * 2f));
			}
		}
	}
}
