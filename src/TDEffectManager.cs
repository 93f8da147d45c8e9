/*
 * Keeps a singleton pool of effect objects. The LoadEffect and UpdateEffect coroutines create
 * inactive copies of a base prefab ahead of time, one per frame, and file them by effect id.
 * setEffect hands the oldest idle copy out, and unsetEffect puts it back at the end of its list.
 * Effects whose EffectMap time is above zero also get a bone-animation child. That child is built
 * from a per-id template, which comes from an asset bundle through AssetBundleLoader or from bone
 * data set in the inspector. The pools are static and are created in Awake, so every other call
 * needs Awake to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TDEffectManager : MonoBehaviour {

    /// <summary>
    /// Default tilt of 70 degrees about X. It is stored on each effect as its animation angle when
    /// a caller gives none.
    /// </summary>
    public static readonly Vector3 defaultEularAngles = new Vector3(70.0f, 0, 0);

    /// <summary>
    /// Set only by the first instance to run Awake. Later instances destroy themselves.
    /// </summary>
    private static TDEffectManager _instance = null;
    public static TDEffectManager instance {
        get {
            return _instance;
        }
    }
    [SerializeField]
    private GameObject _emptyObject;

    [SerializeField]
    private GameObject _prefabRoot;     //プレファブ格納先
    [SerializeField]
    private GameObject _preloadEffectRoot;  //プレロード格納先

    [SerializeField]
    private GameObject _effectPrefab;       //ベースになるプレファブ

    /// <summary>
    /// Bone data set in the inspector. Start registers each entry as a template under its list
    /// index as the effect id, starting from index 1.
    /// </summary>
    [SerializeField]
    private List<SmoothMoves.BoneAnimationData> _embeddingAnimation;

    /// <summary>
    /// Maps effect id to an inactive template kept under _prefabRoot. Each pooled effect clones
    /// this template into its animation root.
    /// </summary>
    private static Dictionary<int, GameObject> _animationPrefabList;     //ロード済みの骨アニメプレファブ格納用
    /// <summary>
    /// Maps effect id to its idle, inactive instances. Instances handed out by setEffect are not in
    /// this list until unsetEffect returns them.
    /// </summary>
    private static Dictionary<int, List<GameObject>> _preloadEffectList; //プレロードしているエフェクトのメッシュデータ

    //操作用Object
    private Object[] commonObj = null;

    /// <summary>
    /// Counts only idle instances in the pool, so effects currently handed out are not included.
    /// Returns 0 for an unknown id.
    /// </summary>
    public int GeCreatedCount(int id) {
        if (_preloadEffectList.ContainsKey(id)) {
            var list = _preloadEffectList[id];
            if (list != null)
                return list.Count;
        }
        return 0;
    }

    /// <summary>
    /// The static dictionaries are built here, so GeCreatedCount, setEffect and the loaders fail if
    /// they run before Awake.
    /// </summary>
    protected void Awake() {
        if (_instance == null) {
            _instance = this;
            _animationPrefabList = new Dictionary<int, GameObject>();
            _preloadEffectList = new Dictionary<int, List<GameObject>>();
        } else {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Runs as a coroutine. It registers the embedded bone data first, then polls the download
    /// every 0.1 seconds until it is done.
    /// </summary>
    protected IEnumerator Start() {
        if (_embeddingAnimation != null) {
            int max = _embeddingAnimation.Count;
            for (int i = 1; i < max; i++) {
                SmoothMoves.BoneAnimationData bone = _embeddingAnimation[i];
                if (bone != null) {
                    OnLoadBoneAnimation(bone, i);
                }
            }
        }

        //入っていない時ようにPrehabをキャッシュ
        string url = TDAssetName.GetStreamingAssetPath("EffectCommon");
        // Version 0 is passed as the cache version for the bundle.
        WWW www = WWW.LoadFromCacheOrDownload(url, 0);
        while(!www.isDone) {
            yield return new WaitForSeconds(0.1f);
        }
        AssetBundle commonAB = www.assetBundle;
        commonObj = commonAB.LoadAll();
    }


    //エフェクトを配置する
    public GameObject setEffect(EffectId effectID, Vector3 worldPosition) {
        if (effectID == 0) return null;
        return setEffect((int)effectID, worldPosition);
    }
    public GameObject setEffect(EffectId effectID, Vector3 worldPosition, Transform parent) {
        if (effectID == 0) return null;
        return setEffect((int)effectID, worldPosition, parent);
    }
    /// <summary>
    /// Takes element 0, which is the instance queued longest, because unsetEffect appends to the
    /// end. Returns null for id 0, for an id that was never loaded, or when every instance of that
    /// id is in use. The last two cases are only logged.
    /// </summary>
    public GameObject setEffect(int effectID, Vector3 worldPosition) {
        if (effectID == 0) return null;

        GameObject go = null;

        if (_preloadEffectList.ContainsKey(effectID)) {
            if (_preloadEffectList[effectID].Count > 0) {
                go = _preloadEffectList[effectID][0];
                go.transform.position = worldPosition;

                //配置
                go.gameObject.SetActiveRecursively(true);

                // unsetEffect destroys this component, so each use of an instance starts with a
                // fresh one.
                go.AddComponent<S201_EffectBehaviour>();

                //リストから削除
                _preloadEffectList[effectID].RemoveAt(0);
            } else {
                Debug.Log("UnCreated Effect EffectID:" + effectID + " count:" + _preloadEffectList[effectID].Count);
            }
        } else {
            Debug.Log("UnLoaded Effect EffectID" + effectID + "Keys Count" + _preloadEffectList.Keys.Count);
        }
        return go;
    }

    /// <summary>
    /// Sets the parent before the position. Because the position is given in world space, the
    /// effect lands at worldPosition whatever the parent's transform is.
    /// </summary>
    public GameObject setEffect(int effectID, Vector3 worldPosition, Transform parent) {
        if (effectID == 0) return null;

        GameObject go = null;

        if (_preloadEffectList.ContainsKey(effectID)) {
            if (_preloadEffectList[effectID].Count > 0) {
                go = _preloadEffectList[effectID][0];
                go.transform.parent = parent;
                go.transform.position = worldPosition;

                //配置
                go.gameObject.SetActiveRecursively(true);

                go.AddComponent<S201_EffectBehaviour>();

                //リストから削除
                _preloadEffectList[effectID].RemoveAt(0);
            } else {
                Debug.Log("UnCreated Effect EffectID:" + effectID + " count:" + _preloadEffectList[effectID].Count);
            }
        } else {
            Debug.Log("UnLoaded Effect EffectID" + effectID + "Keys Count" + _preloadEffectList.Keys.Count);
        }
        return go;
    }

    //エフェクトを廃棄
    public void unsetEffect(GameObject effect) {
        Effect bh = effect.GetComponent<Effect>();
        if (bh == null) {
            Debug.LogWarning("エフェクトじゃないオブジェクトを廃棄しようとしています");
            return;
        }
        int id = bh.effectId;

        if (_preloadEffectList.ContainsKey(bh.effectId)) {
            var behaviour = effect.GetComponent<S201_EffectBehaviour>();
            if(behaviour != null) {
                Destroy(behaviour);
            }

            //親を戻して
            effect.transform.parent = _preloadEffectRoot.transform;

            //非表示して
            effect.SetActiveRecursively(false);

            //リストに戻す
            _preloadEffectList[id].Add(effect);
        }
    }

    /// <summary>
    /// 現在保持しているプリロードエフェクトを解放する
    /// </summary>
    public Coroutine UnloadEffects() {
        return StartCoroutine(CoUnloadEffects());
    }

    /// <summary>
    /// Destroys one object per frame so a large pool does not stall a single frame. Only templates
    /// and idle instances are destroyed. Effects currently in use are left in the scene.
    /// </summary>
    private IEnumerator CoUnloadEffects() {
        #region BoneAnimationプレハブ削除
        foreach(KeyValuePair<int, GameObject> prefab in _animationPrefabList) {
            DestroyImmediate(prefab.Value);
            yield return 0;
        }
        _animationPrefabList.Clear();
        #endregion

        #region プリロードエフェクト削除
        // Walks a copy of the pairs. The loop yields between destroys, and the dictionary is
        // cleared only at the end.
        foreach (KeyValuePair<int, List<GameObject>> units in new List<KeyValuePair<int, List<GameObject>>>(_preloadEffectList)) {
            while (units.Value.Count > 0) {
                GameObject go = units.Value[0];
                units.Value.RemoveAt(0);
                DestroyImmediate(go);
                yield return 0;
            }
        }
        _preloadEffectList.Clear();
        #endregion
    }

    /// <summary>
    /// エフェクトをロードして必要数プリロードする
    /// </summary>
    /// <param name="id">エフェクトID（BHF内のID）</param>
    /// <param name="localEulerAngles">傾き</param>
    /// <param name="addtive">加算フラグ（trueの場合すでにロードしている量＋１で作成）</param>
    public Coroutine LoadEffect(int id, Vector3 localEulerAngles, bool addtive = false) {
        // A single id with a count of 1. With additive set, one more instance is created even if
        // some already exist.
        Dictionary<int, int> dict = new Dictionary<int, int>();
        dict.Add(id, 1);
        return StartCoroutine(LoadEffect(dict, localEulerAngles, addtive));
    }

    public Coroutine LoadEffect(int id, bool additive = false) {
        return LoadEffect(id, defaultEularAngles, additive);
    }

    public Coroutine LoadEffect(int id, int count, Vector3 localEulerAngles, bool additive = false) {
        Dictionary<int, int> dict = new Dictionary<int, int>() { { id, count } };
        return StartCoroutine(LoadEffect(dict, localEulerAngles, additive));
    }

    public Coroutine LoadEffect(int id, int count, bool additive = false) {
        Dictionary<int, int> dict = new Dictionary<int, int>() { { id, count } };
        return StartCoroutine(LoadEffect(dict, defaultEularAngles, additive));
    }

    /// <summary>
    /// Makes the pools match dict. Every id with a loaded template that is missing from dict loses
    /// its template and its idle instances. Pools larger than the requested count are trimmed from
    /// the front. Example: 5 idle and {7:3} destroys 2. The non-additive load that follows then
    /// creates 0 and logs a warning.
    /// </summary>
    public Coroutine UpdateEffect(Dictionary<int, int> dict, bool additive = false) {
        List<int> removeKeys = new List<int>();
        foreach(KeyValuePair<int, GameObject> anim in _animationPrefabList) {
            int key = anim.Key;
            GameObject value = anim.Value;
            if(!dict.ContainsKey(key)) {
                removeKeys.Add(key);
                Destroy(value);
            }
        }
        foreach(int key in removeKeys) {
            _animationPrefabList.Remove(key);
            // Ids with an empty pool keep their dictionary entry. Only the template is removed for
            // them.
            if(_preloadEffectList.ContainsKey(key) && _preloadEffectList[key].Count > 0) {
                for (int i = 0; i < _preloadEffectList[key].Count; i++) {
                    Destroy(_preloadEffectList[key][i]);
                }
                _preloadEffectList.Remove(key);
            }
        }
        removeKeys.Clear();
        foreach(KeyValuePair<int, int> pair in dict) {
            int key = pair.Key;
            int value = pair.Value;
            if(_preloadEffectList.ContainsKey(key) && _preloadEffectList[key].Count > value) {
                int removeCount = _preloadEffectList[key].Count - value;
                for (int i = 0; i < removeCount; i++) {
                    if (_preloadEffectList[key].Count > 0) {
                        GameObject removeEffect = _preloadEffectList[key][0];
                        _preloadEffectList[key].RemoveAt(0);
                        Destroy(removeEffect);
                    }
                }
            }
        }
        return LoadEffect(dict, additive);
    }

    public Coroutine LoadEffect(Dictionary<int, int> dict, bool additive = false) {
        return StartCoroutine(LoadEffect(dict, defaultEularAngles, additive));
    }

    /// <summary>
    /// エフェクトをロードして必要数プリロードする
    /// </summary>
    /// <param name="dict">エフェクトID（BHF内のID）と個数</param>
    /// <param name="localEulerAngles"></param>
    /// <param name="additive">加算フラグ（trueの場合すでにロードしている量＋１で作成）</param>
    public IEnumerator LoadEffect(Dictionary<int, int> dict, Vector3 localEulerAngles, bool additive = false) {
        foreach (KeyValuePair<int, int> kvp in dict) {
            if (kvp.Key == 0) { continue; }

            EffectMap map = EffectMap.GetEffect(kvp.Key);
            if (map == null) {
                Debug.LogWarning("MapFile is NotFind ID:" + kvp.Key);
                continue;
            }
            //SE読み込み
            if (!string.IsNullOrEmpty(map.seName)) {
                // The clip loads in the background and is registered by onLoadSE under its name.
                // The coroutine does not wait for it.
                if (!TDSoundManager.Instance.hasSE(map.seName)) {
                    AssetBundleLoader abl = AssetBundleLoader.instance;
                    abl.LoadAsset(map.seName, onLoadSE, null, null, map.seName, false, true);
                }
            }

            //まだロードしていない骨アニメはロードしておく(同時に2回目の呼び出された時用のフラグ）
            if (map.time > 0 && !_animationPrefabList.ContainsKey(kvp.Key)) {
                // Passes false for auto-unload, the value CreateEffect uses for its own pooled
                // loads.
                yield return LoadBoneAnimation(kvp.Key, false);
            }

            //同じエフェクトを複数個ロード
            if (additive) {
                // Additive mode adds kvp.Value new instances on top of any that already exist.
                yield return CreatePreloadEffect(kvp.Key, kvp.Value, localEulerAngles);
            } else {
                // Non-additive mode tops the pool up to kvp.Value. Example: wanting 4 with 1 idle
                // creates 3. Instances handed out by setEffect are not counted.
                int loadCount = 0;
                if (_preloadEffectList.ContainsKey(kvp.Key)) {
                    int cnt = _preloadEffectList[kvp.Key].Count;
                    if (kvp.Value - cnt > 0) {
                        loadCount = kvp.Value - cnt;
                    } else {
                        loadCount = 0;
                    }
                } else {
                    loadCount = kvp.Value;
                }

                if (loadCount > 0) {
                    yield return CreatePreloadEffect(kvp.Key, loadCount, localEulerAngles);
                } else {
                    Debug.LogWarning("Too Many Preload Effect " + kvp.Key);
                }
            }
            yield return 0;
        }

        yield return 0;
    }

    /// <summary>
    /// The asset name is passed in as data, so the clip is registered under the same name that
    /// hasSE was asked about.
    /// </summary>
    private void onLoadSE(Object ab, object data = null) {
        if (ab != null) {
            AudioClip se = ab as AudioClip;
            string id = data as string;
            if (se != null) {
                TDSoundManager.Instance.SetSE(id, se);
            }
        }
    }

    // エフェクトオブジェクトを作成する
    private Coroutine CreatePreloadEffect(int id, int count, Vector3 localEulerAngles) {
        return StartCoroutine(CoCreatePreloadEffect(id, count, localEulerAngles));
    }

    /// <summary>
    /// Creates one pooled instance per frame, and the caller's yield waits until all count
    /// instances exist.
    /// </summary>
    private IEnumerator CoCreatePreloadEffect(int id, int count, Vector3 localEulerAngles) {
        for (int i = 0; i < count; i++) {
            var obj = CreateEffect(id, _preloadEffectRoot, localEulerAngles, true);
            yield return 0;
        }
    }

    public GameObject CreateEffect(EffectId id, GameObject parent) {
        return CreateEffect((int)id, parent);
    }

    // エフェクトオブジェクトを作成して返す
    public GameObject CreateEffect(int id, GameObject parent) {
        // Creates an active, unpooled effect with a zero tilt. If its animation template is not
        // loaded yet, the template is loaded with auto-unload set.
        return CreateEffect(id, parent, Vector3.zero, false);
    }
    private GameObject CreateEffect(int id, GameObject parent, Vector3 localEulerAngles, bool isAddPreloadList) {
        // Every effect is a copy of the same base prefab. What makes each one different is its
        // effectId and its optional bone-animation child.
        GameObject obj = (GameObject)Instantiate(_effectPrefab, _effectPrefab.transform.position, _effectPrefab.transform.rotation);
        Effect bh = obj.GetComponent<Effect>();
        bh.effectId = id;

        EffectMap map = EffectMap.GetEffect(id);
        if (map != null && map.time > 0) {

            //傾き保持
            bh.animationLocalEulerAngles = localEulerAngles;

            // When the template is already cached, the animation is attached now. Otherwise a
            // coroutine attaches it after the load, and the caller receives the object before that
            // happens.
            if (_animationPrefabList.ContainsKey(id)) {
                AddBoneAnimation(id, bh);
            } else {
                StartCoroutine(CoLoadAndCreateBoneAnimation(id, obj, !isAddPreloadList));
            }
        }

        //配置調整
        obj.transform.parent = parent.transform;
        // Copies the base prefab's local transform so that placement under any parent matches the
        // prefab. For example, id 42 is named Effect00042, the same name the template gets.
        obj.transform.localPosition = _effectPrefab.transform.localPosition;
        obj.transform.localRotation = _effectPrefab.transform.localRotation;
        obj.transform.localScale = _effectPrefab.transform.localScale;
        obj.name = string.Format("Effect{0:D5}", id);

        //レイヤー調整
        obj.layer = parent.layer;

        //条件よっては非表示
        if (isAddPreloadList) {
            // Pooled instances start inactive and are activated by setEffect.
            obj.SetActiveRecursively(false);

            //プリロードエフェクトリスト格納
            if (!_preloadEffectList.ContainsKey(id)) {
                _preloadEffectList.Add(id, new List<GameObject>());
            }
            _preloadEffectList[id].Add(obj);
        }

        return obj;
    }

    //骨アニメ設定
    private void AddBoneAnimation(int id, Effect bh) {
        GameObject prefab = _animationPrefabList[id];
        GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(prefab, bh.animationRoot.transform);
        bh.boneAnimation = go.GetComponent<SmoothMoves.BoneAnimation>();
        bh.animationRoot.layer = bh.gameObject.layer;
        go.layer = bh.gameObject.layer;
    }

    //骨アニメロードして設定
    private IEnumerator CoLoadAndCreateBoneAnimation(int id, GameObject obj, bool isAutoUnload) {
        yield return LoadBoneAnimation(id, isAutoUnload);
        // If the load failed, the callback returned early on a null asset and left no entry, so
        // the effect stays without animation.
        if (_animationPrefabList.ContainsKey(id)) {
            Effect bh = obj.GetComponent<Effect>();
            AddBoneAnimation(id, bh);
        }
    }

    //骨アニメロード
    private Coroutine LoadBoneAnimation(int id, bool isAutoUnload) {
        AssetBundleLoader abl = AssetBundleLoader.instance;

        // Returning null means a caller's yield waits only a single frame when the template is
        // already cached.
        if (_animationPrefabList.ContainsKey(id)) {
            return null;
        }

        string name;
        // Negative ids share the EffectCommon bundle. Other ids use their own bundle named like
        // Effect00042. The id travels as callback data.
        if (id < 0) {
            name = "EffectCommon";
        } else {
            name = string.Format("Effect{0:D5}", id);
        }
        //骨アニメがロードされていなかったらロード処理を行う
        return abl.LoadAsset(name, OnLoadBoneAnimation, null, null, id, isAutoUnload, true);
    }

    //骨アニメロード完了コールバック
    private void OnLoadBoneAnimation(Object ab, object data = null) {
        if (ab == null) { return; }
        // The data is the id boxed by LoadBoneAnimation, so the cast assumes the load was started
        // there.
        var id = (int)data;

        //プレファブ配置用空オブジェクト作成
        GameObject prefab = (GameObject)ab;
        GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(prefab, _prefabRoot.transform);
        EffectMap map = EffectMap.GetEffect(id);
        // Templates flagged as parallel are moved to z = -50 inside _prefabRoot. Clones are made
        // from the template, so they start with the same offset.
        if (map.parallelFlag == 1) {
            go.transform.localPosition = new Vector3(0, 0, -50);
        }
        go.name = string.Format("Effect{0:D5}", id);
        go.SetActiveRecursively(false);
        // The indexer overwrites any existing template for the id instead of throwing.
        _animationPrefabList[id] = go;
    }

    /// <summary>
    /// AssetBundleを使わないアニメ情報設定
    /// </summary>
    /// <param name="bone"></param>
    /// <param name="data"></param>
    private void OnLoadBoneAnimation(SmoothMoves.BoneAnimationData bone, object data = null) { 
        // Start passes the list index as the id.
        var id = (int)data;

        //プレファブ配置用空オブジェクト作成
        GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(_emptyObject, _prefabRoot.transform);
        if (bone != null) {
            go.SetActiveRecursively(false);
            var boneAnimation = go.AddComponent<SmoothMoves.BoneAnimation>();
            boneAnimation.animationData = bone;
            boneAnimation.updateColors = true;
            go.SetActiveRecursively(true);
        }

        EffectMap map = EffectMap.GetEffect(id);
        if (map.parallelFlag == 1) {
            go.transform.localPosition = new Vector3(0, 0, -50);
        }
        go.name = string.Format("Effect{0:D5}", id);
        // Deactivated again so the template never plays itself and only the clones made by
        // AddBoneAnimation are visible.
        go.SetActiveRecursively(false);
        _animationPrefabList[id] = go;
    }
}
