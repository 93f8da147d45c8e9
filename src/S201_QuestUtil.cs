/*
 * Holds two process-wide on/off flags and builds the grid cells covered by each attack pattern.
 * The pause and range-destroy flags live in static fields, so every caller sees the same value
 * through the Pause and DestroyRange properties and can change it only through the paired set and
 * clear methods. GetAtkAreaList turns an AtkType and a Side into a fresh list of relative cells.
 * The caster's own cell comes first, then the pattern's cells, with the column offset mirrored for
 * any side other than Side.Player.
 */
using UnityEngine;
using System.Collections.Generic;

public static class S201_QuestUtil
{
	/// <summary>
	/// Backing field for DestroyRange. It starts false and changes only through DestroyRangeObj and
	/// UnDestroyRangeObj; nothing in this class resets it on its own.
	/// </summary>
	private static bool _destroyRange = false;

	/// <summary>
	/// A plain boolean rather than a counter, so a single UnPauseGame clears it no matter how many
	/// PauseGame calls came before.
	/// </summary>
	private static bool _pause = false;
	/// <summary>
	/// Read-only view of the pause flag. Callers cannot assign it and must go through PauseGame or
	/// UnPauseGame.
	/// </summary>
	public static bool Pause { get { return _pause; } }

	public static void UnPauseGame()
	{
		_pause = false;
	}

	public static void PauseGame()
	{
		_pause = true;
	}

	public static bool DestroyRange
	{
		get
		{
			return _destroyRange;
		}
	}

	public static void UnDestroyRangeObj()
	{
		_destroyRange = false;
	}

	/// <summary>
	/// Calling this twice has the same effect as calling it once. The flag stays true until
	/// UnDestroyRangeObj is called.
	/// </summary>
	public static void DestroyRangeObj()
	{
		_destroyRange = true;
	}

