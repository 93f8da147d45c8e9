/// <summary>
/// Protocol result code.
/// プロトコル通信結果コード
/// </summary>
public enum ProtocolResultCode {
	/// <summary>
	/// Codes 1 to 7 describe server and session states; 1000 and up cover building the request,
	/// connecting and parsing the reply, kept in a separate range.
	/// </summary>
	None              = 0, 
	ServerError       = 1, //!< サーバーエラー
	Maintenance       = 2, //!< メンテナンス中リクエストされた
	InvalidVersion    = 3, //!< 不正クライアントバージョン
	SessionError      = 4, //!< 不正セッション
	SessionTimeout    = 5, //!< セッションタイムアウト
	InvalidPlatform   = 6, //!< 不正なプラットフォームを送った
	StatusError       = 7, //!< ステータス異常

	FailedParseRequest 				= 1000, //!< リクエストJSON作成失敗
	FailedConnection   				= 1001, //!< サーバーとの接続失敗
	FailedCommunication				= 1002, //!< サーバーとの通信失敗
	FailedParseUniCodeResponse      = 1003,	//!< レスポンスJSONUniCode変換失敗
	FailedParseResponse				= 1004, //!< レスポンスJSON解析失敗
	
	MaterialVersionUp = 1005, //!< アセットバンドルの更新が必要
}


/// <summary>
/// Protocol rule paramater error.
/// </summary>
public enum ProtocolRuleParamaterError{
	None             = 0,
	NullParamater    = 1, //!< ヌルパラメータ
	LessMinValue     = 2, //!< 最低値未満
	OverMaxValue     = 3, //!< 最大値超過
	LessMinStringLength = 4, //!< 最低文字数未満
	OverMaxStringLength = 5, //!< 最大文字数超過
	LessMinArrayLength = 6, //!< 最低配列数未満
	OverMaxArrayLength = 7, //!< 最大配列数超過
}

/// <summary>
/// Protocol rule paramater type.
/// </summary>
public enum ProtocolRuleParamaterType{
	None     = 0,
	Object   = 1,  //!< オブジェクト
	Number   = 2,  //!< 数値
	String   = 3,  //!< 文字列
	Bool     = 4,  //!< ブーリアン
	Array    = 5,  //!< 配列
}

/// <summary>
/// Purchase type.
/// 購入項目記録用
/// </summary>
public enum PurchaseType{
	NONE                = 0,
	STAMINA_HEAL        = 1, //!< 回復薬
	BATTLE_TIME_CLEAR   = 2, //!< ターンクリアアイテム発動
	SOL_GET_ODDS_UP     = 3, //!< ソル出現確率アップアイテム発動
	CARD_GET_ODDS_UP    = 4, //!< カード出現確率アップ
	BOOK_EXT            = 5, //!< 保管数拡張（アイテム/カードボックス）

	RAID_POINT_HEAL     = 7, //!< レイドpt消費回復
	/// <summary>
	/// ORB and ITEM jump to 11 and 12; 6 and 8 to 10 have no name.
	/// </summary>
	ORB = 11,
	ITEM = 12,
	PURCHASED = 98,
	RESULT = 99,
	RETURN = 100,
}
