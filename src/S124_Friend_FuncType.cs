/// <summary>
/// s124_Friendシーンの機能別の状態
/// </summary>
public enum S124_Friend_FuncType{
	/// <summary>
	/// Implicit values: NONE 0 through EXIT 12.
	/// </summary>
	NONE,
	ASSIST,					// 助っ人
	SEARCH,					// フレンド検索
	COMMENT,				// コメント
	REQUEST,				// フレ友依頼
	REQUEST_CONFIRM,		// フレ友依頼確認
	APPROVAL,				// フレ友承認
	REJECT,					// フレ友拒否
	RELEASE,				// フレ友解除
	RELEASE_REQUEST,		// フレ友解除依頼
	RESULT,					// 完了
	RETURN,					// 戻る
	EXIT,					// 閉じる
}
