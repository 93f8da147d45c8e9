/// <summary>
/// Navigator lines shown as text (NaviCharacter.ShowBalloon(int)) by scene: the name is the scene
/// and the voice number, the value the voice number whose text the balloon shows.
/// </summary>
public static class TDMessageMap
{
	public const int S4001_11915 = 11915;
	public const int S4001_11916 = 11916;
	public const int S4001_11917 = 11917;
	public const int S4001_11918 = 11918;
	public const int S4001_11919 = 11919;
	public const int S4001_11920 = 11920;
	public const int S4001_11921 = 11921;
}
