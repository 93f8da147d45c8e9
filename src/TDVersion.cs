using UnityEngine;
/// <summary>
/// One instance per platform is expected on the settings object; TDSystemSetting picks the one
/// matching its platform.
/// </summary>
public class TDVersion : MonoBehaviour
{
    /// <summary>
    /// シリアライズフィールド.
    /// </summary>
    [SerializeField] TDPlatform _platform;
    [SerializeField] int        _majorVersion;
    [SerializeField] int        _minorVersion;
    [SerializeField] int        _revisionVersion;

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

    /// <summary>
    /// メジャーバージョン取得.
    /// </summary>
    /// <value>メジャーバージョン.</value>
    public int majorVersion
    { 
        get
        {
            return _majorVersion;
        }
    }

    /// <summary>
    /// マイナーバージョン取得.
    /// </summary>
    /// <value>マイナーバージョン.</value>
    public int minorVersion
    {
        get
        {
            return _minorVersion;
        }
    }

    /// <summary>
    /// リビジョンバージョン取得.
    /// </summary>
    /// <value>リビジョンバージョン.</value>
    public int revisionVersion
    {
        get
        {
            return _revisionVersion;
        }
    }

    /// <summary>
    /// バージョン用の文字列
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="TDVersion"/>.</returns>
    public override string ToString()
    {
        // Major 1, minor 2, revision 3 gives "1.2.3", with no padding.
        return string.Format("{0}.{1}.{2}", _majorVersion, _minorVersion, _revisionVersion);
    }
}
