/// <summary>
/// ガチャ種別
/// </summary>
public enum GachaType {
	/// <summary>
	/// NONE is -1, so implicit numbering gives FRIEND 0 through STEPUP 4, and default(GachaType) is
	/// FRIEND.
	/// </summary>
	NONE = -1,
	FRIEND,
	PAY,
	LIMITED,
	LIVE,
	STEPUP,
}
