/// <summary>
/// ProtocolRuleParamaterその内側にProtocolRuleParamaterを埋め込めるクラス
/// </summary>
public class ProtocolRuleParamater_Object : ProtocolRuleParamater
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ProtocolRuleParamater_Object()
	{
	}
	
	/// <summary>
	/// 中に入がProtocolRuleレイアウト
	/// </summary>
	public ProtocolRuleParamater[] paramaters { get; set; }
	
	/// <summary>
	/// パラメータータイプ
	/// </summary>
	public override ProtocolRuleParamaterType paramaterType
	{
		get
		{
			// CheckParamater is not overridden, so only the base null rule applies. The nested
			// paramaters are not checked here.
			return ProtocolRuleParamaterType.Object;
		}
	}
}
