/// <summary>
/// 一本化シェーダを使用するかどうか
/// </summary>
public enum UseUnifiedShaderEnum {
	/// <summary>
	/// Default is 0, so an unset value falls back to the device-dependent choice.
	/// </summary>
	Default = 0, //!< 端末依存
	Yes     = 1, //!< 使う
	No      = 2, //!< 使わない
}
