/*
 * A dropdown option that carries a card selector filter and its label.
 */
using UnityEngine;

public class DDL_FilterContent : DropDownListContent {
	public	UILabel		label;
	public	CardSelector.Filter		filter;
}
