/*
 * Lays out a 9-by-5 grid of block prefab copies under this object the first time the grid is read,
 * each with its first UIWidget disabled. ShowBlock turns on the widget at a bottom-up (x, y)
 * coordinate, and HideBlock turns every widget off again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S201_GridBlock : MonoBehaviour {
	[SerializeField] private GameObject _prefabBlock;

	private UIWidget[] _blocks;
	/// <summary>
	/// The grid is built on first read: 45 copies spaced 100 units apart, with row i/9 placed
	/// downward.
	/// </summary>
	private UIWidget[] blocks {
		get {
			if(_blocks == null){
				var v_rot = Quaternion.Euler(Vector3.zero);
				_blocks = new UIWidget[9 * 5];
				for(int i=0;i<_blocks.Length;i++){
					var v_obj = Instantiate(_prefabBlock) as GameObject;
					v_obj.transform.parent = transform;
					v_obj.transform.localScale = Vector3.one;
					v_obj.transform.localPosition = new Vector3(i % 9 * 100, -(i/9) * 100, 0f);
					v_obj.transform.localRotation = v_rot;
					// Only the first UIWidget found under each copy, inactive ones included, is
					// kept and toggled.
					_blocks[i] = v_obj.GetComponentsInChildren<UIWidget>(true)[0];
					_blocks[i].enabled = false;
				}
			}
			return _blocks;
		}
	}

	public void ShowBlock(IEnumerable<Vector2> blocks){
		foreach(var v_block in blocks){
			ShowBlock((int)v_block.x, (int)v_block.y);
		}
	}

	public void ShowBlock(int x, int y){
		//y軸を反転する
		y = 4 - y;

		// With the flipped y, (2, 1) becomes row 3, so the index is 2 + 27 = 29.
		var v_index = x + (9 * y);
		// Only the index range is checked; an x of 9 or more wraps into the next row.
		if(v_index < 0 || v_index >= blocks.Length){
			return;
		}
		blocks[v_index].enabled = true;
	}

	public void HideBlock(){
		foreach(var v_block in blocks){
			v_block.enabled = false;
		}
	}
}
