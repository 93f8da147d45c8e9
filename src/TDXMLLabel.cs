/*
 * Label element data: pivot, line width, text and effect settings.
 */
using UnityEngine;

public class TDXMLLabel : TDXMLItem
{
	public UIWidget.Pivot pivot;
	public int lineWidth;
	public UILabel.Effect effect;
	public string text = string.Empty;
	public Color effectColor = Color.black;
}
