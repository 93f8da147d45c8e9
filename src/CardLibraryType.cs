/// <summary>
/// カードライブラリ登録状態
/// </summary>
public enum CardLibraryType {
	/// <summary>
	/// None (0) is also the value of a field never assigned.
	/// </summary>
	None      = 0,
	Encounted = 1,
	Gotten    = 2,
}
