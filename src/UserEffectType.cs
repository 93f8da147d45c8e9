/// <summary>
/// User effect type.
/// ユーザーへの効果
/// 全国行動力回復エフェクト、×ターン発動アイテム、とか
/// </summary>
public enum UserEffectType{
	NONE               = 0,
	/// <summary>
	/// Numbering jumps from NONE 0 to 3; 1 and 2 have no name here.
	/// </summary>
	UprateDropVM       = 3,
	UprateDropCard     = 4,
}
