/*
 * Applies the position, scale and rotation of a TDXMLContainer to this transform and keeps the
 * record so ResetActive can reapply its active flag.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;

[ExecuteInEditMode]
public class TDXMLViewerContainer : TDXMLViewerContent
{
	private TDXMLContainer xml;

	public void	SetXML(TDXMLContainer xml)
	{
		this.xml = xml;

		transform.localPosition = xml.position;
		transform.localScale = xml.scale;
		transform.localEulerAngles = xml.rotate;
	}

	public override void ResetActive()	
	{
		_ResetActive(xml.active);
	}
}
