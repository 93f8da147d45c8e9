using System;

/// <summary>
/// 時刻取得のシーンがない都合上、
/// サーバから時刻を取得していない場合でも取得できるデータとして、
/// 指定秒毎にサーバに問い合わせるべきデータの処理
/// </summary>
public class TDSystemData
{
	DateTime	_lastSysDateUpdate;
	DateTime	_systemDate;

	// コンストラクタ
	public TDSystemData()
	{
		// 現在時刻を過去の日付にすることで、そうした初期値を排除する
		this.date  = TDTimeUtil.ParseExact("1980-01-01 12:00:00");
	}

	/// <summary>
	/// サーバー時間
	/// </summary>
	public DateTime date
	{
		get
		{
			return _systemDate;
		}
		
		private set
		{
			// The local time of each update is recorded so currentSystemDate can move server time
			// forward.
			_lastSysDateUpdate	= DateTime.Now;
			_systemDate			= value;
		}
	}

	public DateTime currentSystemDate
	{
		get
		{
			// サーバーからの日時を取得していなくても、
			// スタートからの現在時刻が分かる機能を提供する
			// このシーン最初サーバー時刻は設定されてない
			return _systemDate + ( DateTime.Now - _lastSysDateUpdate );
		}
	}

	/// <summary>
	/// システム日時をセットする
	/// </summary>
	/// <param name="dateString">サーバー返却値 yyyy-mm-dd hh:mm:ss</param>
	public void SetDate( string dateString )
	{
		// A bad string sets the default DateTime and still restarts the local reference.
		this.date = TDTimeUtil.ParseExact( dateString );
	}
}
