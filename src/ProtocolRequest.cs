/// <summary>
/// プロトコルリクエストデータ.
/// </summary>
public class ProtocolRequest
{
    public long userId;
    public string session;
    /// <summary>
    /// Holds the TDLanguageCode as its int value, converted in the constructor.
    /// </summary>
    public int language;
    public string version;
    public int platform;
    public string code;
    public string code2;
    public object param;
	
	/// <summary>
	/// Copies each argument into the matching public field; the fields stay writable after
	/// construction.
	/// </summary>
	public ProtocolRequest(long userId, string session, TDLanguageCode language, string version, int platform, string code, string code2, object param)
	{
		this.userId = userId;
		this.session = session;
		this.language = (int)language;
		this.version = version;
		this.platform = platform;
		this.code = code;
		this.code2 = code2;
		this.param = param;
	}
}
