/// <summary>
/// Reward categories of the area master's rewards (Reward.category).
/// </summary>
public static class TDRewardType
{
	/// <summary>
	/// The S rank (S-class) bonus of an area, given for a clear at rank s.
	/// </summary>
	public const int ID_SERVANT = 1;
}
