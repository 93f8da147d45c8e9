using System;


/// <summary>
/// ステータスエンチャント種別
/// </summary>
[Flags]
public enum EnchantEffect{
	None			= 0,
	/// <summary>
	/// One bit each, so effects combine: AtkChange | Stop = 9.
	/// </summary>
	AtkChange       = 1, // 攻撃力変動
	AtkSpeedChange  = 2, // 攻撃速度変動
	MoveSpeedChange = 4, // 移動速度変動
	Stop            = 8, // 停止
}
