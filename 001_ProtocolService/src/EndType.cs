/// <summary>
/// 終了種別
/// </summary>
public enum EndType
{
	/// <summary>
	/// Clear is 0, so it is also default(EndType).
	/// </summary>
	Clear =0,
	Lose  =1,
	Cancel=2,
}
