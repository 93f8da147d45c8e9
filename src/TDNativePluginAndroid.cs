/*
 * Connects Unity code to the Android host app through JNI, passing each call's arguments as an
 * object array. Most methods read the UnityPlayer class's currentActivity field and call an
 * instance method on that activity; the rest call static methods on the app's activity class,
 * storing that class handle in the shared nativePlugin field, which each such call reassigns.
 * Results reach C# as return values only for the access token, application boot, and last-modified
 * calls. init is called from Awake when the first instance is created.
 */
using UnityEngine;

/// <summary>
/// ネイティブ機能連携Android版
/// </summary>
public partial class TDNativePlugin : MonoBehaviour
{
	/// <summary>
    /// 初期化
    /// </summary>
    public static void init(){
        Debug.Log("-------TDNativePlugin init------");

        // Runs synchronously on the calling thread, which for Awake is Unity's main thread.
        initLobi();
    }

    /// <summary>
    /// Each call creates a new class handle; callers read its currentActivity static field to reach
    /// the running activity.
    /// </summary>
    static AndroidJavaClass createUnityPlayerClazz ()
	{
		return new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
	}

	static AndroidJavaClass createSummonMasterActivityClazz ()
	{
		return new AndroidJavaClass ("net.alnotec.summonmaster.SummonMasterActivity");
	}

    static AndroidJavaClass createNakamapClazz ()
    {
        return null;
    }

	#region Login methods

	/// <summary>
	/// Login the specified args and objectname.
	/// </summary>
	/// <param name="objectname">Objectname.</param>
	public static void login(string objectname){
	}

	#endregion

	/// <summary>
	/// アクセストークンを取得
	/// </summary>
	/// <returns>アクセストークン</returns>
	public static string getAccessToken(){
        nativePlugin = createSummonMasterActivityClazz ();
        // A null result from the Java side is replaced with an empty string, so callers only ever
        // receive a non-null string.
        string returnString = nativePlugin.CallStatic<string>("getAccessToken");
        if (returnString == null){
            returnString = string.Empty;
        }
        return returnString;
	}

	#region LOBI methods

	/// <summary>
	/// Lobiを初期化する
	/// </summary>
	public static void initLobi()
	{
        // 起動時にスレッドが死にやすいので別スレッドにしない
		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		
		// The activity object is a JNI reference; Dispose releases it once the call has returned.
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject>("currentActivity");
		oCurrentActivity.Call ("initLobi");
		oCurrentActivity.Dispose ();

	}

    /// <summary>
    /// Lobiログインするのに必要なUser IDを登録
    /// </summary>
    /// <param name="encryptedExId">暗号化済みUser ID</param>
    /// <param name="encryptIv">IV</param>
	public static void registLobi(string encryptedExId, string encryptIv)
	{
		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject>("currentActivity");
		
		// Arguments are matched by position, so the Java method must take the encrypted id first
		// and the IV second.
		object[] args = new object[2]{encryptedExId, encryptIv};
		oCurrentActivity.Call ("registLobi", args);
		oCurrentActivity.Dispose ();
	}

	/// <summary>
	/// Lobiを起動する
	/// </summary>
	public static void LaunchLobi()
    {
        AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
        AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject> ("currentActivity");
        // runOnUiThread queues the runnable on the Android UI thread, so the activity reference is
        // disposed inside it, after launchLobi has run, rather than on this thread where it could
        // be released before the runnable uses it.
        oCurrentActivity.Call ("runOnUiThread", new AndroidJavaRunnable(() => {
            oCurrentActivity.Call("launchLobi");
            oCurrentActivity.Dispose();
        }));
	}

	#endregion

	#region Nakamap methods

	public static void NakamapSetup(string name)
	{
	}

	public static bool isExternalIDSent()
	{
		return false;
	}

	public static string NakamapAccessToken()
	{
		return string.Empty;
	}

	#endregion

	#region Application methods
	public static void GetAvatar(string userIds, TDNativePlugin.GetAvatarType type, TDNativePlugin.GetAvatarSize size, string name)
	{
		Debug.Log ("NativePlugin GetAvatar");
		nativePlugin = createSummonMasterActivityClazz ();
		// Enum values are sent as their member names; for example, GetAvatarType.bustup and
		// GetAvatarSize.small become "bustup" and "small".
		object[] args = new object[4]{userIds, type.ToString(), size.ToString(), name};
		nativePlugin.CallStatic ("getAvatar", args);
	}

	public static void WordCheck(string word, string name)
	{
		// This is a static call on the activity class, not on the running activity instance.
		nativePlugin = createSummonMasterActivityClazz ();
		object[] args = new object[2]{word, name};
		nativePlugin.CallStatic ("wordCheck", args);
	}
	#endregion

