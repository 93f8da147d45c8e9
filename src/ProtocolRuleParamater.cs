/// <summary>
/// ProtocolRuleParamaterのベースクラス
/// </summary>
public abstract class ProtocolRuleParamater
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	protected ProtocolRuleParamater()
	{
	}
	
	/// <summary>
	/// パラメーター名
	/// </summary>
	public string paramaterName { get; set; }
	
	/// <summary>
	/// Null可か
	/// </summary>
	public bool enabledNull { get; set; }

	/// <summary>
	/// パラメータータイプ
	/// </summary>
	public virtual ProtocolRuleParamaterType paramaterType
	{
		get
		{
			// Subclasses override this to report their own kind.
			return ProtocolRuleParamaterType.None;
		}
	}

	/// <summary>
	/// ProtocolRuleParamaterのベースクラス
	/// </summary>
    /// <param name="paramater">パラメータ</param>
	/// <returns>パラメータエラー情報</returns>
	public virtual ProtocolRuleParamaterError CheckParamater(object paramater)
	{
		// Only null is checked here. Null passes when enabledNull is set, and every non-null value
		// yields None.
		return ( paramater != null || this.enabledNull ) ?
				ProtocolRuleParamaterError.None :
				ProtocolRuleParamaterError.NullParamater;
	}
}
