/// <summary>
/// プレイヤー側
/// </summary>
public enum Side{
	/// <summary>
	/// Player is 0, so it is also default(Side).
	/// </summary>
	Player = 0,
	Enemy  = 1,
}
