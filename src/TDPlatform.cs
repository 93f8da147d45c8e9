/// <summary>
/// プラットフォーム
/// </summary>
public enum TDPlatform {
	NONE    = 0,
	iPhone	  = 1, //!< iPhone
	Android	  = 2, //!< Android	
	/// <summary>
	/// 1000 keeps the editor value apart from the device values 1 and 2.
	/// </summary>
	WebPlayer = 1000, //!< WebPlayer(Editor)	
}
