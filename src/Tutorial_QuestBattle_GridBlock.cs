/*
 * Draws blocked cells for the tutorial battle as a 9-by-5 sheet of widgets, built lazily from a
 * prefab on first use. ShowBlock switches on the widget for each given grid cell, and HideBlock
 * switches all of them off. ShowBlock only adds cells, so clearing an earlier set needs HideBlock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using P31RestKit;

public class Tutorial_QuestBattle_GridBlock : MonoBehaviour
{
	[SerializeField] private GameObject	_prefabBlock; // チュートリアルバトル制限化の景色 

	private UIWidget[] _blocks;

	///------------------------------------------------------------------------------------------------
	/// 制限化の景色ウィジェット群‥
	///------------------------------------------------------------------------------------------------
	private UIWidget[] blocks
	{
		get{
			if( _blocks == null ) {
				Quaternion rotation		= Quaternion.Euler(Vector3.zero);

				// Row-major with 9 per row: index i sits at (i % 9 * 100, -(i / 9) * 100), so
				// index 0 is top left and each row is 100 lower.
				_blocks = new UIWidget[45];
				for( int i = 0; i < _blocks.Length; i++ ) {
					GameObject go = Instantiate( _prefabBlock ) as GameObject;
					go.transform.parent = transform;
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = new Vector3( i % 9 * 100, -( i / 9 ) * 100, 0 );
					go.transform.localRotation = rotation;

					// The first widget found, including inactive ones, is the one toggled; each
					// starts disabled.
					_blocks[i] = go.GetComponentsInChildren<UIWidget>(true)[0];
					_blocks[i].enabled = false;
				}
			}

			return _blocks;
		}
	}

	///------------------------------------------------------------------------------------------------
	/// 制限化の景色ウィジェット群を表示
	///------------------------------------------------------------------------------------------------
	public void ShowBlock( IEnumerable<Vector2> blocks )
	{
		foreach( Vector2 block in blocks ) {
			ShowBlock( (int)block.x, (int)block.y );
		}
	}

	///------------------------------------------------------------------------------------------------
	/// 制限化の景色ウィジェットを表示
	///------------------------------------------------------------------------------------------------
	public void ShowBlock( int x, int y )
	{
		// Grid y runs upward while widget rows run downward, hence the flip. Example: cell (2,1)
		// gives y = 3 and index 2 + 27 = 29, the widget at (200, -300).
		y = 4 - y;
		int b = x + 9 * y;

		// An index outside the blocks, from a negative x or a y above 4, is skipped.
		if( b < 0 || b >= blocks.Length ) {
			return;
		}

		blocks[b].enabled = true;
	}

	///------------------------------------------------------------------------------------------------
	/// 制限化の景色ウィジェット群を非表示
	///------------------------------------------------------------------------------------------------
	public void HideBlock( )
	{
		// Reading blocks here builds the widgets on first use, even if none has been shown yet.
		foreach( UIWidget block in blocks ) {
			block.enabled = false;
		}
	}
}
