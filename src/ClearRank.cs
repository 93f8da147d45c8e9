/// <summary>
/// Clear rank.
/// </summary>
public enum ClearRank
{
	/// <summary>
	/// Lower nonzero values are better ranks: s (1) is SSS, e (6) is C; None (0) sorts ahead of all
	/// of them.
	/// </summary>
	None   = 0,
	/**SSS*/ s  = 1,
	/**SS */ a  = 2,
	/**S  */ b  = 3,
	/**A  */ c  = 4,
	/**B  */ d  = 5,
	/**C  */ e  = 6,
}
