/*
 * Inline wait tag in scenario text, keeping its duration attribute as an unparsed string.
 */
using System.Xml.Serialization;

namespace TDScenarioElement.Text{
	[XmlRoot("wait")]
	public class Wait: ITag
	{
		[XmlAttribute("duration")]
		public string duration;
	
		//C#処理
		#region C# Interface
		public TagType tagType { get { return TagType.Wait; } }
		#endregion 
	}
}
