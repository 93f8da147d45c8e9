/*
 * Root object that XmlSerializer fills from a scenario element, holding the shared setting section
 * and the step defaults.
 */
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// シナリオ定義のルート
/// </summary>
[XmlRoot("scenario")]
public class TDScenarioDefinition{
	[XmlElement("setting")]
	public TDScenarioElement.Section_Setting setting { get; set; }

	[XmlElement("step")]
	public TDScenarioElement.Section_Step_Def step { get; set; }

	public void Build( TDScenarioScript script ) {
	}
}
