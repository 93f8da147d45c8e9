/*
 * Sends protocol requests to the server one at a time and hands the results to registered
 * listeners. Request starts the CoRequest coroutine on the single instance; each coroutine queues
 * a ticket, waits its turn, serializes and signs the request, posts it, parses the reply into the
 * service's response object and then takes one outcome: a retry dialog, a version-up dialog, an
 * error dialog or dispatch through SendMessage to ProtocolMessage components added by
 * AddProtocolListener. The wait queue, the list of running URLs, the stored material version and
 * the last failed request are shared by all calls, and RetryRequest reruns that stored failure.
 */
using Newtonsoft.Json;
using ProtocolService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class TDProtocolManager : MonoBehaviour
{
    /// <summary>
    /// One ticket object per running CoRequest; only the coroutine whose ticket is at the head
    /// proceeds, so requests go out one at a time in arrival order, and every path that enqueues
    /// must dequeue exactly once.
    /// </summary>
    private Queue<object> _waitQueue;
    private int _currentRequestId = 1;

    /// <summary>
    /// When set in a debug build, every request ends in the retry dialog, whatever the server
    /// returned.
    /// </summary>
    [SerializeField]
    private bool _isAlwaysError;

    /// <summary>
    /// When true, a request whose URL is already running is dropped without any callback; when
    /// false it only logs a warning and runs anyway.
    /// </summary>
    [SerializeField]
    private bool _detectSameProtocol = true;

    /// <summary>
    /// Relative URLs of requests in flight; a URL may appear more than once when duplicates are
    /// allowed, and each finished request removes one occurrence.
    /// </summary>
    private List<string> _executingProtocols = new List<string>();

    private string _session = string.Empty;

    /// <summary>
    /// Empty until the first successful response; later responses compare against it to detect a
    /// changed material version.
    /// </summary>
    private string _materialVer = string.Empty;

    /// <summary>
    /// Set when a successful response carries a different material version; the final branch of
    /// CoRequest shows the update dialog and clears it.
    /// </summary>
    private bool _isUpdateMaterial;

    /// <summary>
    /// Single shared slot: every failure that shows the retry dialog overwrites it, so RetryRequest
    /// always resends the most recent one.
    /// </summary>
    private ErrorRequest errorRequest = new ErrorRequest();

    private static TDProtocolManager _instance = null;

    private NetworkReachability internetReachability;

    public static TDProtocolManager instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// True while any request is waiting or running, because tickets stay queued until their
    /// coroutine finishes.
    /// </summary>
    public static bool isWorking
    {
        get
        {
            return _instance != null && _instance._waitQueue.Count > 0;
        }
    }

    /// <summary>
    /// The first instance becomes the singleton and is the only one that gets a wait queue; later
    /// duplicates destroy their whole GameObject.
    /// </summary>
    private void Awake()
    {
        if (_instance != null)
        {
            UnityEngine.Object.Destroy(base.gameObject);
            return;
        }
        this._waitQueue = new Queue<object>();
        _instance = this;
    }

    private void onDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Returns null and sends nothing when no instance exists; otherwise the returned Coroutine
    /// lets a caller yield until the request has finished.
    /// </summary>
    public static Coroutine Request(ProtocolServiceBase service, IndicatorPosition indicatorPosition = default(IndicatorPosition))
    {
        if (_instance != null)
        {
            CommonDebug.Log(string.Format("プロトコルの送信準備をします : protocolId:{0}", service.protocolId));
            return _instance.StartCoroutine(_instance.CoRequest(service, indicatorPosition, true));
        }
        return null;
    }

    /// <summary>
    /// Precondition: the instance must exist, since _instance is used without a check. Each
    /// listener is a ProtocolMessage component on the manager's own GameObject; unless
    /// isAllowOverlap is true, an identical id, target and method triple is not added twice.
    /// </summary>
    public static void AddProtocolListener(ProtocolId protocolId, GameObject target, string methodName, int priority = 0, bool isAllowOverlap = false)
    {
        if (isAllowOverlap || !HasProtocolListener(protocolId, target, methodName))
        {
            ProtocolMessage protocolMessage = _instance.gameObject.AddComponent<ProtocolMessage>();
            protocolMessage.protocolId = protocolId;
            protocolMessage.methodName = methodName;
            protocolMessage.target = target;
        }
    }

    /// <summary>
    /// Matches on all three of protocol id, target and method name.
    /// </summary>
    public static bool HasProtocolListener(ProtocolId protocolId, GameObject target, string methodName)
    {
        ProtocolMessage[] components = _instance.gameObject.GetComponents<ProtocolMessage>();
        if (components != null)
        {
            ProtocolMessage[] listeners = components;
            foreach (ProtocolMessage protocolMessage in listeners)
            {
                if (protocolMessage.protocolId == protocolId && protocolMessage.target == target && protocolMessage.methodName == methodName)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Object.Destroy takes effect at the end of the frame, so a check in the same frame can still
    /// find these listeners.
    /// </summary>
    public static void RemoveProtocolListener(GameObject target)
    {
        ProtocolMessage[] components = _instance.gameObject.GetComponents<ProtocolMessage>();
        if (components != null)
        {
            ProtocolMessage[] listeners = components;
            foreach (ProtocolMessage protocolMessage in listeners)
            {
                if (protocolMessage.target == target)
                {
                    UnityEngine.Object.Destroy(protocolMessage);
                }
            }
        }
    }

    /// <summary>
    /// Removes every listener matching the exact triple, including overlapping duplicates.
    /// </summary>
    public static void RemoveProtocolListener(ProtocolId protocolId, GameObject target, string methodName)
    {
        ProtocolMessage[] components = _instance.gameObject.GetComponents<ProtocolMessage>();
        if (components != null)
        {
            ProtocolMessage[] listeners = components;
            foreach (ProtocolMessage protocolMessage in listeners)
            {
                if (protocolMessage.protocolId == protocolId && protocolMessage.target == target && protocolMessage.methodName == methodName)
                {
                    UnityEngine.Object.Destroy(protocolMessage);
                }
            }
        }
    }

    /// <summary>
    /// None and StatusError count as a usable response; every other code, including the client-side
    /// Failed codes, is treated as an error.
    /// </summary>
    private bool CheckProtocolResult(ProtocolResultCode code)
    {
        switch (code)
        {
            case ProtocolResultCode.None:
            case ProtocolResultCode.StatusError:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Runs one request from start to end; the isFailed flag lets each stage be skipped after an
    /// earlier failure while control still reaches the final branch, which shows the right dialog
    /// or notifies listeners and releases the queue ticket.
    /// </summary>
    private IEnumerator CoRequest(ProtocolServiceBase service, IndicatorPosition indicatorPosition, bool generateID = true)
    {
        // Leaves before enqueuing a ticket, so no dequeue is needed; the service is stored so the
        // retry dialog can resend it.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            service.resultCode = ProtocolResultCode.FailedCommunication;
            errorRequest.service = service;
            errorRequest.indicatorPosition = indicatorPosition;
            TDSceneManager.instance.ShowRetryDialog(DialogStyle.YesNoDialog, "連線失敗\n嘗試重新連線嗎？\n\n不重新連線即返回遊戲登入畫面\n(若不重新連線可能導致遊戲資料異常)", "通信錯誤", false);
            yield break;
        }
        internetReachability = Application.internetReachability;
        // This check runs before the URL is added, so the first request for a URL always passes.
        if (this._executingProtocols.Exists((string o) => o == service.url))
        {
            if (this._detectSameProtocol)
            {
                CommonDebug.LogWarning("同じプロトコルを実行中の為、リクエストを破棄 => " + service.url);
                yield break;
            }
            CommonDebug.LogWarning("同じプロトコルを実行中に再度リクエストされました => " + service.url);
        }
        // Retries pass false so the resent request keeps the same uniqueId as the failed one.
        if (generateID)
        {
            service.uniqueId = service.GetUniqueID();
        }
        bool isShowIndicator = service.isShowIndicator;
        if (isShowIndicator)
        {
            TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Connecting, indicatorPosition, IndicatorProgressType.Percentage, true, false);
        }
        this._executingProtocols.Add(service.url);
        // A fresh object is compared by reference, so each coroutine recognises only its own
        // ticket.
        object ticket = new object();
        this._waitQueue.Enqueue(ticket);
        while (this._waitQueue.Peek() != ticket)
        {
            yield return null;
        }
        string url = service.url;
        yield return null;
        if (isShowIndicator)
        {
            TDSceneManager.instance.indicator.progress = 0f;
        }
        // Holds the request back until the scene manager reports no animation is playing.
        while (TDSceneManager.instance.isPlayingAnimation)
        {
            yield return null;
        }
        int result = 7;
        int status = 0;
        string sessionId = "PASS_SESSION_ID";
        long userId = 0;
        // A non-empty _myuserId setting takes precedence and must be a decimal number for
        // long.Parse; otherwise the id comes from the stored user data.
        if (TDSystemSetting.instance._myuserId != string.Empty)
        {
            userId = long.Parse(TDSystemSetting.instance._myuserId);
        }
        else
        {
            userId = TDDataManager.instance.userData.userId;
        }
        ProtocolRequest protocolRequest = new ProtocolRequest(userId, sessionId, TDLanguageCode.Japanease, TDSystemSetting.instance.version.ToString(), (int)TDSystemSetting.instance.platform, service.uniqueId, string.Empty, service.requestObject);
        string json = string.Empty;
        string responseText = string.Empty;
        WWW www = null;
        ProtocolResponse protocolResponse = null;
        bool isFailed = false;
        try
        {
            if (protocolRequest != null)
            {
                // Null fields are omitted from the JSON, so unset optional request values are not
                // sent.
                json = JsonConvert.SerializeObject(protocolRequest, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                json = TDProtocolManager.EscapeUnicode(json);
                Debug.Log(" && " + json);
            }
        }
        catch (Exception ex)
        {
            service.resultCode = ProtocolResultCode.FailedParseRequest;
            service.errorMessage = ex.ToString();
            CommonDebug.LogError(service.errorMessage);
            isFailed = true;
        }
        if (!isFailed)
        {
            // The MD5 of the JSON plus the salt is written as lowercase hex, two digits per byte,
            // giving 32 characters; the hash covers the text while code2 is still empty.
            string salt = "REQUEST_SIGNATURE_SALT";
            string input = json + salt;
            byte[] bytes = Encoding.ASCII.GetBytes(input);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(bytes);
            StringBuilder signature = new StringBuilder();
            foreach (byte b in hash)
            {
                signature.Append(b.ToString("x2"));
            }
            // Only an empty "code2":"" field is filled; if the serialized request lacks that exact
            // text, the signature is not inserted.
            json = json.Replace("\"code2\":\"\"", "\"code2\":\"" + signature + "\"");
            yield return null;
            if (isShowIndicator)
            {
                TDSceneManager.instance.indicator.progress = 0.1f;
            }
            WWWForm form = new WWWForm();
            form.AddField("data", json);
            Hashtable headers = new Hashtable();
            headers["User-Agent"] = "SummonMasterDevelop";
            // Only the local copy gets the server prefix; service.url stays relative so it still
            // matches the entry in _executingProtocols.
            url = TDSystemSetting.instance.serverURL + url;
            CommonDebug.Log(string.Format("Post Message => to:{0}\ndata:{1}", url, json));
            try
            {
                www = new WWW(url, form.data, headers);
            }
            catch (Exception ex)
            {
                service.resultCode = ProtocolResultCode.FailedConnection;
                service.errorMessage = ex.ToString();
                CommonDebug.LogError(service.errorMessage);
                isFailed = true;
            }
        }
        if (!isFailed)
        {
            // Polls once per frame until the download finishes.
            while (!www.isDone)
            {
                yield return null;
            }
            if (isShowIndicator)
            {
                TDSceneManager.instance.indicator.progress = 0.5f;
            }
            if (www.error != null)
            {
                service.resultCode = ProtocolResultCode.FailedCommunication;
                service.errorMessage = www.error;
                CommonDebug.LogError(service.errorMessage);
                isFailed = true;
            }
            else
            {
                try
                {
                    responseText = Regex.Replace(www.text, "\\\\[Uu]([0-9A-Fa-f]{4})", (Match m) => ((char)ushort.Parse(m.Groups[1].Value, NumberStyles.AllowHexSpecifier)).ToString());
                    Debug.Log(responseText);
                }
                catch (Exception ex)
                {
                    service.resultCode = ProtocolResultCode.FailedParseResponse;
                    service.errorMessage = ex.ToString();
                    CommonDebug.LogError(service.errorMessage);
                    isFailed = true;
                }
            }
        }
        if (!isFailed)
        {
            yield return null;
            if (isShowIndicator)
            {
                TDSceneManager.instance.indicator.progress = 0.7f;
            }
            CommonDebug.Log("プロトコルの受信が完了");
            if (TDSystemSetting.instance.isShowProtocolResponse)
            {
                CommonDebug.Log("----response----");
                CommonDebug.Log(responseText);
                CommonDebug.Log("----------------");
            }
            this._currentRequestId++;
            try
            {
                Debug.Log("response_json : " + responseText);
                protocolResponse = (JsonConvert.DeserializeObject(responseText, typeof(ProtocolResponse), new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }) as ProtocolResponse);
            }
            catch (Exception ex)
            {
                service.resultCode = ProtocolResultCode.FailedParseResponse;
                service.errorMessage = ex.ToString();
                CommonDebug.LogError("受信プロトコルのパースに失敗しました:" + service.errorMessage);
                CommonDebug.LogError("　response => \n " + responseText);
                isFailed = true;
            }
        }
        if (!isFailed)
        {
            yield return null;
            if (isShowIndicator)
            {
                TDSceneManager.instance.indicator.progress = 0.8f;
            }
            try
            {
                // The numeric result becomes the result code, and the server date is stored even
                // when that code is an error.
                result = protocolResponse.result;
                service.resultCode = (ProtocolResultCode)result;
                TDDataManager.instance.systemData.SetDate(protocolResponse.date);
                if (this.CheckProtocolResult(service.resultCode))
                {
                    service.userId = protocolResponse.userId;
                    this._session = protocolResponse.session;
                    TDDataManager.instance.currentserverVer = protocolResponse.serverVer;
                    // The first response only records the version; a later non-empty, different
                    // version turns this response into MaterialVersionUp and skips filling the
                    // response object.
                    if (string.IsNullOrEmpty(this._materialVer))
                    {
                        this._materialVer = protocolResponse.materialVer;
                    }
                    else if (!string.IsNullOrEmpty(protocolResponse.materialVer) && this._materialVer != protocolResponse.materialVer)
                    {
                        this._isUpdateMaterial = true;
                        this._materialVer = protocolResponse.materialVer;
                        service.resultCode = ProtocolResultCode.MaterialVersionUp;
                        isFailed = true;
                    }
                    if (!isFailed)
                    {
                        // The param payload is serialized again and then deserialized into the
                        // type of the existing responseObject, so the service must already hold an
                        // instance of the expected type; a null one throws and is caught below.
                        string value = TDProtocolManager.EscapeUnicode(JsonConvert.SerializeObject(protocolResponse.param, Formatting.None, new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        }));
                        service.responseObject = JsonConvert.DeserializeObject(value, service.responseObject.GetType(), new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                    }
                }
                else
                {
                    CommonDebug.LogError("通信中にエラーが発生しました:");
                }
            }
            catch (Exception ex)
            {
                // A StatusError code from the server is kept; any other failure while reading the
                // response becomes FailedParseResponse.
                if (service.resultCode != ProtocolResultCode.StatusError)
                {
                    service.resultCode = ProtocolResultCode.FailedParseResponse;
                }
                service.errorMessage = ex.ToString();
                CommonDebug.LogError("受信プロトコルのパースに失敗しました:" + service.errorMessage);
                CommonDebug.LogError("　response => \n " + responseText);
                isFailed = true;
            }
        }
        if (!isFailed)
        {
            yield return null;
            if (isShowIndicator)
            {
                TDSceneManager.instance.indicator.progress = 1f;
                yield return TDSceneManager.instance.indicator.WaitForProgressComplete(0.1f);
            }
            // Reads an int field named status, public or not, from the response object; a missing
            // field or any exception leaves status at 0.
            if (service.responseObject != null)
            {
                try
                {
                    FieldInfo field = service.responseObject.GetType().GetField("status", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                    if (field != null)
                    {
                        status = (int)field.GetValue(service.responseObject);
                    }
                }
                catch
                {
                }
            }
        }
        yield return null;
        if (isShowIndicator)
        {
            TDSceneManager.instance.indicator.HideIndicator();
        }
        // Communication and connection failures store the service and show the retry dialog
        // instead of reaching listeners.
        if (this._isAlwaysError && Debug.isDebugBuild || internetReachability == NetworkReachability.NotReachable || service.resultCode == ProtocolResultCode.FailedCommunication || service.resultCode == ProtocolResultCode.FailedConnection)
        {
            errorRequest.service = service;
            errorRequest.indicatorPosition = indicatorPosition;
            TDSceneManager.instance.ShowRetryDialog(DialogStyle.YesNoDialog, "連線失敗\n嘗試重新連線嗎？\n\n不重新連線即返回遊戲登入畫面\n(若不重新連線可能導致遊戲資料異常)", "通信錯誤", false);
            // The ticket and URL are released here so the retry, which starts a new coroutine, is
            // not dropped as a duplicate or blocked by this ticket.
            this._waitQueue.Dequeue();
            this._executingProtocols.Remove(errorRequest.service.url);
        }
        else if (service.resultCode == ProtocolResultCode.StatusError && status == 5)
        {
            TDSceneManager.instance.ShowProtocolStatusDialog(result, status, "OnCloseClientVersionUp", base.gameObject);
            this._waitQueue.Dequeue();
            this._executingProtocols.Remove(service.url);
        }
        else
        {
            // A material version change skips all listeners and result handling and only shows the
            // update dialog.
            if (!this._isUpdateMaterial)
            {
                // Listeners are notified when the result is usable or the service opts out of
                // default result handling, and only if status is 0 or the service also opts out of
                // default status handling; otherwise the service's own status dialog callback is
                // used.
                if (this.CheckProtocolResult(service.resultCode) || !service.isUseDefaultResultErrorHandler)
                {
                    if (status == 0 || !service.isUseDefaultStatusErrorHandler)
                    {
                        CommonProtocolEvent commonProtocolEvent = new CommonProtocolEvent(service);
                        ProtocolMessage[] components = this.GetComponents<ProtocolMessage>();
                        // Groups the matching listeners by messagePriority; listeners without a
                        // matching protocol id are ignored.
                        Dictionary<int, List<ProtocolMessage>> dictionary = new Dictionary<int, List<ProtocolMessage>>();
                        if (components != null)
                        {
                            ProtocolMessage[] listeners = components;
                            foreach (ProtocolMessage protocolMessage in listeners)
                            {
                                if (protocolMessage.protocolId == service.protocolId)
                                {
                                    if (!dictionary.ContainsKey(protocolMessage.messagePriority))
                                    {
                                        dictionary[protocolMessage.messagePriority] = new List<ProtocolMessage>();
                                    }
                                    dictionary[protocolMessage.messagePriority].Add(protocolMessage);
                                }
                            }
                        }
                        if (dictionary.Count > 0)
                        {
                            // Keys are not sorted: groups run from the last key the dictionary
                            // yields to the first. For example, listeners with priorities 0, 5, 0
                            // in component order give keys [0, 5], so the 5 group runs before both
                            // 0 listeners.
                            int[] priorities = new int[dictionary.Keys.Count];
                            dictionary.Keys.CopyTo(priorities, 0);
                            for (int i = 0; i < priorities.Length; i++)
                            {
                                foreach (ProtocolMessage item in dictionary[priorities[priorities.Length - i - 1]])
                                {
                                    // Skips components already destroyed and listeners whose
                                    // target is gone; DontRequireReceiver means a missing method
                                    // raises no error.
                                    if (item != null && item.target != null)
                                    {
                                        item.target.SendMessage(item.methodName, commonProtocolEvent, SendMessageOptions.DontRequireReceiver);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        TDSceneManager.instance.ShowProtocolStatusDialog(result, status, service.onClosedStatusErrorDialog, service.messageReceiver);
                    }
                }
                else
                {
                    string message = string.Empty;
                    // Codes below 10000 use a localization key with the code padded to four
                    // digits, for example 42 gives Alert_Protocol_Result_0042, falling back to
                    // Alert_Protocol_Result_0000 when absent; larger codes come from the ErrorCode
                    // language map.
                    if ((int)service.resultCode < 10000)
                    {
                        string key = string.Format("Alert_Protocol_Result_{0:D4}", (int)service.resultCode);
                        if (!Localization.instance.Contains(key))
                        {
                            key = "Alert_Protocol_Result_0000";
                        }
                        message = Localization.instance.Get(key);
                    }
                    else
                    {
                        LanguageMap language = LanguageMap.GetLanguage(TDLanguageCategory.ErrorCode, (int)service.resultCode);
                        message = language.text;
                    }
                    // The code is always shown to the user, and debug builds also append the
                    // exception or error text.
                    message += string.Format("\n\nResultCode : {0:D4}", (int)service.resultCode);
                    if (Debug.isDebugBuild)
                    {
                        message = message + "\n" + service.errorMessage;
                    }
                    TDSceneManager.instance.ShowErrorDialog(message, "錯誤");
                }
            }
            else
            {
                // Clears the flag so the next request is handled normally.
                this._isUpdateMaterial = false;
                TDSceneManager.instance.ShowErrorDialog("請提升至最新版本\n版本過舊，請更新至最新版本\n請返回遊戲登入畫面", "提升至最新版本");
            }
            // Releases the ticket so the next queued request can start, and removes one occurrence
            // of this URL.
            this._waitQueue.Dequeue();
            this._executingProtocols.Remove(service.url);
        }
    }

    /// <summary>
    /// Resends the last stored failure with generateID false, so its uniqueId is kept.
    /// </summary>
    public void RetryRequest()
    {
        _instance.StartCoroutine(_instance.CoRequest(errorRequest.service, errorRequest.indicatorPosition, false));
    }

    /// <summary>
    /// Opens the download URL for the current platform and then quits the application.
    /// </summary>
    public void OnCloseClientVersionUp()
    {
        Application.OpenURL(ApplicationMap.GetDlUrl((int)TDSystemSetting.instance.platform).DLurl);
        Application.Quit();
    }

    private static string EscapeUnicode(string input)
    {
        StringBuilder stringBuilder = new StringBuilder(input.Length);
        string source = input;
        foreach (char c in source)
        {
            if (c <= '\u007f')
            {
                stringBuilder.Append(c);
            }
            else
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "\\u{0:x4}", new object[1]
                {
                    (int)c
                });
            }
        }
        return stringBuilder.ToString();
    }
}
