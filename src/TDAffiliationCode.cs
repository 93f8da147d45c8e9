/// <summary>
/// TDAffiliationCode
/// </summary>
public enum TDAffiliationCode
{
	/// <summary>
	/// None is 0; the four affiliations follow as 1 through 4.
	/// </summary>
	None       = 0,
	Ferarudo   = 1,
	Randim     = 2,
	Gritennia  = 3,
	Murakumo   = 4,

}
