namespace TDScenarioElement.Text {
	/// <summary>
	/// テキスト内タグの種類: &lt;br&gt;, &lt;font&gt; and &lt;wait&gt;.
	/// </summary>
	public enum TagType {
		LineBreak,
		Font,
		Wait,
	}
}
