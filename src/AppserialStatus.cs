/// <summary>
/// AppserialStatus
/// </summary>
public enum AppserialStatus
{
	/// <summary>
	/// Zero is the unregistered default; codes then run consecutively through 6.
	/// </summary>
	NotRegist = 0,
	Published = 1,
	Used      = 2,
	Pay       = 3,
	Regist    = 4,
	Cleared   = 5,
	Complete  = 6,
}
