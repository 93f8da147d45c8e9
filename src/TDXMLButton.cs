/*
 * Button element data: sprite name, pivot, caption and a default flag.
 */
using UnityEngine;

public class TDXMLButton : TDXMLContainer
{
	public string imageName;
	public UIWidget.Pivot pivot;
	public bool defaultValue = false; 
	public string text = string.Empty;
}
