/// <summary>
/// チェーンタイプ
/// </summary>
public enum ChainType{
	NONE				= 0,
	TWITTER_CHAIN_START = 1,
	TWITTER_INPUT_PIN	= 2,
	RALBENOR				= 3,
	RALBENOR_EXIST       = 4,
	/// <summary>
	/// Navigation codes start at 100, apart from chain steps 0 through 4.
	/// </summary>
	RETURN				= 100,
	RESULT				= 101,
	EXIT				= 102
}
