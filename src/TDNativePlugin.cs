using UnityEngine;

public partial class TDNativePlugin : MonoBehaviour
{
	/// <summary>
	/// アバター取得オプション
	/// </summary>
	public enum GetAvatarSize { 
		large
		,middle
		,small
	};
	/// <summary>
	/// アバター取得オプション
	/// </summary>
	public enum GetAvatarType {
		full
		,bustup
	};

    /// <summary>
    /// スキーム
    /// </summary>
    /// <remarks>
    /// index.html にコンバートデータを置く場合は、共通のスキームを指定する
    /// </remarks>
	public static string URLScheme = "com.bribetor.summonmaster://";

	/// <summary>
	/// Assigned here and not read in the shown code.
	/// </summary>
	public static string StartUpURL = "http://app-adforce.jp/ad/p/r?_site=3139&_article=10123&_link=1527764&_image=1527761";

	#region	instance
	/// <summary>
	/// シングルトン用インスタンス
	/// </summary>
	private static TDNativePlugin _instance = null;
	/// <summary>
	/// シングルトン取得
	/// </summary>
	public static TDNativePlugin instance { get { return _instance; } }

	/// <summary>
	/// Andoridプラグイン
	/// </summary>
	private static AndroidJavaClass nativePlugin = null;

	#endregion

	#region MonoBehaviourメソッド
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Only the first instance is kept alive and runs init; later duplicates remove this
		// component without initialising.
		if (instance == null) {
			_instance = this;
			DontDestroyOnLoad(this);

            // インスタンス作る時点で初期化する
            init();
		}
		else {
			Destroy(this);
		}
	}
	#endregion
}
