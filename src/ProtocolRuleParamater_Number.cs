/// <summary>
/// 数値タイプの情報を管理
/// </summary>
public class ProtocolRuleParamater_Number : ProtocolRuleParamater
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ProtocolRuleParamater_Number()
	{
	}
	
	/// <summary>
	/// 最大.
	/// </summary>
	public float maxValue { get; set; }
	
	/// <summary>
	/// 最小.
	/// </summary>
	public float minValue { get; set; }
	
	/// <summary>
	/// 最大を扱うか.
	/// </summary>
	public bool isMaxValue { get; set; }
	
	/// <summary>
	/// 最小を扱うか.
	/// </summary>
	public bool isMinValue { get; set; }
	
	/// <summary>
	/// Numberの場合はオーバーライド
	/// </summary>
    /// <param name="paramater">パラメータ情報</param>
	/// <returns>パラメータエラー情報</returns>
	public override ProtocolRuleParamaterError CheckParamater (object paramater)
	{
		ProtocolRuleParamaterError errorResult = base.CheckParamater(paramater);
		// The null check runs first; a null allowed by enabledNull passes it and converts to 0
		// below.
		if( errorResult != ProtocolRuleParamaterError.None ) {
			return errorResult;
		}
		// The conversion accepts any boxed numeric type, such as int, float or double.
		float NumberParamater = System.Convert.ToSingle(paramater);
		// Both bounds are inclusive, and each applies only when its flag is set. The minimum is
		// checked first.
		if( isMinValue && NumberParamater < minValue ) {
			return ProtocolRuleParamaterError.LessMinValue;
		}
		if( isMaxValue && NumberParamater > maxValue ) {
			return ProtocolRuleParamaterError.OverMaxValue;
		}
		return errorResult;
	}
	
	/// <summary>
	/// パラメータータイプ.
	/// </summary>
	public override ProtocolRuleParamaterType paramaterType
	{
		get
		{
			return ProtocolRuleParamaterType.Number;
		}
	}
}
