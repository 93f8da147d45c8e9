using UnityEngine;

/// <summary>
/// エリアイベント種別
/// </summary>
public enum AreaEventType
{
	/// <summary>
	/// Values are fixed explicitly, so entries can be reordered in source without changing their
	/// numbers.
	/// </summary>
	PopMonster   = 0, // 通常モンスター出現
	PopBoss      = 1, // ボス出現
	MonsterRush  = 2, // モンスター大量
	Warning      = 3, // 警告（画面演出）
	Minion      = 4, // Bossの部下
	AIEffect    = 5, // AI傾向単元表示（データ表示用）
	WarningCell = 6, // 警告（エリア生成）
}
