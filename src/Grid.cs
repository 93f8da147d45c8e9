using UnityEngine;

/// <summary>
/// The grid is 11 by 5 cells of 100 units, centered on x = 0, with z running from -500 to 0.
/// </summary>
public static class Grid
{
	public static readonly int GridWidth = 11;
	public static readonly int GridDepth = 5;
	public static readonly int GridScale = 100;
	/// <summary>
	/// Integer math: 11 * 100 / 2 = 550, so x covers -550 to 550.
	/// </summary>
	public static readonly int GridMinX = GridWidth * GridScale / 2 * -1;
	public static readonly int GridMaxX = GridWidth * GridScale / 2;
	public static readonly int GridMinY = GridDepth * GridScale * -1;
	public static readonly int GridMaxY = 0;

	// move to ceneter of grid
	public static Vector3 FixToGridCenter(Vector3 oldPosition)
	{
		Vector2 gLocale = WorldPositionToGridLocale(oldPosition);
		Vector3 newPosition = GridLocaleToWorldPosition(gLocale, oldPosition.y);
		newPosition.y = oldPosition.y;

		return newPosition;
	}

	/// <summary>WorldPositionをGrid位置に変更する</summary>
	public static Vector2 WorldPositionToGridLocale(Vector3 position)
	{
		float tempX = position.x - GridMinX;
		float tempZ = position.z - GridMinY;

		// Shifts negative offsets down one cell because integer division truncates toward zero;
		// -50 becomes cell -1, not 0.
		if (tempX < 0)
		{
			tempX -= GridScale;
		}

		if (tempZ < 0)
		{
			tempZ -= GridScale;
		}

		// Casts before dividing, so fractions are dropped. An x of -549 gives 1 / 100 = cell 0.
		int gridX = (int) tempX / GridScale;
		int gridZ = (int) tempZ / GridScale;
		return new Vector2(gridX, gridZ);
	}

	public static Vector2 RoundPoisitionInGrid(Vector2 position)
	{
		if (position.x < 0) position.x = 0;
		if (position.y < 0) position.y = 0;

		// Clamps to GridWidth, not GridWidth - 1, so it can return one cell past the last index.
		if (GridWidth < position.x) position.x = GridWidth;
		if (GridDepth < position.y) position.y = GridDepth;

		return position;
	}
	/// <summary>Gridの位置をUnityのワールド位置にコンバートする</summary>
	public static Vector3 GridLocaleToWorldPosition(Vector2 position, float y = 0)
	{
		Vector3 wPosition = Vector3.zero;
		// Adds half a cell to return the cell center; cell 0 gives x = -500.
		wPosition.x = (position.x * GridScale) + GridMinX + (GridScale/2);
		wPosition.z = (position.y * GridScale) + GridMinY + (GridScale/2);
		wPosition.y = y;
		return wPosition;
	}

	public static bool IsInGrid(Vector3 position, int xOffset = 0)//xOffset method used for enemy combat
	{
		float tempX = position.x - GridMinX;
		float tempZ = position.z - GridMinY;

		//value changed from 0 to the following values below to make players unable to initiate combat, this should be 
		//put into the CS file, however as long as there is no the pixel wont be able to fit
		if (tempX < 1 * GridScale)
		{
			return false;
		}
		if (tempX > (GridWidth - 1 + xOffset)  * GridScale)
		{
			return false;
		}
		if (tempZ < 0)
		{
			return false;
		}
		if (tempZ > GridDepth  * GridScale)
		{
			return false;
		}
		return true;
	}
}
