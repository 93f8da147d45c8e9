/*
 * Holds the game's startup configuration as a scene singleton: serialized switches for
 * environment, connection target, language and debug behaviour, plus static base paths used by
 * other code. Awake keeps the first instance and runs initializeConnect. initializeConnect sets
 * the base domain, server URL, version, language, download path and asset bundle path in that
 * order, because each later value is built from an earlier one. switchConnect reruns the same
 * sequence for a new target and overwrites the static domain and paths.
 */
using UnityEngine;
public class TDSystemSetting : MonoBehaviour
{
	///--- Field ──────────────────────────────
    /// <summary>
    /// シリアライズフィールド.
    /// </summary>
    [SerializeField] TDEnvironment _environment = TDEnvironment.DEVELOP;
    /// <summary>
    /// Selects the server set that initializeConnect points at; at runtime it changes only through
    /// switchConnect.
    /// </summary>
    [SerializeField] Domein _connect = Domein.Inside;
    [SerializeField] bool _isObraRoBilling;
    [SerializeField] bool _ClearPlayerPrefs = false;
    [SerializeField] bool _AllowSkipMovie = false;

    /// <summary>
    /// デバッグで入るためのスイッチ.
    /// </summary>
    [SerializeField] bool _passTutorial;
    [SerializeField] bool _isLocalQuest;
    [SerializeField] bool _isLocalUserData;
    [SerializeField] bool _isShowSystemInfo;
    [SerializeField] bool _isShowProtocolResponse;
    [SerializeField] long _userId;
    /// <summary>
    /// Public and serialized. initializeConnect reads it to pick the Localization language, and
    /// GetLanguageDirectory reads it for the language segment of download paths.
    /// </summary>
    public TDLanguageCode _language;
    
    /// <summary>
    /// インスタンス.
    /// </summary>
    static TDSystemSetting _instance = null;

    /// <summary>
    /// ドメイン.
    /// </summary>
    static string _domein;

    /// <summary>
    /// platform.
    /// </summary>
    TDPlatform _platform = TDPlatform.Android;

    /// <summary>
    /// zipダウンロードパス.
    /// </summary>
    public static string path_download { get; private set; }

    /// <summary>
    /// AssetBundlesパス.
    /// </summary>
    public static string path_assetbundles { get; private set; }

    /// <summary>
    /// サーバURL.
    /// </summary>
    string _serverURL = string.Empty;

    /// <summary>
    /// userId.
    /// </summary>
    [SerializeField] public string _myuserId = string.Empty;

    /// <summary>
    /// ゲーム情報のテキスト.
    /// </summary>
    Rect _rcGuiText;
    /// <summary>
    /// Version label text such as "ver.1.2.3(Android)", built in initializeConnect together with
    /// its screen rectangle _rcGuiText.
    /// </summary>
    string _sGuiText;
    
    ///--- Properties ────────────────────────
    //--- static ---
    /// <summary>
    /// インスタンスを取得します.
    /// </summary>
    /// <value>The instance.</value>
    public static TDSystemSetting instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// ドメインを取得します.
    /// </summary>
    /// <value>The domein.</value>
    public static string domein
    {
    	get
    	{
    		return _domein;
    	}
    }

    //--- non static ---
    /// <summary>
    /// 動作環境を取得 (開発用／検証用／本番) します.
    /// </summary>
    /// <value>The environment.</value>
    public TDEnvironment environment
    {
        get
        {
            return _environment;
        }
    }

    /// <summary>
    /// ドメインを取得 (インサイド／アウトサイド／テストサーバー) します.
    /// </summary>
    /// <value>The connect.</value>
    public Domein connect
    {
        get
        {
            return _connect;
        }
    }

    /// <summary>
    /// 課金処理を台湾用に切り替えます.
    /// </summary>
    public bool isObraRoBilling
    {
        get
        {
            return _isObraRoBilling;
        }
    }

    /// <summary>
    /// PlayerPrefs消去.
    /// </summary>
    public bool clearPlayerPrefs
    {
        get
        {
            return _ClearPlayerPrefs;
        }
    }

    public bool allowSkipMovie
    {
        get
        {
            return _AllowSkipMovie;
        }
    }
    
    /// <summary>
    /// ゲームのバージョン取得.
    /// </summary>
    /// <value>ゲームのバージョン.</value>
    public TDVersion version { get; private set; }
    
    /// <summary>
    /// プラットフォーム取得.
    /// </summary>
    /// <value>プラットフォーム.</value>
    public TDPlatform platform
    { 
        get
        {
            return _platform;
        }
    }

    public long userId
    {
        get
        {
            return _userId;
        }
    }

    /// <summary>
    /// 言語.
    /// </summary>
    /// <value>The language.</value>
    public TDLanguageCode language
    {
        get
        {
            return _language;
        }
    }

	public bool passTutorial
	{
		get
		{
			return _passTutorial;
		}
	}
	
