using System;
using UnityEngine;

/// <summary>
/// サーバーで返す日付文字列を扱うユーティリティ
/// </summary>
public static class TDTimeUtil
{
	/// <summary>
	/// タイムスタンプ yyyy-MM-dd HH:mm:ss 形式
	/// </summary>
	public static string ParseExact( DateTime dateTime )
	{
		// Uses the current culture, so separators may vary by locale.
		return dateTime.ToString( "yyyy-MM-dd HH:mm:ss" );
	}

	/// <summary>
	/// タイムスタンプ yyyy-MM-dd HH:mm:ss 形式
	/// </summary>
	public static DateTime ParseExact( string dateString )
	{
		try
		{
			// A null provider means the current culture; any failure, including null input, ends
			// up in the catch below.
			return DateTime.ParseExact( dateString, "yyyy-MM-dd HH:mm:ss", null );
		}
		catch
		{
		}

		// Failure returns the default DateTime, so callers never see an exception.
		return new DateTime();
	}
}
