/*
 * Image element data: the pivot and the sprite file name to load.
 */
using UnityEngine;

public class TDXMLImage : TDXMLItem
{
	public UIWidget.Pivot pivot;
	public string fileName;
}
