/*
 * Copy-button element data: sprite name, pivot and caption text.
 */
using UnityEngine;

public class TDXMLButtonCopy : TDXMLContainer
{
	public string imageName;
	public UIWidget.Pivot pivot;

	public string text = string.Empty;
}