	/// <summary>
	/// ローカルのクエストデータを使う.
	/// </summary>
	public bool isLocalQuest
	{
		get
		{
			return _isLocalQuest;
		}
	}
	/// <summary>
	/// ローカルのユーザーデータを使う.
	/// </summary>
	public bool isLocalUserData
	{
		get
		{
			return _isLocalUserData;
		}
	}
	/// <summary>
	/// システム情報を表示する.
	/// </summary>
	public bool isShowSystemInfo
	{
		get
		{
			return _isShowSystemInfo;
		}
	}
	/// <summary>
	/// プロトコルレスポンスを表示する.
	/// </summary>
	public bool isShowProtocolResponse
	{
		get
		{
			return _isShowProtocolResponse;
		}
	}

    
    /// <summary>
    /// サーバーのURLを取得します.
    /// </summary>
    /// <value>The server UR.</value>
    public string serverURL
    {
    	get
    	{
    		return _serverURL;
    	}
	}
	
	/// <summary>
	/// マップファイルのURLを取得します.
	/// </summary>
	public string mapFildURL
	{
		get
		{
		    // Map files sit under the download path in one folder per language, for example
		    // path_download + "/map/ja/" for Japanese.
		    return path_download + "/map/" + GetLanguageDirectory() + "/";
		}
	}
	
	/// <summary>
	/// ヘルプのURLを取得します.
	/// </summary>
	/// <value>The help URL.</value>
	public string helpURL
	{
		get
		{
			// The Inside target uses a longer help path under the domain; every other target uses
			// the short one.
			if (_connect == Domein.Inside)
			{
				return domein + "/summon_master/web/help/help.html";
			}
			
			return domein + "/help/help.html";
		}
	}
	
	///--- Methods ────────────────────────────
    /// <summary>
    /// 起動時の処理.
    /// </summary>
    void Awake()
    {
        // A second instance destroys its own GameObject before touching any static state, so the
        // first instance's settings stay in force.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        
        initializeConnect();
    }

