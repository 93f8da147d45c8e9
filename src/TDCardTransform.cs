/// <summary>
/// Plain data holder with settable status, ruru, cards and ruruTransform properties.
/// </summary>
public class TDCardTransform
{
	public int status { get; set; }

	public int ruru { get; set; }

	public int[] cards { get; set; }

	public int ruruTransform { get; set; }
}
