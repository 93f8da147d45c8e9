/*
 * Builds an event entry by copying a protocol Event and parsing its start and end strings to
 * DateTime through TDTimeUtil.ParseExact; Clone returns a shallow copy.
 */
using System;
using UnityEngine;

/// <summary>
/// イベント情報クラス
/// </summary>
public class TDEventData
{
	// ID
	public int id;
	// タイプ
	public int type;
	// タイトル
	public string title;
	// サブタイトル
	public string subTitle;
	// 本文
	public string text;
	// リンク
	public string link;
	// リンク文字列
	public string linkTitle;
	// 表示開始日時
	public DateTime	startDate;
	// 表示終了日時
	public DateTime	endDate;

	// 初期化
	public TDEventData( ProtocolStruct.Event e )
	{
		this.id			= e.eventId;
		this.type		= e.type;
		this.title		= e.title;
		this.subTitle	= e.subTitle;
		this.text		= e.text;
		this.link		= e.link;
		this.linkTitle	= e.linkTitle;
		this.startDate	= TDTimeUtil.ParseExact( e.startDate );
		this.endDate	= TDTimeUtil.ParseExact( e.endDate );
	}

	// クローン生成
	public object Clone()
	{
		// The fields are strings, ints and DateTime values, so the shallow copy shares no mutable
		// state.
		return this.MemberwiseClone();
	}
}
