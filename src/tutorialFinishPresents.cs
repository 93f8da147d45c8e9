/// <summary>
/// Holds three public integers, type, value and count, with no behaviour.
/// </summary>
public class tutorialFinishPresents
{
	public int type;
	public int value;
	public int count;
}
