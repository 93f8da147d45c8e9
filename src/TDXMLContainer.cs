/*
 * Maps each child element name to an array, so repeated elements with the same name fill it
 * without a wrapper element.
 */
using System.Xml.Serialization;

public class TDXMLContainer : TDXMLItem
{
	/// <summary>
	/// Arrays that are absent from the XML stay null; CreateChild skips those.
	/// </summary>
	[XmlElement("container")]
	public TDXMLContainer[] containers = null;

	[XmlElement("table")]
	public TDXMLTable[] tables = null;

	[XmlElement("button")]
	public TDXMLButton[] buttons = null;

	[XmlElement("buttonInput")]
	public TDXMLButtonInput[] buttonsInput = null;

	[XmlElement("buttonCopy")]
	public TDXMLButtonCopy[] buttonsCopy = null;

	[XmlElement("label")]
	public TDXMLLabel[] labels = null;

	[XmlElement("image")]
	public TDXMLImage[] images = null;

	[XmlElement("reward")]
	public TDXMLReward[] rewards = null;
}
