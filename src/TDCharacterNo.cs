/// <summary>
/// Td character no.
/// </summary>
public enum TDCharacterNo {
	/// <summary>
	/// Numbering starts at 1, so 0 matches no character; values run contiguously to 18.
	/// </summary>
	Line     = 1,
	Shull    = 2,
	Tina     = 3,
	Airi     = 4,
	Issuer   = 5,
	Eric     = 6,
	Yui      = 7,
	Albatross= 8,
	Fairy    = 9,
	Eris     = 10,
	Marilyn  = 11,
	Bernice  = 12,
	Demitri  = 13,
	Sakuya   = 14,
	Mai      = 15,
	Hayate   = 16,
	Gonza    = 17,
	Rayla    = 18,
}
