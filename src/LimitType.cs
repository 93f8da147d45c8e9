/// <summary>
/// 制限種別
/// 
/// プレイヤーデータ左側アイコン
/// </summary>
public enum LimitType {
	/// <summary>
	/// These are single values, not flags: 1 and 2 cover the earlier limits without being bit sums.
	/// </summary>
	ManaRecovoryLimit       = 0, // マナ（SP)回復停止
	SummonLimit             = 1, // マナ（SP)回復停止 + 召喚（出撃）停止
	DrawLimit               = 2, // マナ（SP)回復停止 + 召喚（出撃）停止 + ドロー停止
	ManaStartUpRateLimit    = 3, // 初期マナ無効
	EnemyDontKillOnAttacked = 4, // 攻撃を受けても、敵プライドを減らすフェイズの間、敵が死なない
	KnockBackRange          = 5, // ノックバック不可
}
