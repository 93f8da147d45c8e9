/// <summary>
/// Endless quest mode: 0 for endless, 1 for subjugation.
/// </summary>
public enum EndlessQuestType
{
	Endless = 0,
	Subjugation = 1,
}
