/*
 * Enumerations for the animation format: blend operations, versions, interpolation, part types and
 * a packed shader-type code.
 */
using System;

public enum SsAlphaBlendOperation {
	Non,
	Mix,
	Mul,
	Add,
	Sub,
	/// <summary>
	/// Num trails each list as its member count, here 5.
	/// </summary>
	Num,
}

public enum SsAnimeFormatVersion {
	V100 = 0x10070,
	V199 = 0x19900,
	V200 = 0x20000,
	V300 = 0x30000,
	V315 = 0x31500,
	V320 = 0x32000,
	V332 = 0x33200,
	V400 = 0x40000
};

public enum SsAnimePlayDirection{
	Forward      = 0,
	Reverse      = 1,
	RoundTrip    = 2,
	ReverseRoundTrip = 3
};

public enum SsColorBlendOperation {
	Non,
	Mix,
	Mul,
	Add,
	Sub,
	Num,
}

public enum SsColorBlendTarget {
	None,
	Overall,
	Vertex,
	Num,
}

public enum SsInheritanceType {
	Parent,
	Self,
	Num,
}

public enum SsInterpolationType {
	None,
	Linear,
	Hermite,
	Bezier,
	Num,
}

public enum SsKeyCastType {
	Int,
	Float,
	Bool,
	Hex,
	Degree,
	Other,
	Num,
}

public enum SsMaterialColorBlendOperation {
	Non,
	Mul,
	Num,
}

/*
	ＳＳシェーダタイプ
*/

[Flags]
public enum SsShaderType{
	/// <summary>
	/// The color operation occupies the low nibble, read with ColorMask.
	/// </summary>
	NonColor		= 0<<0,
	MixColor		= 1<<0,
	MulColor		= 2<<0,
	AddColor		= 3<<0,
	SubColor		= 4<<0,
	ColorMask		= 0x000f,
	
	/// <summary>
	/// The alpha operation sits four bits up: MulColor | AddAlpha = 0x02 | 0x30 = 0x32.
	/// </summary>
	AlphaShift		= 4,
	NonAlpha		= 0<<4,
	MixAlpha		= 1<<4,
	MulAlpha		= 2<<4,
	AddAlpha		= 3<<4,
	SubAlpha		= 4<<4,
	AlphaMask		= 0x00f0,
	
	/// <summary>
	/// Bit 8 selects material-color multiply; Mask 0x01ff covers all three fields.
	/// </summary>
	MatColShift		= 8,
	NonMatColor		= 0<<8,
	MulMatColor		= 1<<8,
	Mask			= 0x01ff,
	/// <summary>
	/// 5 color ops × 5 alpha ops × 2 material states = 50 combinations.
	/// </summary>
	Num				= 5 * 5 * 2
};

public enum SsPartType {
	Normal,
	Root,
	Null,
	Bound,
	Sound,
	Num,
}

public enum SsSceneFormatVersion {
	V300 = 0x30000,
	V315 = 0x31500,
	V320 = 0x32000,
	V332 = 0x33200,
};

[Flags]
public enum SsSoundKeyFlags {
	Note			= 1<<0,
	Volume			= 1<<1,
	UserData		= 1<<2,
};

public enum SsSourceObjectType {
	Anim,
	Root,
	Null,
	Num,
}