	/// <summary>
	/// 破棄した際の処理.
	/// </summary>
    void OnDestroy()
    {
        // Only the registered instance clears the static reference, so destroying a rejected
        // duplicate leaves the reference in place.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// サーバー接続情報の初期化.
    /// ゲーム全体に適用 Scene0も対象.
    /// </summary>
    public void initializeConnect()
    {
        // Sets the static base domain for each connection target. A target not listed here keeps
        // whatever _domein held before.
        switch(_connect)
        {
            case Domein.Local:
                _domein = "file:///C:/TD/";
                break;
            case Domein.Inside:
                _domein = "http://staging.sm-game.example/";
                break;
            case Domein.Outside:
                _domein = "http://outside.dev-studio.example/";
                break;
            case Domein.WifiTest:
                _domein = "http://outside.dev-studio.example/";
                break;
            case Domein.Pending:
                _domein = "http://review.sm-game.example/";
                break;
            case Domein.Release:
                _domein = "http://web.sm-game.example/";
                break;
            case Domein.IBTest :
                _domein = "http://vms015.test-partner.example/";
            	break;
           case Domein.SemiRelease :
                _domein = "http://vms016.test-partner.example/";
            	break;
            case Domein.IBDevelop:
                _domein = "http://vms017.test-partner.example/";
            break;
            case Domein.IBTestInternal :
                _domein = "http://vms018.test-partner.example/";
            	break;
        }
        // Must run after the domain is set, because ReloadServerURL builds its result from the
        // static domein.
        _serverURL = ReloadServerURL(_connect);

        {
            /// プラットフォーム取得.
            TDVersion[] versions = GetComponents<TDVersion>();
            foreach (TDVersion v in versions)
            {
                // When several TDVersion components match the platform, the last one wins. At
                // least one must match, because version is dereferenced for the label below.
                if (v.platform == _platform)
                {
                    version = v;
                }
            }
        }

        // The label rectangle is fixed at 500 by 55, placed at (10, 5).
        int w = 500; // windos
        _rcGuiText = new Rect(10, 5, w, 55); // windos
        _sGuiText  = string.Format("ver.{0}({1})", version.ToString(), _platform);
        useGUILayout = false;

        Localization local = GetComponent<Localization>();
        // Japanease selects the "Japanease" Localization language; English and any other code
        // select "English".
        switch (_language) {
            case TDLanguageCode.Japanease:
                local.currentLanguage = "Japanease";
                break;
            case TDLanguageCode.English:
            default:
                local.currentLanguage = "English";
                break;
        }

        // path_download must be assigned before SetAssetBundleURL, which prefixes it. The local
        // asset version comes from the "TDAssetVersion" preference and is 0 when that preference
        // is absent.
        path_download = ReloadDonwloadURL(_connect);
        int localVersion = PlayerPrefs.GetInt("TDAssetVersion", 0);
        SetAssetBundleURL(localVersion);
    }
    
    /// <summary>
    /// アセットバンドルダウンロードURLの設定.
    /// </summary>
    public void SetAssetBundleURL(int localVersion = 0)
    {
        // Repeats the version lookup so this method also works when called on its own with a new
        // local version.
        TDVersion[] versions = GetComponents<TDVersion>();
        foreach(TDVersion v in versions)
        {
            if (v.platform == _platform)
            {
                version = v;
            }
        }
		
        // Fills the placeholders in the template. For example, major version 2 and local version 5
        // on Android in Japanese give path_download + "/unit/AssetBundles/version2_5/Android/ja/".
        path_assetbundles = "/unit/AssetBundles/version[[majorVersion]]_[[localVersion]]/[[platform]]/[[language]]/";
        path_assetbundles = path_assetbundles.Replace("[[majorVersion]]"  , version.majorVersion.ToString());
        path_assetbundles = path_assetbundles.Replace("[[localVersion]]"  , localVersion.ToString());
        path_assetbundles = path_assetbundles.Replace("[[platform]]", platform.ToString());
        path_assetbundles = path_assetbundles.Replace("[[language]]", GetLanguageDirectory());
        path_assetbundles = path_download + path_assetbundles;
    }
    
    /// <summary>
    /// デバッグ用：ゲームセッション中に URL を切り替える.
    /// </summary>
    /// <param name="domein">Domein.</param>
    public void switchConnect(Domein domein)
    {
        // Rebuilds every derived domain, URL and path from the new target.
        _connect = domein;
        initializeConnect();
    }

    /// <summary>
    /// サーバーURLを再取得します.
    /// </summary>
    /// <returns>サーバーURL.</returns>
    public static string ReloadServerURL(Domein connect)
    {
        switch(connect)
        {
            // These targets use the base domain itself as the server URL. WifiTest adds its own
            // sub-path, and Local, Outside and any other target fall through to the shared web
            // path.
            case Domein.Inside:    return domein; // インサイドサーバー
            case Domein.Pending:   return domein; // 審査環境
            case Domein.Release:   return domein;
            case Domein.IBTest:    return domein;
            case Domein.SemiRelease: return domein;
            case Domein.IBDevelop:   return domein;
            case Domein.IBTestInternal:   return domein;
            case Domein.WifiTest:  return domein + "/dev_wifi/web/"; // サーバーキャッシュ再現用環境
        }

        return domein + "/summon_master/web/";       // アウトサイドサーバー
    }

    /// <summary>
    /// ダウンロードURLを再取得します.
    /// </summary>
    /// <returns>ダウンロードURL.</returns>
    public static string ReloadDonwloadURL(Domein connect)
    {
        switch(connect)
        {
            // Four targets map to fixed download hosts; all others derive the download path from
            // the base domain.
            case Domein.Release:    return "http://dl.sm-game.example/download/";
            case Domein.Pending:    return "http://review.sm-game.example/download/";
            case Domein.Inside: return "http://staging.sm-game.example/download/";
            case Domein.WifiTest: return "http://dl.sm-game.example/download/";
        }
        return domein + "/download/";
    }
    
    public static string ReloadAssetResourceURL(Domein connect)
    {
        switch(connect)
        {
            case Domein.WifiTest:    return "http://dl.sm-game.example/download/unit/AssetBundles/";
            case Domein.Inside:    return "http://staging.sm-game.example/download/unit/AssetBundles/";
            case Domein.Pending:    return "http://review.sm-game.example/download/unit/AssetBundles/";
        }
        // Every target other than the three listed above uses the same fixed asset host.
        return "http://dl.sm-game.example/download/unit/AssetBundles/";
    }
    
    /// <summary>
    /// 言語コードを再取得.
    /// </summary>
    /// <returns>The language code.</returns>
    public static TDLanguageCode ReloadLanguageCode()
    {
        // Maps the device language: Chinese and Japanese both give Japanease, and everything else
        // gives English. It only returns the code and does not change _language.
        SystemLanguage lan = Application.systemLanguage;
        TDLanguageCode reloadLanguage = TDLanguageCode.English;
        switch (lan)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.Japanese:
                reloadLanguage = TDLanguageCode.Japanease;
                break;

            default:
            case SystemLanguage.English:
                reloadLanguage = TDLanguageCode.English;
                break;
        }
        return reloadLanguage;
    }

    /// <summary>
    /// 言語のディレクトリを取得.
    /// </summary>
    /// <returns>The language directory.</returns>
    public string GetLanguageDirectory()
    {
        // Returns the two-letter folder used in map and asset bundle paths; any other code returns
        // an empty string.
        switch (language)
        {
            case TDLanguageCode.Japanease:
                return "ja";
            case TDLanguageCode.English:
                return "en";
        }
        return string.Empty;
    }
}
