/// <summary>
/// プロトコルへ渡す基本情報クラス
/// </summary>
public class ProtocolObject
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ProtocolObject(long userId, string session, TDLanguageCode language, int version, object param)
    {
        this.userId = userId;
        this.session = session;
		// The language is stored as the enum's integer value, so changing TDLanguageCode's
		// numbering changes what is sent.
		this.language = (int)language;
        this.version = version;
        this.param = param;
	}
	
	/// <summary>
	/// ユーザーID
	/// </summary>
	public long userId { get; private set; }
	
	/// <summary>
	/// セッション情報.
	/// </summary>
	public string session { get; private set; }
	
	/// <summary>
	/// 言語情報.
	/// </summary>
	public int language { get; private set; }
	
	/// <summary>
	/// バージョン情報.
	/// </summary>
	public int version { get; private set; }
	
	/// <summary>
	/// パラメータ.
	/// </summary>
	public object param { get; private set; }
}
