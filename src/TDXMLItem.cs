/*
 * Fields shared by every element: name and active are XML attributes, and the transform values are
 * child elements.
 */
using System.Xml.Serialization;
using UnityEngine;

public class TDXMLItem
{
    [XmlAttribute("name")]
	public string name = "xmlItem";

    [XmlAttribute("active")]
	public bool active = true;
	public Vector3 position = Vector3.zero;
	public Vector3 scale = Vector3.one;
	public Vector3 rotate = Vector3.zero;
}
