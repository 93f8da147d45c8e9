/// <summary>
/// S120_Menuに表示する新着情報
/// </summary>
public enum S120_NotifyType{
	/// <summary>
	/// Only ASSIST is explicit; the rest follow in order, so POSSESSEDITEM is 11.
	/// </summary>
	ASSIST = 0,		//!< 助っ人申請(手伝ってほしい依頼)
	CAHT,			//!< チャット(支援要請チャット)
	PRESENT,		//!< プレゼント(プレゼント受領)
	FRIEND,			//!< フレンド(フレンドリクエスト、フレンドレスポンス)
	SCENARIO,		//!< ストーリー(ストーリー更新)
	NOTICE,			//!< 運営からのお知らせ(ログイン時限定のお知らせ)
	RALBENOR,		//!< 武士団
	RAID,			//!< レイド(依頼所)
	RELIEF,			//!< レイドレスポンス
	COLLABO,		//!< コラボ
	SHOSHINSYA,		//!< 初心者支援
	POSSESSEDITEM,	//!< 交換所
};
