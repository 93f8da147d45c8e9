/*
 * Queues named asset loads, runs up to maxLoadCount of them at once through AssetBundleLoader, and
 * keeps each loaded object in a static dictionary that every instance shares. LoadReserve adds or
 * merges a LoadInfo per name in _reserves. RunReservations first serves reservations whose name is
 * already in that dictionary, then starts loads up to the cap. Each load returns through
 * OnLoadComplete to a coroutine, which stores the asset, calls the handlers a frame later and then
 * calls Step to start the next queued load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// 複数アセットローダー
[AddComponentMenu("TD/Common/Loader/MultipleAssetLoader")]
public class MultipleAssetLoader : MonoBehaviour
{

    // 予約管理時のアセットの取り扱いモード
    [Flags]
    public enum ReserveMode
    {
        /// <summary>
        /// The overlap bits decide what LoadReserve does when the name is already queued;
        /// Release_Manual and Unused_Cashe clear the auto-release and cache flags given to the
        /// loader. Overlap_Add has None's value, so the two cannot be told apart.
        /// </summary>
        None = 0,

        //-----------
        // オーバーラップ（既に予約済みの読み込みがある場合の処理）
        Overlap_Add = None,     // [D] 上書きしない（自動破棄なし）
        Overlap_Update = (1 << 1),      // 予め予約されている情報を全て除外する
        Overlap_Cancel = (1 << 2),      // 新規に予約を入れない

        //-----------
        // [ D ]自動破棄なし
        // [ 1 ]破棄を使用する（一連の処理が終わったら破棄）
        Release_Manual = 1 << 3,    

        //-----------
        // [D] 読み込み済みのものが存在すれば、それを優先する
        // [1] Cacheを使用しない
        Unused_Cashe = 1 << 4,
    }

    public ReserveMode defaultReserveMode;

    public bool isDestroyed{private set; get;}

    /// <summary>
    /// RunReservations starts loads only while _currentLoadCount is below this; Step then replaces
    /// each finished load with one queued load.
    /// </summary>
    [SerializeField]
    public int maxLoadCount = 10;

    /// <summary>
    /// Loads started and not yet finished: raised before each LoadAssetBundle call, lowered in
    /// CoLoadAsset.
    /// </summary>
    private     int _currentLoadCount;
    public      bool    isHandlingError;

    /// <summary>
    /// Holds at most one LoadInfo per name while it waits; an entry leaves when it is dispatched or
    /// served from the shared dictionary, so a later LoadReserve for that name makes a new entry.
    /// </summary>
    private List<LoadInfo> _reserves = new List<LoadInfo>();


    // ロード済みアセット
    private static Dictionary<string, AssetInfo>  _assets = new Dictionary<string, AssetInfo>();

    //-----------
    public static void ReleaseAssets()
    {
        // Keys are collected first and removed afterwards because a Dictionary cannot change while
        // it is being enumerated; only entries loaded without Release_Manual are dropped, and only
        // their dictionary references go.
        var dic = new List<KeyValuePair<string, AssetInfo>>();
        foreach(var item in _assets)
        {
            if(item.Value != null && item.Value.isAutoRelease)
            {
                dic.Add(item);
            }
        }
        foreach(var item in dic)
        {
            _assets.Remove(item.Key);
        }
        dic.Clear();
    }

    //-----------
    public ReserveMode GetOverlapMode(ReserveMode mode)
    {
        // Masks out the release and cache bits: Overlap_Update|Release_Manual (2|8=10) gives
        // Overlap_Update (2). With both overlap bits set the result matches no case, so
        // LoadReserve takes the default branch.
        return mode & (ReserveMode.Overlap_Update | ReserveMode.Overlap_Cancel);
    }

    //-----------
    public ReserveMode GetReleaseMode(ReserveMode mode)
    {
        return mode & (ReserveMode.Release_Manual);
    }


    public bool isDone      {private set; get;}

    public int loadCount    {get{return _currentLoadCount;}}

    //-----------
    public T[] GetAssets<T>() where T : UnityEngine.Object
    {
        var type = typeof(T);
        var cont_list = new List<T>();

        foreach(var item in _assets)
        {
            // Only the exact runtime type matches, so subclasses of T are left out; the results
            // include assets loaded by any instance.
            if(item.Value != null && item.Value.asset != null && type.Equals(item.Value.asset.GetType()))
            {
                cont_list.Add(item.Value.asset as T);
            }
        }
        return cont_list.ToArray();
    }


    //-----------
    public T GetAsset<T>(string assetName) where T : UnityEngine.Object
    {
        AssetInfo info;
        if(_assets.TryGetValue(assetName, out info))
        {
            return info.asset as T;
        }
        return null;
    }
        

    //-----------
    public void LoadReserve(string assetName, Type type, AssetHandlerArg handler, object data, ReserveMode mode = ReserveMode.None)
    {
        // Zero means no mode was given, so the default applies; any nonzero mode, even one with
        // only the release or cache bit, replaces it entirely.
        if(0 == mode)
        {
            mode = defaultReserveMode;
        }

        //--------
        HandlerInfo handlerInfo = new HandlerInfo();
        handlerInfo.callbackArg = handler;
        handlerInfo.data = data;
        
        var load = _reserves.Find(a => a.assetName == assetName);
        if(load == null)
        {
            load = new LoadInfo();
            load.assetName  = assetName;
            load.systemType = type;
            load.mode       = mode;

            if(handler != null)
            {
                load.handlers.Add(handlerInfo);
            }

            _reserves.Add(load);
        }
        else
        {
            // For a name already queued, Overlap_Update replaces all handlers and the mode,
            // Overlap_Cancel leaves the entry as it is, and otherwise the handler is appended and
            // the mode overwritten; systemType is kept in every case.
            switch(GetOverlapMode(mode))
            {
                // 上書き
                case ReserveMode.Overlap_Update:
                    load.handlers.Clear();
                    if(handler != null)
                    {
                        load.handlers.Add(handlerInfo);
                    }
                    load.mode = mode;
                    break;

                // 何もしない
                case ReserveMode.Overlap_Cancel:
                    break;

                // 上書きしない
                case ReserveMode.None:
                default:
                    if(handler != null)
                    {
                        load.handlers.Add(handlerInfo);
                    }
                    load.mode = mode;
                    break;

            }
        }
    }


    public delegate void AssetHandler(UnityEngine.Object asset);
    public delegate void AssetHandlerArg(UnityEngine.Object asset, object data);

    //-----------
    public void LoadReserve(string assetName, Type type, AssetHandler handler = null, ReserveMode mode = ReserveMode.None, object data = null)
    {
        // Same logic as the overload above, but the handler is stored as a one-argument callback.
        if(0 == mode)
        {
            mode = defaultReserveMode;
        }

        //--------
        HandlerInfo handlerInfo = new HandlerInfo();
        handlerInfo.callback = handler;
        handlerInfo.data = data;
        
        var load = _reserves.Find(a => a.assetName == assetName);
        if(load == null)
        {
            load = new LoadInfo();
            load.assetName  = assetName;
            load.systemType = type;
            load.mode       = mode;

            if(handler != null)
            {
                load.handlers.Add(handlerInfo);
            }

            _reserves.Add(load);
        }
        else
        {
            switch(GetOverlapMode(mode))
            {
                // 上書き
                case ReserveMode.Overlap_Update:
                    load.handlers.Clear();
                    if(handler != null)
                    {
                        load.handlers.Add(handlerInfo);
                    }
                    load.mode = mode;
                    break;

                // 何もしない
                case ReserveMode.Overlap_Cancel:
                    break;

                // 上書きしない
                case ReserveMode.None:
                default:
                    if(handler != null)
                    {
                        load.handlers.Add(handlerInfo);
                    }
                    load.mode = mode;
                    break;

            }
        }
    }

    private class HandlerInfo
    {
        public AssetHandler     callback        ;
        public AssetHandlerArg  callbackArg     ;
        public object           data            ;

        /// ハンドラ呼び出し
        public void Call(UnityEngine.Object asset)
        {
            // A delegate to a static method has a null Target, so such handlers are not invoked;
            // one callback, both or neither may run.
            if(callback != null && callback.Target != null)
            {
                callback(asset);
            }
            
            if(callbackArg != null && callbackArg.Target != null)
            {
                callbackArg(asset, data);
            }
        }
    }

    private class LoadInfo
    {
        public string                   assetName   ;
        public Type                     systemType  ;
        public UnityEngine.Object       assetBundle ;
        public ReserveMode              mode        ;

        public List<HandlerInfo>  handlers    = new List<HandlerInfo>();
    }

    private class AssetInfo
    {
        public UnityEngine.Object   asset;
        public bool                 isAutoRelease;
        public bool                 isUseCashe;
    }

    //-----------
    public void RunReservations()
    {
        AssetInfo asset;

        isDone = false;
        // The loop works on a copy because matched entries are removed from _reserves inside it.
        var loads = _reserves.ToArray();
        foreach(var item in loads)
        {
            if(_assets.TryGetValue(item.assetName, out asset))
            {
                // 読み込み済みリソースだったので、コールバックを呼ぶ
                _reserves.Remove(item);

                // Assets already in the dictionary reach their handlers at once, inside this call;
                // fresh loads reach theirs a frame later.
                item.handlers.ForEach(h => h.Call(asset.asset));
            }
        }

        if(0 < _reserves.Count)
        {
            // With maxLoadCount 10 and 3 loads running, at most 7 more start now; the rest wait
            // for Step.
            while(_currentLoadCount < maxLoadCount && 0 < _reserves.Count)
            {
                _currentLoadCount++;
                var load = _reserves[0];
                _reserves.RemoveAt(0);

                LoadAssetBundle(load);
            }
        }
        else
        {
            isDone = true;
        }
    }

    //-----------
    private void LoadAssetBundle(LoadInfo loadInfo)
    {
        // The LoadInfo goes to the loader as its parameter and comes back in OnLoadComplete; each
        // flag is true unless Release_Manual or Unused_Cashe is set.
        AssetBundleLoader.instance.LoadAsset
            (loadInfo.assetName, 
                OnLoadComplete, 
                loadInfo.systemType, 
                null, 
                loadInfo, 
                ((loadInfo.mode & ReserveMode.Release_Manual) == 0),
                ((loadInfo.mode & ReserveMode.Unused_Cashe) == 0)
                );
    }

    /// リソース読み込み完了
    private void OnLoadComplete(UnityEngine.Object assetBundle, object param)
    {
        // A result that arrives after OnDestroy is dropped, so its handlers never run and
        // _currentLoadCount is not lowered.
        if(isDestroyed)return;
        if(null == gameObject)return;

        var loadInfo = param as LoadInfo;

        loadInfo.assetBundle = assetBundle;

        this.gameObject.SetActive(true);

        TDSystemSetting.instance.StartCoroutine(CoLoadAsset(loadInfo));
    }


    //-----------
    private IEnumerator CoLoadAsset(LoadInfo info)
    {
        var asset = info.assetBundle;
        if(asset != null)
        {
            var assetInfo = new AssetInfo();
            assetInfo.asset = asset;

            // A new entry replaces any entry already under that name; a null result is only logged
            // and never stored.
            assetInfo.isUseCashe    = ((info.mode & ReserveMode.Unused_Cashe) == 0);
            assetInfo.isAutoRelease = ((info.mode & ReserveMode.Release_Manual) == 0);

            _assets[info.assetName] = assetInfo;
        }
        else
        {
            CommonDebug.LogWarning(string.Format("アセットのオブジェクト化に失敗しました:{0}/{1}", info.assetName, info.systemType));
        }

        // This is lowered before the handlers run, also on a null result, so a failed load still
        // frees its slot.
        _currentLoadCount--;

        // アセットを読み込み後の処理
        if(info.handlers != null)
        {
            // 次のフレームへ
            yield return 0;

            _reserves.Remove(info);

            // Handlers are called even when the asset is null, so every callback must cope with a
            // failed load.
            info.handlers.ForEach(h => h.Call(asset));

            // 最終フレームへ
            yield return 0;
        }

        // Step runs a frame after the handlers, so any LoadReserve they made is already queued and
        // can be dispatched here.
        Step();
    }

    void Step()
    {
        // Starts exactly one queued load in place of the finished one; isDone is set only when the
        // queue is empty and the last load has finished.
        if(_reserves.Count > 0)
        {
            _currentLoadCount++;
            var load = _reserves[0];
            _reserves.RemoveAt(0);

            LoadAssetBundle(load);
        }else if(_currentLoadCount == 0)
        {
            isDone = true;
        }
    }

    void OnDestroy()
    {
        isDestroyed = true;
    }


}
