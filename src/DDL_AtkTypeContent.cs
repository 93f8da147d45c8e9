/*
 * A dropdown option that carries an attack type category and its label.
 */
using UnityEngine;

public class DDL_AtkTypeContent : DropDownListContent {
	public	UILabel		label;
	public	AtkTypeCategory	category;
}
