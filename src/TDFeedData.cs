using System;
using UnityEngine;

/// <summary>
/// フィード情報クラス
/// </summary>
public class TDFeedData
{
	// ID
	public int id;
	// タイプ
	public int type;
	// タイトル
	public string title;
	// 日時
	public DateTime	date;

	// 初期化
	public TDFeedData( ProtocolStruct.Feed feed )
	{
		this.id			= feed.feedId;
		this.type		= feed.type;
		this.title		= feed.title;
		// An unparsable date becomes the default DateTime instead of throwing.
		this.date		= TDTimeUtil.ParseExact( feed.date );
	}

	// クローン生成
	public object Clone()
	{
		return this.MemberwiseClone();
	}
}