	public static void ClipboardText(string copyText, string androidverson)
	{
		Debug.Log ("======= Set Clipboard =======");

		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject>("currentActivity");

		// Both values are passed through unchanged, with androidverson as a plain string.
		object[] args = new object[2]{copyText, androidverson };
		oCurrentActivity.Call ("SetTextClipboard", args);
		oCurrentActivity.Dispose ();
	}

	#region

	/// <summary>
	/// シリアル発行
	/// </summary>
	/// <param name="campKey">キャンペーン名.</param>
	/// <param name="listener">リスナー.</param>
	public static void issueSerial(string campKey, string listener){
		// The campaign key and listener string go to the static issueSerial method; nothing is
		// returned to C# here.
		nativePlugin = createSummonMasterActivityClazz ();
		object[] args = new object[2]{campKey, listener};
		nativePlugin.CallStatic ("issueSerial", args);
	}

	/// <summary>
	/// 利用可能チェック
	/// </summary>
	/// <param name="campKey">キャンペーン名.</param>
	/// <param name="serial">シリアル -S.R.用の表記取得.</param>
	/// <param name="listener">リスナー.</param>
	public static void refSerial(string campKey, string serial, string listener){
		// refSerial and useSerial take the same three values, in the same order of campaign key,
		// serial, and listener.
		nativePlugin = createSummonMasterActivityClazz ();
		object[] args = new object[3]{campKey, serial, listener};
		nativePlugin.CallStatic ("refSerial", args);
	}

	/// <summary>
	/// 利用済にする
	/// </summary>
	/// <param name="campKey">キャンペーン名.</param>
	/// <param name="serial">シリアル -S.R.用の表記取得.</param>
	/// <param name="listener">リスナー.</param>
	public static void useSerial(string campKey, string serial, string listener){
		nativePlugin = createSummonMasterActivityClazz ();
		object[] args = new object[3]{campKey, serial, listener};
		nativePlugin.CallStatic ("useSerial", args);
	}

	#endregion

	#region LocalNotification

	public static void cancelAllNotification(string name)
	{
		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject> ("currentActivity");

		// The name is wrapped in a one-element array to match the Java method's single parameter.
		object[] args = new object[1] {name};
		oCurrentActivity.Call("cancelNotification", args);
		oCurrentActivity.Dispose ();
	}

	public static void localNotification(string word, string dateTime)
	{
		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject> ("currentActivity");

		// dateTime is sent as a string, and its expected format is whatever the Java
		// localNotification method parses.
		object[] args = new object[2] { word, dateTime };
		oCurrentActivity.Call("localNotification", args);
		oCurrentActivity.Dispose ();
	}

	#endregion

	#region Registration

	public static void GetRegistrationId(string name)
	{
		Debug.Log ("GetRegistrationId");
		string returnString = string.Empty;
		
		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject> ("currentActivity");
		object[] args = new object[1] { name };
		// The Java method returns nothing to this call, so no registration id comes back as a
		// return value.
		oCurrentActivity.Call("GetGCMRegistrationId", args);
		oCurrentActivity.Dispose ();
	}

	public static void UnregistrationId(string name)
	{
		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject> ("currentActivity");
		object[] args = new object[1] {name};
		oCurrentActivity.Call("UnregistrationId", args);
		oCurrentActivity.Dispose ();
	}

	#endregion

	#region application

	public static bool BootApplication (string url)
	{
		bool ret = false;
		
		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject> ("currentActivity");
		object[] args = new object[1] {url};
		// Call<bool> returns the Java method's boolean, which replaces the initial false.
		ret = oCurrentActivity.Call<bool>("bootApplication", args);
		oCurrentActivity.Dispose ();
		
		return ret;
	}

	/// <summary>
	/// Returns true for any url, including null, without calling the native side.
	/// </summary>
	public static bool CanOpenURL (string url)
	{
		bool ret = false;
		ret = true;
		return ret;
	}
	
	public static void SendMessage(string name, string methodName, object parameter, SendMessageOptions options)
	{
		// GameObject.Find returns null when no active object has this name, and the next line then
		// throws a NullReferenceException.
		GameObject go = GameObject.Find (name);
		go.SendMessage (methodName, parameter, options);
	}
	#endregion


	public static string GetLastModified(string path)
	{
		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject> ("currentActivity");
		object[] args = new object[1] {path};
		// The string is returned as received, without the null-to-empty substitution that
		// getAccessToken applies.
		string dateTime = oCurrentActivity.Call<string>("GetLastModified",  args);
		oCurrentActivity.Dispose ();
	
		return dateTime;
	}

	public static void SetLastModified(string path, string dateTime)
	{
		AndroidJavaClass unityPlayerClazz = createUnityPlayerClazz ();
		AndroidJavaObject oCurrentActivity = unityPlayerClazz.GetStatic<AndroidJavaObject> ("currentActivity");
		object[] args = new object[2] {path, dateTime};
		// This stores a time under the path that GetLastModified later reads back for the same
		// path.
		oCurrentActivity.Call("SetLastModified",  args);
		oCurrentActivity.Dispose ();
	}
}
