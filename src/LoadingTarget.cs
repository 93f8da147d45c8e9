/// <summary>
/// ローディング種別
/// </summary>
public enum LoadingTarget
{
    /// <summary>
    /// Implicit values: AssetLoad 0 through Other 3.
    /// </summary>
    AssetLoad, //!< スタートアップ画面内のアセット読み込み用
	Quest,     //!< バトル
	Dominion,  //!< ドミネーション
	Other,     //!< それ以外
	Shop,      //!< ショップ (shown like Other)
}
