/*
 * Loads unit animation assets through AssetBundleLoader and keeps per-id pools of inactive units
 * in static dictionaries that the first instance allocates. Units with an ssList entry come from
 * the SSUnit prefab; the rest use the SMUnit prefab plus a copy of a cached bone animation
 * template. Callers fill the pools with LoadUnit or UpdateAllUnit, take units with setUnit, return
 * them with unsetUnit, and UnloadUnits destroys everything cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using SmoothMoves;

public class TDUnitManager : MonoBehaviour
{
	public static string sslistname = "spriteStudio.csv";

	private static TDUnitManager _instance;
	public static TDUnitManager instance { get { return _instance; } }

	[SerializeField] private GameObject _emptyObject;
	[SerializeField] private GameObject _prefabRoot;
	[SerializeField] private GameObject _preloadUnitRoot;
	
	[SerializeField] private SMUnit _smUnitPrefab;
	[SerializeField] private SSUnit _ssUnitPrefab;
	
	public SpriteStudioList ssList;

	private static Dictionary<int, GameObject> _animationPrefabList;
	private static Dictionary<int, List<GameObject>> _preloadUnitList;
	
	public int GeCreatedCount(int id) {
		if (_preloadUnitList.ContainsKey(id)) {
			List<GameObject> list = _preloadUnitList[id];
			if (list != null) {
				return list.Count;
			}
		}
		return 0;
	}
	
	public UnityEngine.Coroutine UnloadUnits()
	{
		return StartCoroutine(CoUnloadUnits());
	}
	/// <summary>
	/// Yields a frame after each destroy to spread the work; each pool is emptied from the front.
	/// </summary>
	private IEnumerator CoUnloadUnits()
	{
		foreach(KeyValuePair<int, GameObject> prefab in _animationPrefabList) 
		{
			DestroyImmediate(prefab.Value);
			yield return 0;
		}
		_animationPrefabList.Clear();
		
		foreach(KeyValuePair<int, List<GameObject>> units in new List<KeyValuePair<int, List<GameObject>>>(_preloadUnitList)) 
		{
			while(units.Value.Count > 0)
			{
				GameObject go = units.Value[0];
				units.Value.RemoveAt(0);
				DestroyImmediate(go);
				yield return 0;
			}
		}
		_preloadUnitList.Clear();
	}
	private void Awake()
	{
		// Unity's null check also treats a destroyed instance as null, so a new manager can take
		// over and reallocate the tables; extra managers destroy their own game object.
		if(_instance == null)
		{
			_instance = this;
			_animationPrefabList = new Dictionary<int, GameObject>();
			_preloadUnitList = new Dictionary<int, List<GameObject>>();
		}
		else
		{
			Destroy(this.gameObject);
			return;
		}
	}

	/// <summary>
	/// Hands out the oldest pooled unit, moved to worldPosition and removed from the pool; returns
	/// null with a log when the id was never loaded or its pool is empty.
	/// </summary>
	public GameObject setUnit (int unitID, Vector3 worldPosition)
	{
		GameObject unit = null;
		if (_preloadUnitList.ContainsKey (unitID)) {
			if (_preloadUnitList[unitID].Count > 0) {
				unit = _preloadUnitList[unitID][0];
				unit.transform.position = worldPosition;
				_preloadUnitList[unitID].RemoveAt(0);
			} else {
				Debug.Log("UnCreated Unit unitID:"+unitID+" count:"+_preloadUnitList[unitID].Count);
			}
		} else {
			Debug.Log("UnLoaded Unit unitID"+unitID+"Keys Count"+_preloadUnitList.Keys.Count);
		}
		return unit;
	}
	public void unsetUnit (GameObject unit)
	{
		//ユニットIDを元に_preloadUnitListの中に追加してあげればいい
		BaseUnit baseUnit = unit.GetComponent<BaseUnit>();
		if(baseUnit == null)
		{
			Debug.LogWarning("ユニットじゃないオブジェクトを廃棄しようとしています");
			return;
		}
		int unitId = baseUnit.unitId;
		if(_preloadUnitList.ContainsKey(baseUnit.unitId))
		{
			// Units of a pooled id lose their BaseUnitBehaviour and rejoin the pool's end,
			// deactivated under the preload root; other units are destroyed, and objects without a
			// BaseUnit are left alone.
			BaseUnitBehaviour bub = unit.GetComponent<BaseUnitBehaviour>();
			if (bub != null) {
				Destroy(bub);
			}
			unit.transform.parent = _preloadUnitRoot.transform;
			unit.SetActiveRecursively(false);
			_preloadUnitList[unitId].Add(unit);
		}
		else
		{
			Destroy(unit);
		}
	}

	public IEnumerator LoadUnit(int id , bool additive = false)
	{
		var dict = new Dictionary<int , int>();
		dict.Add(id , 1);
		yield return StartCoroutine(LoadUnit(dict , additive));
	}
	
	/// <summary>
	/// There is no yield here, so the deletions run as soon as this is called; only the returned
	/// LoadUnit enumerator waits to be run.
	/// </summary>
	public IEnumerator UpdateAllUnit(Dictionary<int , int> dict , bool additive = false)
	{
		// なくなったやつら削除
		var deleteList = new List<int>();
		// Ids missing from dict lose their cached template at once and are queued so their pooled
		// units go too.
		foreach(var pair in _animationPrefabList)
		{
			var key = pair.Key;
			
			var value = pair.Value;
			if(dict.ContainsKey(key) == false)
			{
				deleteList.Add(key);
				Destroy(value);
			}
		}
		foreach(var key in _preloadUnitList.Keys)
		{
			if(dict.ContainsKey(key) == false && deleteList.Contains(key) == false)
			{
				deleteList.Add(key);
			}
		}
		foreach(var key in deleteList)
		{
			_animationPrefabList.Remove(key);
			if(_preloadUnitList.ContainsKey(key) && _preloadUnitList[key].Count > 0)
			{
				for(int i = 0; i < _preloadUnitList[key].Count; ++i)
				{
					Destroy(_preloadUnitList[key][i]);
				}
				_preloadUnitList.Remove(key);
			}
		}
		deleteList.Clear();
		
		foreach(var pair in dict)
		{
			var key = pair.Key;
			var value = pair.Value;
			// Pools larger than wanted are trimmed from the front: with 5 pooled and 3 wanted,
			// count is 2 and the two oldest are destroyed.
			if(_preloadUnitList.ContainsKey(key) && _preloadUnitList[key].Count > value)
			{
				var count = _preloadUnitList[key].Count - value;
				for(int i = 0 ; i < count; ++i)
				{
					if(_preloadUnitList[key].Count > 0)
					{
						var go = _preloadUnitList[key][0];
						_preloadUnitList[key].RemoveAt(0);
						Destroy(go);
					}
				}
			}
		}
		
		return LoadUnit(dict , additive);
	}
	
	/// <summary>
	/// idと数を渡す。足りない分のユニットをロードします
	/// </summary>
	/// <returns>The unit.</returns>
	/// <param name="dict">Identifier and count.</param>
	/// <param name="additive">Additive.</param>
	public IEnumerator LoadUnit(Dictionary<int , int> dict , bool additive = false)
	{
		SSUnitInfo info = null;
		foreach(var pair in dict)
		{
			if(ssList != null)
			{
				info = ssList.GetInfo(TDAssetName.GetUnitName(pair.Key));
			}
			
			bool isUseSSUnit = (info != null);
			// Only units without an ssList entry need a bone animation template, which is loaded
			// with autoUnload false and awaited first.
			if( ! _animationPrefabList.ContainsKey(pair.Key) && ! isUseSSUnit)
			{
				yield return LoadBoneAnimation(pair.Key , autoUnload:false);
			}
			
			// Additive mode creates the full count on top of the pool. Otherwise only the
			// shortfall is made: 4 wanted with 1 pooled creates 3, while 5 pooled creates none.
			if(additive)
			{
				yield return CreatePreloadUnit(pair.Key , pair.Value );
			}
			else{
				int loadCount = 0;
				if(_preloadUnitList.ContainsKey(pair.Key))
				{
					// 存在する
					var count = _preloadUnitList[pair.Key].Count;
					if(pair.Value - count > 0)
					{
						loadCount = pair.Value - count;
					}
					else
					{
						loadCount = 0;
					}
				}
				else{
					loadCount = pair.Value;
				}
				if(loadCount > 0)
				{
					yield return CreatePreloadUnit(pair.Key , loadCount);
				}
				yield return 0;
			}
		}
	}
	
	private UnityEngine.Coroutine CreatePreloadUnit(int id , int count)
	{
		return StartCoroutine(CoCreatePreloadUnit(id, count));
	}
	
	private IEnumerator CoCreatePreloadUnit (int id , int count)
	{
		var abLoader = AssetBundleLoader.instance;
		for(int i = 0; i < count; ++i)
		{
			var root = _preloadUnitRoot;
			// The Vector3 fills the localEulerAngles parameter, so pooled units get a 70-degree X
			// rotation; each creation waits for the loader before the next one starts.
			var unit = CreateUnit(id, root , new Vector3(70 , 0 , 0) , true , true);
			yield return abLoader.WaitForLoading();
		}
	}

	public GameObject CreateUnit(int id , GameObject parent)
	{
		return CreateUnit(id , parent , Vector3.zero , false);
	}
	public GameObject CreateUnit(int id , GameObject parent ,bool showUI)
	{
		return CreateUnit(id , parent, Vector3.zero , false, showUI);
	}
	private GameObject CreateUnit(int id , GameObject parent, Vector3 localEulerAngles , bool isAddPreloadList, bool showUI = true)
	{
		SSUnitInfo info = null;
		if(ssList != null)
		{
			info = ssList.GetInfo(TDAssetName.GetUnitName(id));
		}
		
		GameObject go = null;
		if(info == null)
		{
			var bh = TDGameObjectUtility.CreateObjectFromPrefab(_smUnitPrefab, parent.transform);
			go = bh.gameObject;
			// Id 42 gives Unit00042; the layer is copied from the parent.
			go.name = string.Format("Unit{0:D5}", id);
			go.layer = parent.layer;
			bh.unitId = id;
			bh.animationLocalEulerAngles = localEulerAngles;
			
			//ボーンアニメーションオブジェクトを作る
			if (_animationPrefabList.ContainsKey(id)) {
				AddBoneAnimation(id, bh);
			} else {
				// Without a cached template, the bone animation is loaded and attached later; only
				// units created outside the pool pass autoUnload true.
				StartCoroutine(CoLoadAndCreateBoneAnimation(id , go, (isAddPreloadList == false)));
			}
			
			if (!showUI) {
				bh.slider.gameObject.SetActiveRecursively(false);
				bh.skillReady.gameObject.SetActiveRecursively(false);
			}
		}
		else{
			var bh = TDGameObjectUtility.CreateObjectFromPrefab(_ssUnitPrefab, parent.transform);
			go = bh.gameObject;
			go.name = string.Format("Unit{0:D5}", id);
			go.layer = parent.layer;
			bh.unitId = id;
			bh.unitInfo = info;
			bh.animationLocalEulerAngles = localEulerAngles;
			// If the Idle animation for this id is not yet in SsAssetDatabase, loader.LoadSSUnit
			// is started as a coroutine and not waited for.
			var anime = SsAssetDatabase.Instance.GetAnime(TDAssetName.GetAnimeName(id, "Idle"));
			if(anime == null)
			{
				var loader = AssetBundleLoader.instance;
				StartCoroutine(loader.LoadSSUnit(id));
			}
			
			if (!showUI) {
				bh.slider.gameObject.SetActiveRecursively(false);
				bh.skillReady.gameObject.SetActiveRecursively(false);
			}
		}
		
		// Pooled creations are deactivated and appended to the id's pool, and the list is made on
		// first use.
		if(go != null && isAddPreloadList){
			go.SetActiveRecursively(false);
			if (_preloadUnitList.ContainsKey(id) == false){
				_preloadUnitList.Add(id, new List<GameObject>());
			}
			_preloadUnitList[id].Add(go);
		}
		return go;
	}
	
	private void AddBoneAnimation(int id , SMUnit bh)
	{
		var prefab = _animationPrefabList[id];
		var go = TDGameObjectUtility.CreateObjectFromPrefab(prefab, bh.animationRoot.transform);
		bh.boneAnimation = go.GetComponent<BoneAnimation>();
		bh.animationRoot.layer = bh.gameObject.layer;
		go.layer = bh.gameObject.layer;
	}
	
	private IEnumerator CoLoadAndCreateBoneAnimation(int id , GameObject obj , bool autoUnload)
	{
		yield return LoadBoneAnimation(id , autoUnload);
		// Attaches only if the load cached a template and the unit still exists; a destroyed unit
		// compares equal to null.
		if(_animationPrefabList.ContainsKey(id) && obj != null)
		{			
			var bh = obj.GetComponent<SMUnit>();
			AddBoneAnimation(id , bh);
		}
	}
	
	private  UnityEngine.Coroutine LoadBoneAnimation(int id , bool autoUnload)
	{
		// Returns null when the template is already cached; a coroutine yielding that simply waits
		// one frame.
		if(_animationPrefabList.ContainsKey(id)) return null;
		var abLoader = AssetBundleLoader.instance;
		var assetName = TDAssetName.GetUnitName(id);
		return abLoader.LoadAsset(assetName , OnLoadBoneAnimation , null , null , id , true , true);
	}
	
	private void OnLoadBoneAnimation(UnityEngine.Object ab , object data = null)
	{
		// The asset is copied under _prefabRoot, named Unit_ plus the padded id, and deactivated
		// so the template never shows. It then replaces any existing entry for the id.
		var id = (int)data;
		var go = TDGameObjectUtility.CreateObjectFromPrefab((GameObject)ab , _prefabRoot.transform);
		go.name = string.Format("Unit_{0:D5}" , id);
		go.SetActiveRecursively(false);
		_animationPrefabList[id] = go;
	}
}
