/// <summary>
/// 終了種別
/// </summary>
public enum EndType
{
	/// <summary>
	/// Clear is 0, so it is also default(EndType).
	/// </summary>
	Clear =0,
	Win   =Clear, WIN = Clear,	//!< 別名 (クリア = 勝利)
	Lose  =1,
	Cancel=2,
}
