namespace TDScenarioElement {
	/// <summary>
	/// アクトの種類. Each act of a step (Section_Step) reports one; the scenario manager picks the
	/// actor to create by it and the resource loader the container that loads its assets.
	/// </summary>
	public enum ActType {
		/// Act_Label itself, which no actor or container plays.
		None,
		Display,
		Stage,
		Bg,
		Char,
		Text,
		Narration,
		Sound,
		Location,
	}
}
