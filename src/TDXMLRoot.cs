/*
 * Top container type, bound to an XML document whose root element is named root.
 */
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("root")]
public class TDXMLRoot : TDXMLContainer 
{
}
