/*
 * A dropdown option that carries a sort type and its label.
 */
using UnityEngine;

public class DDL_SortContent : DropDownListContent {
	public	UILabel		label;
	public	SortType		sort;
}
