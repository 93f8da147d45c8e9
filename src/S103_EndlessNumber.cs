/*
 * Draws a number of up to five digits as one sprite per digit, with sprites named "0" to "9".
 * Setting value splits it into digits and refreshes the sprites, and OnEnable refreshes them
 * again. With _isZeroPadding false, leading zero digits are hidden; the ones digit is always shown
 * while the object is active.
 */
using UnityEngine;

public class S103_EndlessNumber : AlignmentUITable {

	public UISprite _caption;
	public UISprite _number_10000;
	public UISprite _number_1000;
	public UISprite _number_100;
	public UISprite _number_10;
	public UISprite _number_1;
	public UISprite _unit;
	public bool _isZeroPadding = true;

	int n10000, n1000, n100, n10, n1;

	/// <summary>
	/// Starting at -9999 makes the first real assignment, including 0, differ from the stored value
	/// and trigger a refresh.
	/// </summary>
	private int _value = -9999;
	public int value {
		get { return _value; }
		set {
			if(_value != value) {
				_value = value;
				// 100000 and above is clamped to show 99999.
				if(_value >= 100000) {
					n10000 = 9;
					n1000 = 9;
					n100 = 9;
					n10 = 9;
					n1 = 9;
				} else if(_value > 0) {
					n10000 = _value/10000;
					n1000 = (_value%10000)/1000;
					n100 = (_value%1000)/100;
					n10 = (_value%100)/10;
					n1 = _value%10;
				} else {
					// Zero and negative values show all zeros.
					n10000 = 0; n1000 = 0; n100 = 0; n10 = 0; n1 = 0;
				}
				UpdateNumbers();
			}
		}
	}

	public void ChangeUnit(string name, string spriteName) {
		if(_unit != null) {
			_unit.gameObject.name = name;
			_unit.spriteName = spriteName;
			_unit.MakePixelPerfect();
		}
		// The unit sprite may change size, so the table is asked to lay itself out again.
		this.repositionNow = true;
	}

	void OnEnable() {
		UpdateNumbers();
	}

	void UpdateNumbers() {
		if(_number_10000 != null) {
			TDGameObjectUtility.ChangeSpriteName(_number_10000, n10000.ToString());
			// Each digit is hidden only when it and every higher digit are zero. For example, 305
			// without padding hides the 10000 and 1000 digits and shows 3, 0, 5.
			if(_isZeroPadding == false && n10000 == 0) {
				_number_10000.gameObject.SetActiveRecursively(false);
			} else {
				// Visible digits copy this object's active state instead of being forced on.
				_number_10000.gameObject.SetActiveRecursively(this.gameObject.active);
			}
		}
		if(_number_1000 != null) {
			TDGameObjectUtility.ChangeSpriteName(_number_1000, n1000.ToString());
			if(_isZeroPadding == false && n1000 == 0 && n10000 == 0) {
				_number_1000.gameObject.SetActiveRecursively(false);
			} else {
				_number_1000.gameObject.SetActiveRecursively(this.gameObject.active);
			}
		}
		if(_number_100 != null) {
			TDGameObjectUtility.ChangeSpriteName(_number_100, n100.ToString());
			if(_isZeroPadding == false && n100 == 0 && n1000 == 0 && n10000 == 0) {
				_number_100.gameObject.SetActiveRecursively(false);
			} else {
				_number_100.gameObject.SetActiveRecursively(this.gameObject.active);
			}
		}
		if(_number_10 != null) {
			TDGameObjectUtility.ChangeSpriteName(_number_10, n10.ToString());
			if(_isZeroPadding == false && n10 == 0 && n100 == 0 && n1000 == 0 && n10000 == 0) {
				_number_10.gameObject.SetActiveRecursively(false);
			} else {
				_number_10.gameObject.SetActiveRecursively(this.gameObject.active);
			}
		}
		if(_number_1 != null) {
			TDGameObjectUtility.ChangeSpriteName(_number_1, n1.ToString());
			_number_1.gameObject.SetActiveRecursively(this.gameObject.active);
		}
	}

}
