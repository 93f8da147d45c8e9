namespace TDScenarioElement {
	/// <summary>
	/// エフェクトの種類. EffectController queues the effects of one type one after another and runs
	/// the different types side by side.
	/// </summary>
	public enum EffectType {
		Fade,
		Alpha,
		Color,
		Position,
		Scale,
		Shake,
		Filter,
		Image,
		Text,
		Music,
		SE,
		Audio,
	}
}
