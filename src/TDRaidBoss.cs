using System;

/// <summary>
/// ボス情報
/// </summary>
public class TDRaidBoss
{
	/// <summary>
	/// イベントID
	/// </summary>
	public int eventId;

	/// <summary>
	/// マスターのボスID
	/// </summary>
	public int bossId;

	/// <summary>
	/// シリアルID
	/// </summary>
	public int seqId;

	/// <summary>
	/// マスターのユニットID
	/// </summary>
	public int unitId;

	/// <summary>
	/// 名前
	/// </summary>
	public string bossName;

	/// <summary>
	/// 背景ID
	/// </summary>
	public int backgroundId;

	/// <summary>
	/// レベル
	/// </summary>
	public int level;

	/// <summary>
	/// HP
	/// </summary>
	public long hp;

	/// <summary>
	/// 最大HP
	/// </summary>
	public long maxHp;

	/// <summary>
	/// 攻撃力
	/// </summary>
	public int attack;

	/// <summary>
	/// 属性
	/// </summary>
	public Attribute attribute;

	/// <summary>
	/// フレンドによって召喚された時のフレンド名
	/// </summary>
	public string friendName = string.Empty;

	/// <summary>
	/// 挑戦人数
	/// </summary>
	public int enterNum;

	/// <summary>
	/// 挑戦開始時は、true
	/// </summary>
	public bool isFirstAttack = false;

	/// <summary>
	/// 救援戦
	/// </summary>
	public bool isRelief = false;

	/// <summary>
	/// コンボ数
	/// </summary>
	public int combo;

	/// <summary>
	/// コンボボーナス中は正の値
	/// </summary>
	public int comboBonus;

	/// <summary>
	/// コンボが切れる時間
	/// </summary>
	public DateTime comboCloseTime;

	/// <summary>
	/// イベント終了日
	/// </summary>
	public DateTime endDate;

	/// <summary>
	/// 初期化
	/// </summary>
	public TDRaidBoss( DateTime serverTime , ProtocolStruct.RaidBoss boss )
	{
		this.eventId		= boss.eventId;
		this.bossId			= boss.bossId;
		this.seqId			= boss.seqId;
		this.unitId			= boss.unitId;
		this.bossName		= boss.bossName;
		this.backgroundId	= boss.backgroundId;
		this.level			= boss.level;
		this.hp				= boss.hp;
		this.maxHp			= boss.maxHp;
		this.attack			= boss.attack;
		this.attribute		= ( Attribute ) boss.attribute;
		this.friendName		= boss.friendName;
		this.enterNum		= boss.enterNum;
		// The flag is inverted: the server's 0 means this is the first attack.
		this.isFirstAttack	= ( boss.isFirstAttack == 0 );
		this.isRelief		= ( boss.isRelief == 1 );
		this.combo			= boss.combo;
		this.comboBonus		= boss.comboBonus;
		
		DateTime now		= DateTime.Now;

		DateTime closeDate	= TDTimeUtil.ParseExact( boss.comboCloseTime );
		// Deadlines become local time by adding the server-side remaining span to local now, so
		// later comparisons with DateTime.Now work.
		this.comboCloseTime	= now + ( closeDate - serverTime );

		// イベント終了日
		DateTime endDate = TDTimeUtil.ParseExact( boss.endDate );
		// An unparsable date becomes the default DateTime, which makes the span hugely negative.
		this.endDate = now + ( endDate - serverTime );
	}
}
