/// <summary>
/// Internal copy of Attribute's codes, with None in place of Normal at 0.
/// </summary>
internal enum TDSkillAttribute {
	None   = 0,
	Fire   = 1,
	Water  = 2,
	Wind   = 3,
	Heal   = 9
}
