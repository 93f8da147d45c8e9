/*
 * Table element data: layout settings for a UITable plus its own child elements.
 */
using UnityEngine;

public class TDXMLTable : TDXMLContainer 
{
	public int columns;
	public UITable.Direction direction;
	public Vector2 padding = Vector2.zero;
	public bool sorted = true;
	public bool hideInactive = true;
	public bool keepWithinPanel = true;
}
