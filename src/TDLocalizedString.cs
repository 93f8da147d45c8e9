/// <summary>
/// ローカライズテキストキーのカテゴリー
/// </summary>
public enum TDLanguageCategory
{
	/// <summary>
	/// Bonus is 0 and ErrorCode is 99; the values between are unassigned.
	/// </summary>
	Bonus,
	
	ErrorCode = 99,//エラーコード
}

/// <summary>
/// 言語コード
/// </summary>
public enum TDLanguageCode
{
	/// <summary>
	/// None is 0, so an unset code is None rather than a language.
	/// </summary>
	None    = 0,
	Japanease  = 1,
	English    = 2,
	Zh_Tw      = 3,
	Zh_Cn      = 4,
	Ko_Kr      = 5,
}
