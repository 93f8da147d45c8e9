using System.Xml.Serialization;

/// <summary>
/// シナリオスクリプト.
/// </summary>
[XmlRoot("scenario")]
public class TDScenarioScript
{
	// ==================================================================================================================================================
	// 

	/// <summary>
	/// 章.
	/// </summary>
	[XmlAttribute("chapter")]
	public string						chapter		{ get; set; }

	/// <summary>
	/// シナリオ定義(定数).
	/// </summary>
	[XmlElement("definition")]
	public TDScenarioElement.Section_Step_Def	definition	{ get; set; }

	/// <summary>
	/// シナリオのステップ配列.
	/// </summary>
	[XmlElement("step")]
	public TDScenarioElement.Section_Step[]		steps		{ get; set; }
}
