/// <summary>
/// UI sound.
/// </summary>

public enum UISound{
	// SE 16 個(#17...#32)
	SE_TapSound = 0,
	SE_DialogOK = 1,
	SE_DialogNG = 2,
	SE_Slide    = 3,
	SE_Select   = 4,
	SE_ShowDialog=5,

	SE_CardSet  = 6,
	SE_Levelup  = 7,
	/// <summary>
	/// SE_Faily is 8, the last named sound; nine of the 16 slots noted above have names.
	/// </summary>
	SE_Faily    = 8,
}
