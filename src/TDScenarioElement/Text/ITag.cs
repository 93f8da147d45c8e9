namespace TDScenarioElement.Text {
	/// <summary>
	/// A tag read from a text line (Font, Wait); the label keeps the tags that still affect the
	/// characters that follow and finds them again by their type.
	/// </summary>
	public interface ITag {
		TagType tagType { get; }
	}
}
