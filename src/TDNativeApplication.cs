/*
 * Keeps one TDNativeApplication alive across scene loads and handles the Nakamap chain exchange.
 * Start waits for TDProtocolManager and registers a listener for NakamapChain responses. Regaining
 * focus, or a pass of CoNakamap, calls registLobi and sends a NakamapChain request when the user's
 * nakamapId has both params set and chain is 0. The response is passed to the user data through
 * OnReceiveNakamapChain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ネイティブ通信用アプリケーション
/// </summary>
public class TDNativeApplication : MonoBehaviour
{
    static TDNativeApplication _instance = null;

    /// <summary>
    /// 初期化します
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            DontDestroyOnLoad(gameObject);
            _instance = this;
        }
        else
        {
            // A later copy destroys itself, so only the first instance persists and reacts to
            // focus and responses.
            Destroy(gameObject);
        }
    }

    bool _isInitialized = false;
    
    /// <summary>
    /// 初期化を開始します
    /// </summary>
    IEnumerator Start()
    {
        CommonDebug.Log("TDNativeApplication 初期化開始");

        while (TDProtocolManager.instance == null)
        {
            yield return 0;
        }
        
        // Registration has to wait until TDProtocolManager.instance exists. The handler is given
        // by name, so renaming OnReceiveNakamapChain means changing this string too.
        TDProtocolManager.AddProtocolListener(ProtocolId.NakamapChain, gameObject, "OnReceiveNakamapChain");
        
        CommonDebug.Log("TDNativeApplication 初期化終了");
    }

    /// <summary>
    /// TDNativeApplicationを取得します
    /// </summary>
    public static TDNativeApplication instance
    {
        get
        {
            return _instance;
        }
    }

    void OnApplicationFocus(bool focus)
    {
        CommonDebug.Log("OnApplicationFocus:" + focus);
        if (focus)
        {
            // カムバック判定
            if (TDDataManager.instance != null && TDDataManager.instance.userData != null)
            {
                ProtocolStruct.NakamapInfo nakamapInfo = TDDataManager.instance.userData.nakamapId;
                // Requests only when both params are non-empty and chain is 0, and the same test
                // guards StartCoroutineForNakamap and CoNakamap. registLobi takes param1 first,
                // then param0.
                if (nakamapInfo != null && !string.IsNullOrEmpty(nakamapInfo.param0) && !string.IsNullOrEmpty(nakamapInfo.param1) && nakamapInfo.chain == 0)
                {
                    CommonDebug.Log("Nakamap Chain request");
                    TDNativePlugin.registLobi(nakamapInfo.param1, nakamapInfo.param0);
                    
                    ProtocolService.NakamapChain service = new ProtocolService.NakamapChain();
                    service.isUseDefaultResultErrorHandler = false;
                    service.isUseDefaultStatusErrorHandler = false;
                    TDProtocolManager.Request(service);
                }
            }
        }
    }

    /// <summary>
    /// NakamapChainのレスポンスを受信します
    /// </summary>
    /// <param name="ptr_event"></param>
    void OnReceiveNakamapChain(CommonProtocolEvent ptr_event)
    {
        // Invoked for NakamapChain responses through the listener registered in Start, covering
        // requests sent from OnApplicationFocus and CoNakamap.
        ProtocolService.NakamapChain response = ptr_event.protocolService as ProtocolService.NakamapChain;
        TDDataManager.instance.userData.SetReceiveNakamapChain(response);
    }

    /// <summary>
    /// NakamapChain用のコルーチンを開始
    /// </summary>
    public void StartCoroutineForNakamap()
    {
        ProtocolStruct.NakamapInfo nakamapInfo = TDDataManager.instance.userData.nakamapId;
        if (nakamapInfo != null && !string.IsNullOrEmpty(nakamapInfo.param0) && !string.IsNullOrEmpty(nakamapInfo.param1) && nakamapInfo.chain == 0)
        {
            // Each call sets cnt to 30. The coroutine starts only when cnt was 0, so a call while
            // cnt is nonzero just resets it to 30 and starts no second coroutine.
            if (cnt == 0) {
               cnt = 30;
               StartCoroutine(CoNakamap());
            } else {
                cnt = 30;
            }
        }
    }
    int cnt = 0;

    /// <summary>
    /// NakamapChain
    /// </summary>
    IEnumerator CoNakamap()
    {
        CommonDebug.Log("CoNakamap: " + cnt);
        // The break ends the loop after one pass, so the coroutine runs the same check and request
        // as OnApplicationFocus once, yields one frame and finishes.
        while(true) {            
            // カムバック判定
            if (TDDataManager.instance != null && TDDataManager.instance.userData != null)
            {
                ProtocolStruct.NakamapInfo nakamapInfo = TDDataManager.instance.userData.nakamapId;
                if (nakamapInfo != null && !string.IsNullOrEmpty(nakamapInfo.param0) && !string.IsNullOrEmpty(nakamapInfo.param1) && nakamapInfo.chain == 0)
                {
                    CommonDebug.Log("Nakamap Chain request");
                    TDNativePlugin.registLobi(nakamapInfo.param1, nakamapInfo.param0);
                    
                    ProtocolService.NakamapChain service = new ProtocolService.NakamapChain();
                    service.isUseDefaultResultErrorHandler = false;
                    service.isUseDefaultStatusErrorHandler = false;
                    TDProtocolManager.Request(service);
                }
            }
            break;
        }
        
        yield return null;
    }
}
