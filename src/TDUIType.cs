/////<summary>
/////TDUI 種別
/////</summary>
public enum TDUIType {
	/// <summary>
	/// None is 0, the default.
	/// </summary>
	None,		//!< 該当なし
	Dynamic,    //!< その場で作成するUI
	Static,     //!< あらかじめプール出来るUI
}
