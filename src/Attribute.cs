/// <summary>
/// Element codes; Heal jumps to 9, leaving 4 through 8 unassigned.
/// </summary>
public enum Attribute
{
	Normal = 0,
	Fire   = 1,
	Water  = 2,
	Wind   = 3,
	Heal   = 9
}
