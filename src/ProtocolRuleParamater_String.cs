/// <summary>
/// 文字列タイプの情報を管理
/// </summary>
public class ProtocolRuleParamater_String : ProtocolRuleParamater
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ProtocolRuleParamater_String()
	{
	}

	/// <summary>
	/// 最大長
	/// </summary>
	public float maxLength { get; set; }
	
	/// <summary>
	/// 最小長
	/// </summary>
	public float minLength { get; set; }
	
	/// <summary>
	/// 最大を扱うか.
	/// </summary>
	public bool isMaxLength { get; set; }
	
	/// <summary>
	/// 最小を扱うか.
	/// </summary>
	public bool isMinLength { get; set; }
	
	/// <summary>
	/// Stringの場合はオーバーライド
	/// </summary>
    /// <param name="paramater">パラメータ情報</param>
	/// <returns>パラメータエラー</returns>
	public override ProtocolRuleParamaterError CheckParamater (object paramater)
	{
		ProtocolRuleParamaterError errorResult = base.CheckParamater(paramater);
		// A null allowed by enabledNull returns here, before ToString is called.
		if( errorResult != ProtocolRuleParamaterError.None ) {
			return errorResult;
		}
		
		// Any object is measured through ToString. Example: the int 12345 has length 5.
		string ansStr = paramater.ToString();
		int length = ansStr.Length;
		
		// Both bounds are inclusive, and each applies only when its flag is set. The minimum is
		// reported first.
		if( isMinLength && length < minLength ) {
			return ProtocolRuleParamaterError.LessMinStringLength;
		}
		
		if( isMaxLength && length > maxLength ) {
			return ProtocolRuleParamaterError.OverMaxStringLength;
		}
		return errorResult;
	}
	
	/// <summary>
	/// パラメータータイプ
	/// </summary>
	public override ProtocolRuleParamaterType paramaterType
	{
		get
		{
			return ProtocolRuleParamaterType.String;
		}
	}
}
