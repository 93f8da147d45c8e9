/*
 * Each option is its own position tween; its select message is passed on to the parent list's
 * _SelectContent.
 */
using UnityEngine;

public class DropDownListContent : TweenPosition {
	void OnSelectContent() {
		DropDownList dropDownList = NGUITools.FindInParents<DropDownList>(this.gameObject);
		if (null != dropDownList) {
			dropDownList.gameObject.SendMessage("_SelectContent", this);
		}
	}
}
