/// <summary>
/// No Documentation
/// </summary>
public enum EndTriggerType
{
	/// <summary>
	/// Values 0 to 4 are explicit even though each is written on the line after its name.
	/// </summary>
	EnemyAnnihilation 
	= 0, // 敵全滅
	AllyAnnihilation
	= 1, // 味方全滅
	BossSubjugation
	= 2, // ボス討伐
	PlayerLifeOut
	= 3, // プレイヤーライフ=0で敗北
	TimeOut
	= 4, // 制限時間オーバー
}
