/// <summary>
/// Td scenario resouce type.
/// </summary>
public enum TDScenarioResouceType{
	/// <summary>
	/// Implicit values 0 to 3 in declaration order.
	/// </summary>
	Char_Texture,
	Char_Atlas, // パック
	Bg_Texture,
	Sound,
}
