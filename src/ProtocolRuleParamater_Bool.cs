/// <summary>
/// Boolタイプの情報を管理
/// </summary>
public class ProtocolRuleParamater_Bool : ProtocolRuleParamater
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ProtocolRuleParamater_Bool()
	{
	}
	
	/// <summary>
	/// パラメータータイプ
	/// </summary>
	public override ProtocolRuleParamaterType paramaterType
	{
		get
		{
			// Only the base null rule applies; the value's type is not checked.
			return ProtocolRuleParamaterType.Bool;
		}
	}
}