	/// <summary>
	/// 攻撃のマス目を相対座標で返す関数
	/// </summary>
	public static List<Vector4> GetAtkAreaList(AtkType AtkType, Side side)
	{
		// Mirrors columns by side. Side.Player keeps x as written, every other Side negates it,
		// and y is never flipped. For example, the Pierce cell (2, 0) stays (2, 0) for the player
		// and becomes (-2, 0) otherwise; 0 * rev stays 0 either way.
		int rev = (side == Side.Player) ? 1 : -1;

		// A new list is built on every call, so callers may change the result without affecting
		// later calls. Each Vector4 holds the column offset in x, the row offset in y, a
		// whole-number code in z and a float factor in w, all written per cell.
		List<Vector4> list = new List<Vector4>();

		// The caster's own cell is added with z 4 before the switch, so index 0 is the origin for
		// every pattern. An AtkType with no case below returns only this one entry.
		list.Add(new Vector4(0 * rev, 0, 4, 1f));

		//各パターンによってListに格納
		switch (AtkType)
		{
			// One cell behind at z 1 and one in front at z 3. Near1 holds the same cells in the
			// opposite order, so code that reads by index sees a difference.
			case AtkType.Near:
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				break;

			// Pierce and Pierce1 build identical lists, so editing one case leaves the other
			// unchanged.
			case AtkType.Pierce:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				break;

			// Wide, Wide1, Wide3 and Wall build identical lists: the front cell at z 3 plus the
			// two cells beside it at z 1.
			case AtkType.Wide:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				break;

			// Range and Range1 are identical. The front cell gets z 2 and three more
			// straight-ahead cells at x 2 to 4 get z 1, giving five entries with the origin.
			case AtkType.Range:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				break;

			// Heal, Heal1 and Heal2 share the same four cells around the caster: one ahead at z 3,
			// and the cells behind, above and below at z 1.
			case AtkType.Heal:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(0 * rev, 1, 1, 1f));
				list.Add(new Vector4(0 * rev, -1, 1, 1f));
				break;

			case AtkType.Area:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 3, 1f));
				list.Add(new Vector4(1 * rev, 1, 3, 1f));
				break;

			// Skips x 2. After the z 2 cell at x 1 comes a 3x3 block from x 3 to 5, with only the
			// block's centre (4, 0) at factor 1 and the rest at 0.8. This is the same cell list as
			// Bombing2.
			case AtkType.Cheer://激励用
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 0.8f));
				list.Add(new Vector4(3 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(3 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(4 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(5 * rev, 0, 1, 0.8f));
				list.Add(new Vector4(5 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(5 * rev, 1, 1, 0.8f));
				break;
			// A 3x3 block from x 1 to 3 directly in front. Its nearest middle cell carries z 3,
			// and every cell uses factor 0.8 except the centre (2, 0) at 1.
			case AtkType.Cheer1://激励用
				list.Add(new Vector4(1 * rev, 0, 3, 0.8f));
				list.Add(new Vector4(1 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(1 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(2 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(2 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(3 * rev, 0, 1, 0.8f));
				list.Add(new Vector4(3 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(3 * rev, 1, 1, 0.8f));
				break;
			// Keeps only the x 3 column of Cheer's block, with all factors at 1.
			case AtkType.Cheer2://激励用
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, -1, 1, 1f));
				list.Add(new Vector4(3 * rev, 1, 1, 1f));
				break;
			// Lists the far column at x 3 before the z 3 front cell, then fills the full ring of
			// eight cells around the caster, for twelve entries in all.
			case AtkType.Cheer3:
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, -1, 1, 1f));
				list.Add(new Vector4(3 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(0 * rev, 1, 1, 1f));
				list.Add(new Vector4(0 * rev, -1, 1, 1f));
				list.Add(new Vector4(-1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(-1 * rev, 1, 1, 1f));
				break;
			// Covers the same five cells as Wide4, the x 1 column from y -2 to 2, but in a
			// different order.
			case AtkType.Cheer4:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, -2, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, 2, 1, 1f));
				break;
			// Every cell of the five-cell column gets z 3, where Wide4 gives z 3 only to the
			// middle one. Cone starts with these same five entries, then adds three cells at x 2
			// and one at x 3, all at z 1.
			case AtkType.Line:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 3, 1f));
				list.Add(new Vector4(1 * rev, 1, 3, 1f));
				list.Add(new Vector4(1 * rev, -2, 3, 1f));
				list.Add(new Vector4(1 * rev, 2, 3, 1f));
				break;
			case AtkType.Cone:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 3, 1f));
				list.Add(new Vector4(1 * rev, 1, 3, 1f));
				list.Add(new Vector4(1 * rev, -2, 3, 1f));
				list.Add(new Vector4(1 * rev, 2, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(2 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, 1, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				break;
			// Only the origin and the front cell. Near4 has the same two cells, but with factor
			// 1.5 on the front one.
			case AtkType.Incidence:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				break;
			// Fills a fixed block instead of a hand-written shape. x runs from -10 to 9 and y from
			// -5 to 4, giving 200 entries at z 3 and factor 1, plus the origin for 201.
			case AtkType.All:
				// The bounds are half-open, so the block is not symmetric. The player covers x
				// from -10 to 9, and any other side covers 10 down to -9, since each x is
				// multiplied by -1.
				for (int x = -10; x < 10; x++)
				{
					for (int y = -5; y < 5; y++)
					{
						// The pass at x 0, y 0 adds the caster's cell a second time with z 3, so
						// this list holds (0, 0) twice. A search for the first match finds the z 4
						// origin.
						list.Add(new Vector4(x * rev, y, 3, 1f));
					}
				}
				break;
			// Near1, Near2 and Near3 share the cells behind and in front. They differ only in the
			// front cell's factor: 1, 1.1 and 1.2.
			case AtkType.Near1:
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				break;
			case AtkType.Near2:
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(1 * rev, 0, 3, 1.1f));
				break;
			case AtkType.Near3:
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(1 * rev, 0, 3, 1.2f));
				break;
			case AtkType.Near4:
				list.Add(new Vector4(1 * rev, 0, 3, 1.5f));
				break;
			// The front cell is at z 2, the two front diagonals at factor 1.1, the cells directly
			// above and below at 0.8, and the rear diagonals at 1. Near6 repeats these with z 3 on
			// the front cell and adds the cell straight behind.
			case AtkType.Near5:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1.1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1.1f));
				list.Add(new Vector4(0 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(0 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(-1 * rev, -1, 1, 1f));
				list.Add(new Vector4(-1 * rev, 1, 1, 1f));
				break;
			case AtkType.Near6:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1.1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1.1f));
				list.Add(new Vector4(0 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(0 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(-1 * rev, -1, 1, 1f));
				list.Add(new Vector4(-1 * rev, 1, 1, 1f));
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				break;
			// Four cells straight ahead whose factor falls with distance, from 1.5 at x 1 down to
			// 1 at x 4.
			case AtkType.Near7:
				list.Add(new Vector4(1 * rev, 0, 3, 1.5f));
				list.Add(new Vector4(2 * rev, 0, 1, 1.2f));
				list.Add(new Vector4(3 * rev, 0, 1, 1.1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				break;
			// The front cell drops to 0.8 here. Across Surprise1 to Surprise3 the cell behind
			// rises from 1 to 1.1 to 1.2.
			case AtkType.Surprise1:
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(1 * rev, 0, 3, 0.8f));
				break;
			case AtkType.Surprise2:
				list.Add(new Vector4(-1 * rev, 0, 1, 1.1f));
				list.Add(new Vector4(1 * rev, 0, 3, 0.8f));
				break;
			case AtkType.Surprise3:
				list.Add(new Vector4(-1 * rev, 0, 1, 1.2f));
				list.Add(new Vector4(1 * rev, 0, 3, 0.8f));
				break;
			// Adds the whole column behind the caster, y -2 to 2, at factor 1.2, with the front
			// cell at 1.
			case AtkType.Surprise4:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(-1 * rev, 0, 1, 1.2f));
				list.Add(new Vector4(-1 * rev, 1, 1, 1.2f));
				list.Add(new Vector4(-1 * rev, 2, 1, 1.2f));
				list.Add(new Vector4(-1 * rev, -1, 1, 1.2f));
				list.Add(new Vector4(-1 * rev, -2, 1, 1.2f));
				break;
			// Pierce1 to Pierce4 grow a straight line. Pierce1 covers x 1 and 2, Pierce2 adds x 3
			// at 0.8, Pierce3 has x 3 at 1, and Pierce4 adds x 4.
			case AtkType.Pierce1:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				break;
			case AtkType.Pierce2:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 0.8f));
				break;
			case AtkType.Pierce3:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				break;
			case AtkType.Pierce4:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				break;
			// Pierce5 and Pierce7 cover the same seven cells: two rows at y ±1 from x 1 to 3, plus
			// the front cell. Only the front cell's z differs, 2 here and 3 in Pierce7.
			case AtkType.Pierce5:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(2 * rev, 1, 1, 1f));
				list.Add(new Vector4(3 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, -1, 1, 1f));
				list.Add(new Vector4(3 * rev, -1, 1, 1f));
				break;
			case AtkType.Pierce6:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				break;
			case AtkType.Pierce7:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(2 * rev, 1, 1, 1f));
				list.Add(new Vector4(3 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, -1, 1, 1f));
				list.Add(new Vector4(3 * rev, -1, 1, 1f));
				break;
			case AtkType.Pierce8:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(2 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, 1, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				break;
			// The z 3 cell is (1, 1) rather than the front cell. Neither (1, 0) nor (2, 0) is
			// listed; the centre line resumes at x 3 and 4.
			case AtkType.Pierce9:
				list.Add(new Vector4(1 * rev, 1, 3, 1f));
				list.Add(new Vector4(2 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, -1, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				break;
			case AtkType.Wide1:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				break;
			case AtkType.Wide2:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(1 * rev, 1, 1, 0.8f));
				break;
			case AtkType.Wide3:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				break;
			case AtkType.Wide4:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -2, 1, 1f));
				list.Add(new Vector4(1 * rev, 2, 1, 1f));
				break;
			case AtkType.Wall:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				break;
			case AtkType.Wide5:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(0 * rev, -1, 1, 1f));
				list.Add(new Vector4(0 * rev, 1, 1, 1f));
				break;
			// An X through the caster reaching two cells along each diagonal, including behind.
			// Wide9 repeats it with z 3 on the front cell and adds (2, 0).
			case AtkType.Wide6:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(2 * rev, 2, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, -2, 1, 1f));
				list.Add(new Vector4(-1 * rev, 1, 1, 1f));
				list.Add(new Vector4(-2 * rev, 2, 1, 1f));
				list.Add(new Vector4(-1 * rev, -1, 1, 1f));
				list.Add(new Vector4(-2 * rev, -2, 1, 1f));
				break;
			case AtkType.Wide7:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -2, 1, 1f));
				list.Add(new Vector4(1 * rev, 2, 1, 1f));
				break;
			case AtkType.Wide8:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 0.8f));
				list.Add(new Vector4(2 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(2 * rev, 1, 1, 0.8f));
				break;
			case AtkType.Wide9:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(2 * rev, 2, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, -2, 1, 1f));
				list.Add(new Vector4(-1 * rev, 1, 1, 1f));
				list.Add(new Vector4(-2 * rev, 2, 1, 1f));
				list.Add(new Vector4(-1 * rev, -1, 1, 1f));
				list.Add(new Vector4(-2 * rev, -2, 1, 1f));
				break;
			case AtkType.Wide10:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(2 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -2, 1, 1f));
				list.Add(new Vector4(1 * rev, 2, 1, 1f));
				break;
			case AtkType.Range1:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				break;
			case AtkType.Range2:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				list.Add(new Vector4(5 * rev, 0, 1, 1f));
				break;
			case AtkType.Range3:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				list.Add(new Vector4(5 * rev, 0, 1, 1.1f));
				break;
			// Range4 and Range5 leave a gap at x 2 and cover x 3 to 6 after the z 2 front cell.
			// Range3 and Range5 raise only their farthest cell to factor 1.1.
			case AtkType.Range4:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				list.Add(new Vector4(5 * rev, 0, 1, 1f));
				list.Add(new Vector4(6 * rev, 0, 1, 1f));
				break;
			case AtkType.Range5:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				list.Add(new Vector4(5 * rev, 0, 1, 1f));
				list.Add(new Vector4(6 * rev, 0, 1, 1.1f));
				break;
			// A plus shape centred on (4, 0): the centre at factor 1 and its four arms at 0.8,
			// after the z 2 cell at x 1.
			case AtkType.Bombing1:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 0.8f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(4 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(5 * rev, 0, 1, 0.8f));
				break;
			case AtkType.Bombing2:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 0.8f));
				list.Add(new Vector4(3 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(3 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(4 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(5 * rev, 0, 1, 0.8f));
				list.Add(new Vector4(5 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(5 * rev, 1, 1, 0.8f));
				break;
			// A diamond of thirteen cells within two steps of (4, 0). The centre and its four
			// neighbours use factor 1, and the outer ring uses 0.8.
			case AtkType.Bombing3:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 0.8f));
				list.Add(new Vector4(3 * rev, 0, 1, 1f));
				list.Add(new Vector4(3 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(3 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				list.Add(new Vector4(4 * rev, -1, 1, 1f));
				list.Add(new Vector4(4 * rev, 1, 1, 1f));
				list.Add(new Vector4(4 * rev, -2, 1, 0.8f));
				list.Add(new Vector4(4 * rev, 2, 1, 0.8f));
				list.Add(new Vector4(5 * rev, 0, 1, 1f));
				list.Add(new Vector4(5 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(5 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(6 * rev, 0, 1, 0.8f));
				break;
			// Nothing between the front cell and x 5, where a full column from y -2 to 2 is
			// listed.
			case AtkType.Bombing4:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(5 * rev, 0, 1, 1f));
				list.Add(new Vector4(5 * rev, -1, 1, 1f));
				list.Add(new Vector4(5 * rev, 1, 1, 1f));
				list.Add(new Vector4(5 * rev, -2, 1, 1f));
				list.Add(new Vector4(5 * rev, 2, 1, 1f));
				break;
			// An X around (4, 0): the centre at factor 1 and the four diagonal corners at 0.8.
			case AtkType.Bombing5:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(3 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(3 * rev, 1, 1, 0.8f));
				list.Add(new Vector4(4 * rev, 0, 1, 1f));
				list.Add(new Vector4(5 * rev, -1, 1, 0.8f));
				list.Add(new Vector4(5 * rev, 1, 1, 0.8f));
				break;
			case AtkType.Heal1:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(0 * rev, 1, 1, 1f));
				list.Add(new Vector4(0 * rev, -1, 1, 1f));
				break;
			case AtkType.Heal2:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(0 * rev, 1, 1, 1f));
				list.Add(new Vector4(0 * rev, -1, 1, 1f));
				break;
			case AtkType.Heal3:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(0 * rev, 1, 1, 1f));
				list.Add(new Vector4(0 * rev, -1, 1, 1f));
				list.Add(new Vector4(-1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(-1 * rev, 1, 1, 1f));
				break;
			// Every cell within two steps of the caster, twelve besides the origin, with z 3 only
			// on the front cell.
			case AtkType.Heal4:
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(-2 * rev, 0, 1, 1f));
				list.Add(new Vector4(-1 * rev, 0, 1, 1f));
				list.Add(new Vector4(-1 * rev, 1, 1, 1f));
				list.Add(new Vector4(-1 * rev, -1, 1, 1f));
				list.Add(new Vector4(0 * rev, 2, 1, 1f));
				list.Add(new Vector4(0 * rev, 1, 1, 1f));
				list.Add(new Vector4(0 * rev, -1, 1, 1f));
				list.Add(new Vector4(0 * rev, -2, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				break;
			// Skips x 2 and gives the single far cell at x 3 a factor of 1.2.
			case AtkType.Heal5:
				list.Add(new Vector4(1 * rev, 0, 2, 1f));
				list.Add(new Vector4(3 * rev, 0, 1, 1.2f));
				break;
			// Heal6 and Heal7 both list the x 2 cells before the z 3 front cell. Heal6 spans y -2
			// to 2 at x 1 and y -1 to 1 at x 2, while Heal7 has the reverse.
			case AtkType.Heal6:
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(2 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(0 * rev, 1, 1, 1f));//上段
				list.Add(new Vector4(0 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 2, 1, 1f));
				list.Add(new Vector4(1 * rev, -2, 1, 1f));
				break;
			case AtkType.Heal7:
				list.Add(new Vector4(2 * rev, 0, 1, 1f));
				list.Add(new Vector4(2 * rev, -1, 1, 1f));
				list.Add(new Vector4(2 * rev, -2, 1, 1f));
				list.Add(new Vector4(2 * rev, 1, 1, 1f));
				list.Add(new Vector4(2 * rev, 2, 1, 1f));
				list.Add(new Vector4(1 * rev, 0, 3, 1f));
				list.Add(new Vector4(0 * rev, 1, 1, 1f));
				list.Add(new Vector4(0 * rev, -1, 1, 1f));
				list.Add(new Vector4(1 * rev, 1, 1, 1f));
				list.Add(new Vector4(1 * rev, -1, 1, 1f));
				break;
		}

		return list;
	}
}
