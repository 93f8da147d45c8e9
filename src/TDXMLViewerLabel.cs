/*
 * Copies a TDXMLLabel record onto a UILabel, setting its transform, pivot, text, line width, and
 * effect style and colour; the record is kept so ResetActive can reapply its active flag.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;

[ExecuteInEditMode]
public class TDXMLViewerLabel : TDXMLViewerContent
{
	private TDXMLLabel xml;

	public UILabel label;

	void Start()
	{
		if(label == null)
			label = gameObject.GetComponent<UILabel>();
	}
	
	public void	SetXML(TDXMLLabel xml)
	{ 
		this.xml = xml;
		 
		label.transform.localPosition	= xml.position;
		label.transform.localScale	= xml.scale;
		label.transform.localEulerAngles = xml.rotate;
		 
		label.pivot = xml.pivot;
		label.text = xml.text;
		label.lineWidth	= xml.lineWidth;

		label.effectStyle = xml.effect;
		label.effectColor = xml.effectColor;
	}
 
	public override void ResetActive()
	{
		_ResetActive(xml.active);
	}
} 
