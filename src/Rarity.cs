/// <summary>
/// Rarity tiers rise from 0 (C) to 6 (LE), so they compare numerically.
/// </summary>
public enum Rarity {
	C   = 0,	
	UC  = 1,	
	R   = 2,
	SR  = 3,
	SSR = 4,	
	UR  = 5,
	LE  = 6,
}
