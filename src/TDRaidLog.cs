using System;

/// <summary>
/// ログ情報
/// </summary>
public class TDRaidLog
{
	/// <summary>
	/// 記録時刻
	/// </summary>
	public DateTime timestamp;

	/// <summary>
	/// コマンドタイプ
	/// </summary>
	public int command;

	/// <summary>
	/// 1撃あたりのダメージ
	/// </summary>
	public int value;

	/// <summary>
	/// 表示用ユーザー名
	/// </summary>
	public string userName;

	/// <summary>
	/// リーダーカード ID マスターの 0:無し
	/// </summary>
	public int leaderCard;

	/// <summary>
	/// 何コンボ目か
	/// </summary>
	public int combo;

	/// <summary>
	/// 停止コードなどで色付き表示
	/// </summary>
	public string textColor = string.Empty;

	/// <summary>
	/// RaidUserService.response.log[n]
	/// </summary>
	public TDRaidLog( ProtocolStruct.RaidLog log )
	{
		// An unparsable timestamp becomes the default DateTime.
		this.timestamp		= TDTimeUtil.ParseExact( log.timestamp );
		this.command		= log.command;
		this.value			= log.value;
		this.userName		= log.userName;
		this.leaderCard		= log.leaderCard;
		// Color is always cleared on creation and is set afterwards for display only.
		this.textColor		= string.Empty;
		this.combo			= log.combo;
	}
}
