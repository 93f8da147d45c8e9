/// <summary>
/// 画面演出コード
/// </summary>
public enum EffectCode{
	/// <summary>
	/// Screen effect codes run consecutively from 0; HideWin follows Win.
	/// </summary>
	Fadein       = 0,
	ShakeCamera  = 1,
	PlayerDamage = 2,
	MonsterRush  = 3,
	GameStart    = 4,
	GameOver     = 5,
	Win          = 6,
	HideWin      = 7,
}
