namespace TDScenarioElement {
	/// <summary>
	/// One effect of an act (&lt;position&gt;, &lt;alpha&gt;, &lt;shake&gt;...), as read from the
	/// script.
	/// </summary>
	public interface IEffect {
		/// エフェクトの種類.
		EffectType effectType { get; }
	}
}
