/// <summary>
/// Webリソースサーバー
/// </summary>
public enum TDWebResourceServer
{
	/// <summary>
	/// Implicit values 0 to 2; Dummy is the default.
	/// </summary>
	Dummy,
	Velnorix,
	Release,
}
