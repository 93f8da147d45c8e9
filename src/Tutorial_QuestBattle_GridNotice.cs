/*
 * Lazily builds a 9-by-5 grid of 45 notice widgets from a prefab under this object and switches
 * single cells on or off by grid coordinate. Coordinates count y upward, so cell (x, y) maps to
 * index x + 9 * (4 - y). The first access to notices creates every widget disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_QuestBattle_GridNotice : MonoBehaviour {

	#region 変数(Static)
	[SerializeField] private GameObject _prefabNotice;
	#endregion

	#region 変数

	private UIWidget[] _notices;

	#endregion

	#region プロパティ

	private UIWidget[] notices { 
		get {  
			if (_notices == null) {
				Quaternion q = Quaternion.Euler(Vector3.zero);

				_notices = new UIWidget[45];
				for (int i = 0; i < _notices.Length; i++) {
					GameObject obj = Instantiate(_prefabNotice) as GameObject;
					obj.transform.parent = transform;
					obj.transform.localScale = new Vector3(1, 1, 1);
					// Cells sit 100 units apart, with rows going down: index 10 is column 1, row
					// 1, at (100, -100).
					obj.transform.localPosition = new Vector3(i % 9 * 100, -(i / 9) * 100, 0);
					obj.transform.localRotation = q;
						
					_notices[i] = obj.GetComponentsInChildren<UIWidget>(true)[0];
					_notices[i].enabled = false;
				}
			}
			return _notices; 
		}
	}

	#endregion

	#region メソッド

	public void ShowNotice(System.Collections.Generic.IEnumerable<Vector2> notices) {
		foreach (Vector2 v in notices) {
			ShowNotice((int)v.x, (int)v.y);
		}
	}

	public void ShowNotice(int x, int y) {
		// Example: (2, 4) gives index 2 in the top row, and (2, 0) gives index 38 in the bottom
		// row.
		y = 4 - y;
		int v = x + 9 * y;
		// Indexes outside the notices, from a negative x or a y above 4, are ignored.
		if (v < 0 || v >= notices.Length)
			return;

		notices[v].enabled = true;
	}

	public void HideNotice(System.Collections.Generic.IEnumerable<Vector2> notices) {
		foreach (Vector2 v in notices) {
			HideNotice((int)v.x, (int)v.y);
		}
	}
	public void HideNotice(int x, int y) {
		y = 4 - y;
		int v = x + 9 * y;
		if (v < 0 || v >= notices.Length)
			return;
		
		notices[v].enabled = false;
	}

	public void HideNotice() {
		foreach (UIWidget w in notices) {
			w.enabled = false;
		}
	}
	#endregion
}
