/// <summary>
/// Arrayタイプの情報を管理
/// </summary>
public class ProtocolRuleParamater_Array : ProtocolRuleParamater
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ProtocolRuleParamater_Array()
	{
	}

	/// <summary>
	/// 要素に設定するルール
	/// </summary>
	public ProtocolRuleParamater_Object elementsRule { get; set; }
	
	/// <summary>
	/// 最大長
	/// </summary>
	public float maxLength { get; set; }
	
	/// <summary>
	/// 最小長
	/// </summary>
	public float minLength { get; set; }

	/// <summary>
	/// Arrayの場合はオーバーライド
	/// </summary>
    /// <param name="paramater">パラメータ情報</param>
	/// <returns>パラメータエラー</returns>
	public override ProtocolRuleParamaterError CheckParamater (object paramater)
	{
		// Only the base null rule is applied here, so any non-null value passes.
		ProtocolRuleParamaterError errorResult = base.CheckParamater(paramater);
		if( errorResult != ProtocolRuleParamaterError.None ) {
			return errorResult;
		}
		return errorResult;
	}
}
