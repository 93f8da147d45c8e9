using System;

/// <summary>
/// TD環境のタイプ
/// </summary>
[Flags]
public enum TDEnvironment {
	/// <summary>
	/// One bit each, so environments combine: DEVELOP | RALBENOR_TEST = 3.
	/// </summary>
	NONE = 0,
	DEVELOP = 1 << 0,				//!<テスト環境(サーバー)
	RALBENOR_TEST = 1 << 1,			//!<武士道 テスト環境フラグ
	RALBENOR_STAGING = 1 << 2,		//!<武士道 Staging環境フラグ
	RALBENOR_RELEASE = 1 << 3,		//!<武士道 リリース先環境フラグ
}
