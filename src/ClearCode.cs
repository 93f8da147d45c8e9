/// <summary>
/// クリア結果コード
/// </summary>
public enum ClearCode
{
	/// <summary>
	/// Clear is 1 here while EndType.Clear is 0, so the two enums do not convert by cast.
	/// </summary>
	None     = 0,
	Clear    = 1,
	Retire   = 2,
	GameOver = 3,
}
