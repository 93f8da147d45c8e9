/*
 * Loads asset bundles, raw binary files, textures and server-delivered scripts for the rest of the
 * game through one scene-wide instance. Downloads run as coroutines and report through delegates,
 * each with an optional caller data object. Bundles and textures are kept in in-memory
 * dictionaries where a null value marks a download still in flight. Binary files and textures are
 * also written to a disk cache under names that carry a version derived from the download list.
 * Script loads go through the protocol manager and may be redirected by the server to the bundle
 * path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ProtocolService;
using UnityEngine;
using System.IO;
using TDTDSystem;


/// <summary>
/// Singleton component; other code reaches it through instance, so exactly one must exist in the
/// loaded scenes before any load is requested.
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{

    /// <summary>
    /// Its anime list is cleared by UnloadAssets, so it must be assigned in the inspector.
    /// </summary>
    [SerializeField]
    private SsAssetDatabase _ssDatabase;

    [SerializeField]
    private Material[] _cachedMaterial;

    public delegate void LoadAssetHandler(UnityEngine.Object asset, object data = null);
    public delegate void LoadBinaryHandler(object asset, object data = null);
    public delegate void LoadTextureHandler(Texture2D asset, object data = null);
    public delegate void LoadScriptHandler(string script);
    public delegate void LoadCollaboScriptHandler(string script, string serialCode);
    

    /// <summary>
    /// Set by the first Awake; later duplicates destroy their own GameObject and leave this
    /// unchanged.
    /// </summary>
    private static AssetBundleLoader _instance = null;    
    
    private static string[] packedNames = {
    };								//    パックファイル名
	public static string dllistname	= "downloadList_notPacked_ex.dl";		//	こいつは素材の日付管理用リスト
	
	/// <summary>
	/// Memory budget in bytes for textures, 10*1024*1024 = 10,485,760. It is checked only before a
	/// load starts, so a texture that begins below the limit is still cached and may push the total
	/// past it.
	/// </summary>
	public static readonly int		maxCacheSize	= 10*1024*1024;
	
	
    public static AssetBundleLoader instance {
        get {
			return _instance;
        }
    }

    /// <summary>
    /// Keyed by packed name. A null value means the bundle is being downloaded, and other requests
    /// for the same key wait on it.
    /// </summary>
    public Dictionary<string, AssetBundle> assets;					// アセット・バンドルのキャッシュ
	/// <summary>
	/// Parallel to assets; only keys flagged true are released by UnloadAssets.
	/// </summary>
	public Dictionary<string, bool> autoUnload;

	/// <summary>
	/// Assigned from outside. While null, every version number is built from the current time
	/// instead of the listed file time.
	/// </summary>
	public DownloadList		dlList;

	public	Dictionary<string, Texture2D>		textures;		//	テクスチャのキャッシュ
	public	Dictionary<string, bool>			autoUnloadTextures;
	/// <summary>
	/// Sum of the downloaded byte lengths of textures stored in memory; reset to zero by
	/// UnloadAssets.
	/// </summary>
	public	int							texturesCacheSize;		//	テクスチャのキャッシュ量

	/// <summary>
	/// Counts bundle downloads in progress plus pending unit animations; WaitForLoading polls it
	/// until it reaches zero.
	/// </summary>
	private int loadingAssetCount;
	
	// シングルトンスクリプトだからAwake使っても大丈夫
    void Awake()
    {
		// The dictionaries are created only here, so every loader method depends on this Awake
		// having run on the surviving instance.
		if (_instance == null)
        {
            _instance = this;
			_instance.assets = new Dictionary<string, AssetBundle>();	//AssetBundleログ
			_instance.autoUnload = new Dictionary<string, bool>();		//自動解放フラグ
			
			_instance.textures = new Dictionary<string, Texture2D>();
			_instance.autoUnloadTextures = new Dictionary<string, bool>();	//自動解放フラグ
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
	
	/// <summary>
    /// アンロードアセットバンドル
    /// </summary>
    /// <returns></returns>
    public AsyncOperation UnloadAssets() {
        // Keys are gathered first and removed in a second loop because a dictionary cannot be
        // modified while it is enumerated.
        List<string> abkeys = new List<string>();
        foreach (var item in assets) {
            if (autoUnload.ContainsKey(item.Key)){
                if (autoUnload[item.Key] == true) {
					if(item.Value != null){
						// Unload(true) also destroys objects already loaded from the bundle, so
						// callers must no longer hold references to them.
						item.Value.Unload(true);
					}
                    autoUnload.Remove(item.Key);
                    abkeys.Add(item.Key);
                }
            }
        }
        foreach (var key in abkeys) {
            assets.Remove(key);
            if (autoUnload.ContainsKey(key)) {
                autoUnload.Remove(key);
            }
        }

		
		
        List<string> txkeys = new List<string>();
        foreach (var item in textures) {
            if (autoUnloadTextures.ContainsKey(item.Key)){
                if (autoUnloadTextures[item.Key] == true) {
					if(item.Value != null){
						Destroy(item.Value);
					}
                    autoUnloadTextures.Remove(item.Key);
                    txkeys.Add(item.Key);
                }
            }
        }
        foreach (string key in txkeys) {
            textures.Remove(key);
            if (autoUnloadTextures.ContainsKey(key)) {
                autoUnloadTextures.Remove(key);
            }
        }
        // The size is zeroed even if textures not flagged for auto-unload stay in the dictionary.
        texturesCacheSize = 0;

		_ssDatabase.CleanupAnimeList();
		
        // The returned operation can be yielded by the caller to wait until Unity has released
        // unreferenced assets.
        return Resources.UnloadUnusedAssets();
    }

	/// <summary>
	/// キャッシュファイル全削除
	/// </summary>
	public void	CleanBinaryCache()
	{
		string path = TDFileUtility.cachePath;
		// GetDirectoryName on a path ending in a separator returns that directory itself, here
		// cachePath plus "/binary". Directory.Delete throws if the directory does not exist.
		string cacheDirectory = System.IO.Path.GetDirectoryName(path+"/binary/");
		Directory.Delete(cacheDirectory,true);
	}
	
	/// <summary>
	/// キャッシュファイル全削除
	/// </summary>
	public void	CleanTextureCache()
	{
		string path = TDFileUtility.cachePath;
		string cacheDirectory = System.IO.Path.GetDirectoryName(path+"/texture/");
		Directory.Delete(cacheDirectory,true);
	}
	
	//パックファイル名作成処理
	string GetPackageName(string assetName) {
			return assetName;
	}

    /// <summary>
    /// アセットをロードする
    /// </summary>
    /// <param name="assetName"></param>
    /// <param name="loadAssetHandler"></param>
    /// <returns></returns>
    public Coroutine LoadAsset(string assetName, LoadAssetHandler callBack, System.Type type = null,GameObject indicator = null, object data = null, bool isAutoUnload = true, bool isUseCashe = true)
	{
		// GetPackageName returns the name unchanged, so this overload loads a bundle whose packed
		// name equals the asset name.
		return StartCoroutine(CoLoadAsset(GetPackageName(assetName),assetName, callBack, type, indicator, data, isAutoUnload, isUseCashe));
	}
	
	public Coroutine LoadAsset(string packedName, string assetName, LoadAssetHandler callBack, System.Type type = null,GameObject indicator = null, object data = null, bool isAutoUnload = true, bool isUseCashe = true)
	{
		return StartCoroutine(CoLoadAsset(packedName,assetName, callBack, type, indicator, data, isAutoUnload, isUseCashe));
	}
	
	//アセットロードコルーチン
    IEnumerator CoLoadAsset(string packedName, string assetName, LoadAssetHandler callBack, System.Type type,GameObject indicator = null, object data = null, bool isAutoUnload = true, bool isUseCashe = true) {
		
		UnityEngine.Object	resultAsset = null;
		
		//	インジケータを表示する
		if (indicator != null) {
			indicator.SetActiveRecursively(true);
		}
		
		// The request is served from the dictionary when another call has already finished this
		// bundle or is still downloading it.
		if (assets.ContainsKey(packedName)) {
			// 既にロード済みであれば、現在読み込み中かどうかをwhile文でチェックしつつ0Fまってからコールバック
			while (assets.ContainsKey(packedName) && assets[packedName] == null) {
				yield return 0;
			}
			if(callBack != null){

                if (assets.ContainsKey(packedName))
				{
                    // With no type given, the bundle's main asset wins over assetName, so the
                    // named load happens only when mainAsset is null.
                    if (type == null){
                        if (assets[packedName].mainAsset != null){
                            resultAsset = assets[packedName].mainAsset;
                        }else{
                            resultAsset = assets[packedName].Load(assetName);
                        }
                    }else{
                        resultAsset = assets[packedName].Load(assetName, type);
                    }
                    callBack(resultAsset, data);
                }else{
                    callBack(null, data);
                }
			}
			
			//	インジケータを消す
			if(indicator != null){
				indicator.SetActiveRecursively(false);
			}

			yield break;
		}
        

		// The null placeholder is added before the first yield, so any later request for the same
		// key waits instead of starting a second download.
		assets.Add(packedName, null);
		autoUnload.Add(packedName, isAutoUnload);

		TDSystemSetting ss	= TDSystemSetting.instance;
		string url	= TDAssetName.GetAssetPath(packedName);
		WWW www = null;

		//	時刻情報
		System.DateTime	now = System.DateTime.Now;
		
		//	ロード開始
		loadingAssetCount++;	

		// In the cached branch Unity's cache is keyed by URL plus version. The same version reuses
		// the stored bundle, and a new version downloads it again.
		if (isUseCashe){

			//	WWWクラスのキャッシュ機能でキャッシュする場合
			
			int	ver = (int)System.Int64.Parse(now.ToString("yyMMddHHmm"));
			
			if( dlList != null ){
				TDAssetInfo	info = dlList.GetAssetInfo(packedName);
				System.DateTime? dt = null;
				if( info != null ){
					dt = info.fileTime;
				}

				if(dt != null ){
					// The version is the file time formatted as yyMMddHHmm minus info.version.
					// Raising info.version by 1 lowers the result by 1, which gives Unity's cache
					// a new key.
					ver = (int)System.Int64.Parse(dt.Value.ToString("yyMMddHHmm")) - info.version;
				}

				//	DL禁止ならStreamingAssetsから取る
				if(info != null &&  info.includeAt(0)){
					url = TDAssetName.GetStreamingAssetPath(packedName);
					UnityEngine.Debug.Log( "【！】初回DL素材 ："+url);
				}
			}
			
			www = WWW.LoadFromCacheOrDownload (url, ver);
		}else{
			//	WWWクラスのキャッシュ機能なしにする場合
			
			//	ランダマイザつける
			www = new WWW(url + "?" + (int)System.Int64.Parse(now.ToString("yyMMddHHmm")));
		}
		
		//	ダウンロード待ち
		while (!www.isDone && www.error == null) {
			yield return 0;
		}
		
		//	取得に成功したら展開する
        try
	    {
			AssetBundle result = null;
			if(www.error == null)
			{
		    	result = www.assetBundle;
			}
			else
			{
				Debug.LogWarning( www.error + "[" + www.url + "]" );
			}
				
			// The WWW is disposed after assetBundle has been read. The bundle stays usable through
			// result and the dictionary entry.
			www.Dispose();
			www = null;
			
			// A null bundle covers both a download error and data that could not be read as a
			// bundle.
			if(result != null)
			{
				assets[packedName] = result;
				if(callBack != null){					
					if (type == null){
						if (result.mainAsset != null){
		                    resultAsset = result.mainAsset;
		                }else{
		                    resultAsset = result.Load(assetName);
		                }
					}else{
						resultAsset = result.Load(assetName, type);
					}
				}
			}
			else
			{
				//	AssetBundleにアクセスして失敗した時はキー自体を削除する
				
				// 失敗した時はフラグ削除しちゃう                
                if (assets.ContainsKey(packedName)){
                    // Removing the placeholder releases every coroutine waiting on this key with a
                    // null result, and a later call can retry the download.
                    assets.Remove(packedName);
                    if (autoUnload.ContainsKey(packedName)){
                        autoUnload.Remove(packedName);
                    }
                }
			}
			
			// Only delegates bound to a target instance are called here, unlike the cached path
			// above, which calls any non-null callback.
			if(callBack != null && callBack.Target != null){
	            callBack(resultAsset,data);
			}
        }
	    catch (System.NullReferenceException e)
	    {
	        UnityEngine.Debug.Log("Exception:"+e.Message);
	    }
	    catch (UnityEngine.MissingReferenceException e)
	    {
	        UnityEngine.Debug.Log("Exception:Destroyしたオブジェクトにアクセス:" + e.Message);
	    }
	    catch (System.Exception e)
	    {
	        UnityEngine.Debug.Log("Exception:"+e.Message);
	    }
		
		//	ロード完了(ダウンロードキャンセルしても・・・してやらなくもない)
		loadingAssetCount--;
		
		//	インジケータを消す
		if(indicator != null){
			// The indicator is hidden on every path that reaches here, including the exception
			// handlers above.
			indicator.SetActiveRecursively(false);
		}
    }
	
	//	・・・直接端末に保存するようにしちゃったε-(´∀｀；)
	//	バイナリを直接キャッシュに保存する曲者
	public Coroutine LoadBinaryFile(string assetName,string directory, LoadBinaryHandler callBack,object data = null, bool isUseCashe = true)
	{
		return StartCoroutine(CoLoadBinaryFile(assetName,callBack,data,isUseCashe,directory));
	}
	
	public Coroutine LoadBinaryFile(string assetName,LoadBinaryHandler callBack,object data = null, bool isUseCashe = true, string directory = "")
	{
		return StartCoroutine(CoLoadBinaryFile(assetName,callBack,data,isUseCashe,directory));
	}
	
	IEnumerator CoLoadBinaryFile(string assetName,LoadBinaryHandler callBack, object data, bool isUseCashe, string directory = "") {
		
		TDSystemSetting ss	= TDSystemSetting.instance;
		// The remote URL is path_download + "binary/" + directory + assetName. The directory
		// string must end with a separator if it is not empty.
		string 	url	= TDSystemSetting.path_download+"binary/"+directory+assetName;

		string cachePath = TDFileUtility.cachePath;
		
		object result = null;
		
		//	時刻情報
		System.DateTime	now = System.DateTime.Now;
		// Without a download-list entry the version is the current minute, so an uncached name
		// gets a new cache file each minute.
		int	ver = (int)System.Int64.Parse(now.ToString("yyMMddHHmm"));
		if( dlList != null )
		{
			TDAssetInfo	info = dlList.GetAssetInfo(System.IO.Path.GetFileNameWithoutExtension(assetName));
			System.DateTime? dt = null;
			if( info != null ){
				dt = info.fileTime;
			}
			if(dt != null ){
				// The list is looked up by file name without extension, while the cache file name
				// below keeps the full assetName.
				ver = (int)System.Int64.Parse(dt.Value.ToString("yyMMddHHmm")) - info.version;
			}
		}
		
		// For assetName "a.bin" and version 5 this gives "/binary/5_a.bin". A changed version
		// therefore misses the cache and downloads a new file.
		string name = "/binary/"+ver.ToString()+"_"+assetName;
		
		// assetName may contain subfolders, so the parent directory is created before
		// SaveCacheFile writes into it.
		string dirPath = System.IO.Path.GetDirectoryName(cachePath+name);
		if (!Directory.Exists(dirPath)){
			Debug.Log("cacheDirectory Not Find:"+ dirPath);
			Directory.CreateDirectory(dirPath);
		}
		
	    //　既にキャッシュされていればdownloadcacheから透過的にロードする
	    if (TDFileUtility.ExistCacheFile(name) == true && isUseCashe == true){
			
			// A cache hit finishes without yielding, so the callback runs during the same frame in
			// which the coroutine started.
			byte[] bs = TDFileUtility.LoadCacheFile(name);
			result = bs;

		} else {
			WWW www = null;
			
			//	ランダマイザつける
			www = new WWW(url + "?" + ver);

			//	ダウンロード待ち
			while (!www.isDone && www.error == null) {
				// The version is appended as a query string, so each version is requested under a
				// distinct URL.
				yield return 0;
			}
			
			//	取得に成功したら展開する
			if(www.error == null){
				
				//	キャッシュに登録しておく

				TDFileUtility.SaveCacheFile(name, www.bytes);

				// Bytes are saved to disk before the callback, so a later load with the same
				// version is served from the cache.
				byte[] bs = www.bytes;
				
				result = bs;
			}
			else
			{
				Debug.LogWarning( www.error + "[" + www.url + "]" );
				result = null;

			}
					
			www.Dispose();
			www = null;
		}
				
        try
	    {
			// Null is passed to the callback when the download failed. Exceptions thrown inside
			// the callback are logged and not rethrown.
			if(callBack != null && callBack.Target != null){
	            callBack(result,data);
			}
        }
	    catch (System.NullReferenceException e)
	    {
	        Debug.LogWarning("Exception:"+e.Message);
	    }
	    catch (UnityEngine.MissingReferenceException e)
	    {
	        Debug.LogWarning("Exception:Destroyしたオブジェクトにアクセス:" + e.Message);
	    }
	    catch (System.Exception e)
	    {
	        Debug.LogWarning("Exception:"+e.Message);
	    }
	}
	
	//	・・・直接端末に保存するようにしちゃったε-(´∀｀；)
	//	テクスチャを直接キャッシュに保存する曲者
	public Coroutine LoadTextureFile(string assetName,string directory, LoadTextureHandler callBack,object data = null, bool isUseCashe = true)
	{
		return StartCoroutine(CoLoadTextureFile(assetName,callBack,data,isUseCashe,directory));
	}
	
	public Coroutine LoadTextureFile(string assetName,LoadTextureHandler callBack,object data = null, string directory = "", bool isUseCashe = true)
	{
		return StartCoroutine(CoLoadTextureFile(assetName,callBack,data,isUseCashe,directory));
	}
	
	IEnumerator CoLoadTextureFile(string assetName,LoadTextureHandler callBack, object data, bool isUseCashe, string directory = "") {

		////ここからメモリキャッシュ処理
		bool isMemCache = false;

		// Once the budget is reached, textures skip the memory dictionary. Each request then
		// downloads or reads disk separately, and concurrent requests for one name are not merged.
		if(texturesCacheSize < maxCacheSize){
			isMemCache = true;
		}

		if(isMemCache){
			// Same placeholder scheme as bundles: a null value means another coroutine is loading
			// this texture, and the loop waits for it.
			if (textures.ContainsKey(assetName)) {
				// 既にロード済みであれば、現在読み込み中かどうかをwhile文でチェックしつつ0Fまってからコールバック
				while (textures.ContainsKey(assetName) && textures[assetName] == null) {
					yield return 0;
				}					
				if(callBack != null){					
		            if (textures.ContainsKey(assetName)){
		                callBack(textures[assetName], data);
		            }else{
		                callBack(null, data);
		            }
				}
				yield break;
			}
			
			// Textures loaded here are always flagged for automatic release by UnloadAssets.
			textures.Add(assetName, null);
			autoUnloadTextures.Add(assetName, true);
		}
		//ここまでキャッシュ処理


		TDSystemSetting ss	= TDSystemSetting.instance;
		string 	url	= TDSystemSetting.path_download+"texture/"+directory+assetName;
		
		string cachePath = TDFileUtility.cachePath;
		
		Texture2D result = null;
		
		//	時刻情報
		System.DateTime	now = System.DateTime.Now;
		int	ver = (int)System.Int64.Parse(now.ToString("yyMMddHHmm"));
		if( dlList != null )
		{
			TDAssetInfo	info = dlList.GetAssetInfo(System.IO.Path.GetFileNameWithoutExtension(assetName));
			System.DateTime? dt = null;
			if( info != null ){
				dt = info.fileTime;
			}
			if(dt != null ){
				ver = (int)System.Int64.Parse(dt.Value.ToString("yyMMddHHmm")) - info.version;
			}
		}
		
		//ファイルがどのバージョンで吐き出されてるか取る(ダウンロード日時のみ取る)
		string file_name = Path.GetFileNameWithoutExtension(assetName);
		// For assetName "icons/a.png" and version 7 the cache file is "texture/a/7.png". Only the
		// file name is used, so equal names in different folders share a slot.
		string name = "texture/"+file_name+"/"+ver.ToString()+".png";
		
		//キャッシュディレクトリチェック
		string dirPath = System.IO.Path.GetDirectoryName(cachePath+"/"+name);
		if (!Directory.Exists(dirPath)){
			Directory.CreateDirectory(dirPath);
		}
		
		bool isCashed = false;
	    // On a hit with caching enabled the local cache file is loaded through WWW instead of the
	    // server, and it is not saved again.
	    if (TDFileUtility.ExistCacheFile(name) == true){
			//キャッシュファイルのパスを取得
			if(isUseCashe){
				url = TDFileUtility.GetCasheFilePath(name);
				isCashed = true;
			}
		} else {
			//キャッシュに無かったら他のバージョンフォルダのファイル削除
			if(isUseCashe){
				// Each texture has its own folder, so deleting it removes files left by older
				// versions before the new one is written.
				Directory.Delete(dirPath,true);
				Directory.CreateDirectory(dirPath);
			}
			
			//公開パスを正しくする
			url = url + "?" + ver;

		}
		
		WWW www = null;
		
		//ファイル取得
		www = new WWW(url);
		
		//ダウンロード待ち
		while (!www.isDone && www.error == null) {
			yield return 0;
		}
		
		//取得に成功したら展開する
		if(www.error == null){
			//キャッシュに登録しておく	
			if(!isCashed){
				TDFileUtility.SaveCacheFile(name, www.bytes);
			}

		    result = www.texture;
			//	 404 not found の画面だったら
			if(www.text.IndexOf("404 Not Found")>0){
				result = null;
				isMemCache = false;
				removeTextureMemCache(assetName);
			}

			// The texture is stored and its byte size counted only for a successful load that
			// passed the budget check.
			if(isMemCache){
				textures[assetName] = result;
				texturesCacheSize += www.bytes.Length;
			}
		}
		else
		{
			Debug.LogWarning( www.error + "[" + www.url + "]" );
			result = null;

			// Dropping the placeholder makes waiting coroutines return null and lets a later call
			// retry.
			removeTextureMemCache(assetName);
		}
				
		www.Dispose();
		www = null;
		
		try
		{
			if(callBack != null && callBack.Target != null){
				callBack(result,data);
			}
		}
		catch (System.NullReferenceException e)
		{
			Debug.LogWarning("Exception:"+e.Message);
		}
		catch (UnityEngine.MissingReferenceException e)
		{
			Debug.LogWarning("Exception:Destroyしたオブジェクトにアクセス:" + e.Message);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Exception:"+e.Message);
		}
	}

	/// <summary>
	/// Removes the entry without destroying the texture. Any coroutine waiting on the placeholder
	/// then hands null to its callback.
	/// </summary>
	public void removeTextureMemCache(string assetName)
	{
		if (textures.ContainsKey(assetName)) {
			textures.Remove(assetName);
			if(autoUnloadTextures.ContainsKey(assetName)){
				autoUnloadTextures.Remove(assetName);
			}
		}
	}
	
	/// <summary>
	/// Returns an enumerator without starting it, so the caller must run it with StartCoroutine.
	/// Nothing is cached, in memory or on disk.
	/// </summary>
	public IEnumerator LoadWWWImage(string url, LoadTextureHandler callBack,object data ) {
		Debug.Log("Load WWW Image:"+url);
		WWW www = null;
				
		//	ダウンロード待ち
		www = new WWW(url);
		while (!www.isDone && www.error == null) {
			yield return 0;
		}
		
		Texture2D result = null;
		
		//	取得に成功したら展開する
		if(www.error == null){
			
			Debug.Log("Load WWW Image Success");
			result = www.texture;
			
			//	 404 not found の画面だったら
			if(www.text.IndexOf("404 Not Found")>0){
				result = null;
			}
		}
		else
		{
			Debug.Log("Load WWW Image Fail");
			Debug.LogWarning( www.error + "[" + www.url + "]" );
			result = null;

		}
				
		www.Dispose();
		www = null;
				
		try
		{
			if(callBack != null && callBack.Target != null){
	            callBack(result,data);
			}
        }
	    catch (System.NullReferenceException e)
	    {
	        Debug.LogWarning("Exception:"+e.Message);
	    }
	    catch (UnityEngine.MissingReferenceException e)
	    {
	        Debug.LogWarning("Exception:Destroyしたオブジェクトにアクセス:" + e.Message);
	    }
	    catch (System.Exception e)
	    {
	        Debug.LogWarning("Exception:"+e.Message);
	    }
	}

    public void LoadScript(string scriptName, LoadScriptHandler loadScriptHandler) {
        StartCoroutine(CoLoadScript(scriptName, loadScriptHandler));
    }
    
    /// <summary>
    /// isConnecting allows only one script request at a time, because the handler is stored in a
    /// single field shared with the response method.
    /// </summary>
    private bool isConnecting = false;
    private LoadScriptHandler loadScriptHandler;


    /// <summary>
    /// Later calls wait here until the current request, including any bundle redirect, clears
    /// isConnecting.
    /// </summary>
    private IEnumerator CoLoadScript(string scriptName, LoadScriptHandler loadScriptHandler) {
        while (this.isConnecting) yield return 0;
        this.loadScriptHandler = loadScriptHandler;

        this.isConnecting = true;

        ProtocolService.GetScriptService service = new ProtocolService.GetScriptService();
        service.request.filename = scriptName;
        // ローカルにスクリプトキャッシュがあればタイムスタンプをプロトコルに送信
        if (TDFileUtility.ExistCacheFile(service.request.filename) == true) {
            service.request.timestamp = TDFileUtility.GetLastModified(service.request.filename);
        }
        service.isUseDefaultStatusErrorHandler = false;
        // The listener is registered by method name, so renaming OnReceiveGetScript breaks
        // delivery of the response.
        TDProtocolManager.AddProtocolListener(service.protocolId, this.gameObject, "OnReceiveGetScript", 0, false);
        TDProtocolManager.Request(service, IndicatorPosition.Center);
    }


    private void OnReceiveGetScript(CommonProtocolEvent prt_event) {
        Debug.Log("OnReceiveGetScript");
        this.isConnecting = false;
        var prt = prt_event.protocolService as ProtocolService.GetScriptService;
        if (prt.request.filename != prt.response.filename) {
            Debug.Log("取得ファイル名不一致");
        }
        switch (prt.response.status) {
            case (int)ProtocolService.GetScriptService.Status.Success:
                string script = "";
                // A non-empty script is saved with its timestamp before decoding. An empty one
                // falls back to the cached copy, and with neither the error dialog is shown.
                if (prt.response.script != "") {
                    TDFileUtility.SaveTextFileWithTimeStamp(prt.response.filename, prt.response.script, prt.response.timestamp);
                    script = TDFileUtility.Decode(prt.response.script);
                } else if (TDFileUtility.ExistCacheFile(prt.response.filename) == true) {
                    script = TDFileUtility.Decode(TDFileUtility.LoadTextFile(prt.response.filename));
                }
                if (script != "") {
                    Debug.Log("スクリプトロードに成功");
                    loadScriptHandler(script);
                } else {
                    Debug.Log("スクリプトの読み込み失敗");
                    TDSceneManager.instance.ShowErrorDialog("ファイルの読み込みに失敗しました", "エラー");
                }
                break;
            case (int)ProtocolService.GetScriptService.Status.NotFound:
                Debug.Log("スクリプトファイルが見つかりませんでした");
                TDSceneManager.instance.ShowErrorDialog("ファイルをロードできませんでした", "エラー");
                break;
            // The server can redirect to an asset bundle. The script then arrives through
            // OnScriptLoadComplete with the same stored handler, so the request stays in flight
            // until then.
            case (int)ProtocolService.GetScriptService.Status.LoadAsset:
                Debug.Log("サーバーからAssetBundleを利用しろと言われたためAssetBundleをロード");
                this.isConnecting = true;
                AssetBundleLoader.instance.LoadAsset(prt.response.filename, OnScriptLoadComplete);
                return;
            default:
                // 何かが起きた
                TDSceneManager.instance.ShowErrorDialog("ファイルのロード中に予期せぬエラーが発生しました", "エラー");
                break;
        }

        this.isConnecting = false;
    }

    private void OnScriptLoadComplete(UnityEngine.Object ab, object data = null) {
        // A failed load clears the busy flag without calling the stored handler, so the requester
        // receives no callback.
        if (ab == null) { Debug.LogError("アセットのロードに失敗しています"); this.isConnecting = false; return; }
		var script = ab as TextAsset;
		if (script == null) {
			Debug.Log("script is Null");
            loadScriptHandler("");
		} else {
            loadScriptHandler(script.text);
		}
        this.isConnecting = false;
    }


    /// <summary>
    /// FB:共同スクリプトの読み込み
    /// </summary>
    /// <param name="scriptName"></param>
    /// <param name="loadCollaboScriptHandler"></param>

    public void LoadCollaboScript(string scriptName, LoadCollaboScriptHandler loadCollaboScriptHandler)
    {
        StartCoroutine(CoLoadCollaboScript(scriptName, loadCollaboScriptHandler));
    }
    
    /// <summary>
    /// Separate flag and handler from the plain script path, so a collaboration request and a
    /// script request can be in flight together.
    /// </summary>
    private bool isCollaboConnecting = false;
    private LoadCollaboScriptHandler loadCollaboScriptHandler;


    private IEnumerator CoLoadCollaboScript(string scriptName, LoadCollaboScriptHandler loadCollaboScriptHandler) {
        while (this.isCollaboConnecting) yield return 0;
        this.loadCollaboScriptHandler = loadCollaboScriptHandler;

        this.isCollaboConnecting = true;
        
        ProtocolService.GetCollaboInfoService service = new ProtocolService.GetCollaboInfoService();
        service.request.filename = scriptName;
        // ローカルにスクリプトキャッシュがあればタイムスタンプをプロトコルに送信
        
		if (TDFileUtility.ExistCacheFile(service.request.filename) == true) {
            service.request.timestamp = TDFileUtility.GetLastModified(service.request.filename);
        }
        service.isUseDefaultStatusErrorHandler = false;
        // As with scripts, the response method is found by name and must keep this exact name.
        TDProtocolManager.AddProtocolListener(service.protocolId, this.gameObject, "OnReceiveGetCollaboInfo", 0, false);
        TDProtocolManager.Request(service, IndicatorPosition.Center);
    }


    private void OnReceiveGetCollaboInfo(CommonProtocolEvent prt_event) {
        CommonDebug.Log("OnReceiveGetCollaboInfo");
        
        this.isCollaboConnecting = false;
        var prt = prt_event.protocolService as ProtocolService.GetCollaboInfoService;
        if (prt.request.filename != prt.response.filename) {
           CommonDebug.Log("取得ファイル名不一致");
        }
        switch (prt.response.status) {
            case (int)ProtocolService.GetCollaboInfoService.Status.Success:
                string script = "";
				
                if (prt.response.script != "") {
		
                    TDFileUtility.SaveTextFileWithTimeStamp(prt.response.filename, prt.response.script, prt.response.timestamp);
                    script = TDFileUtility.Decode(prt.response.script);
                } else if (TDFileUtility.ExistCacheFile(prt.response.filename) == true) {
					
                    script = TDFileUtility.Decode(TDFileUtility.LoadTextFile(prt.response.filename));
                }
                if (script != "") {
                    CommonDebug.Log("スクリプトロードに成功");
                    loadCollaboScriptHandler(script, prt.response.serialCode);
                } else {
                    CommonDebug.Log("スクリプトの読み込み失敗");
                    TDSceneManager.instance.ShowErrorDialog("ファイルの読み込みに失敗しました", "エラー");
                }
                break;
            case (int)ProtocolService.GetCollaboInfoService.Status.NotFound:
                CommonDebug.Log("スクリプトファイルが見つかりませんでした");
                TDSceneManager.instance.ShowErrorDialog("ファイルをロードできませんでした", "エラー");
                break;
            case (int)ProtocolService.GetCollaboInfoService.Status.LoadAsset:
                CommonDebug.Log("サーバーからAssetBundleを利用しろと言われたためAssetBundleをロード");
                // The serial code travels as the data argument and comes back in
                // OnCollaboScriptLoadComplete; the request stays in flight until then.
                this.isCollaboConnecting = true;
                AssetBundleLoader.instance.LoadAsset(prt.response.filename, OnCollaboScriptLoadComplete, null, null, prt.response.serialCode);
                return;
            default:
                // 何かが起きた
                TDSceneManager.instance.ShowErrorDialog("ファイルのロード中に予期せぬエラーが発生しました", "エラー");
                break;
        }

        this.isCollaboConnecting = false;
    }

    private void OnCollaboScriptLoadComplete(UnityEngine.Object ab, object data = null) {
        // A null asset ends the request without calling the handler; a non-text asset reports
        // empty script and serial strings.
        if (ab == null) { CommonDebug.Log("アセットのロードに失敗しています"); this.isCollaboConnecting = false; return; }
        var script = ab as TextAsset;
        if (script == null) {
            CommonDebug.Log("スクリプトの取得ができません");
            loadCollaboScriptHandler("", "");
        } else {
            // The serial code set as the data argument by the redirect comes back here.
            var serial = data as string;
            loadCollaboScriptHandler(script.text, serial);
        }
        this.isCollaboConnecting = false;
    }

	/// <summary>
	/// Counts animations of the current unit still awaiting OnLoadUnit. It is overwritten by each
	/// LoadSSUnit call, so units should be loaded one at a time.
	/// </summary>
	private int loadingAnimationCount;

	public IEnumerator LoadSSUnit(int unitId)
	{
		string[] animationNames	= TDAssetName.GetAnimationNames(unitId);
		// The per-animation count is added up front so WaitForLoading also waits for the unit.
		// OnLoadUnit subtracts one per animation.
		loadingAssetCount += animationNames.Length;
		loadingAnimationCount = animationNames.Length;
		foreach(string name in animationNames){
			// All animations share the packed name unit + "_ssa". The first call downloads the
			// bundle, and each yield waits for one load before the next starts.
			yield return instance.LoadAsset(TDAssetName.GetUnitName(unitId)+"_ssa",name, OnLoadUnit);
		}

		// Waits until OnLoadUnit has run once for every animation.
		while(loadingAnimationCount > 0)
		{
			yield return 0;
		}
	}

	
	/// <summary>
	/// ユニットロード完了通知
	/// </summary>
	void OnLoadUnit(UnityEngine.Object ab, object data = null)
	{
		if(ab != null) {
			var anim = ab as SsAnimation;
			
			if(anim !=null)
			{
				SsAssetDatabase.Instance.AddAnime(anim);
			}
		}
		
		// Decrements run even for a null or non-animation result, so the counters still reach zero
		// when a load fails.
		loadingAnimationCount--;
		loadingAssetCount--;
	}
	
	/// <summary>
	/// 全アセットロード終了爆裂待ち
	/// </summary>
	public Coroutine WaitForLoading()
	{
		return StartCoroutine(CoWaintForLoading());
	}

	IEnumerator CoWaintForLoading()
	{
		// Returns when no counted download or unit animation is pending; texture, binary and
		// script loads are not counted.
		while (loadingAssetCount > 0){
			yield return 0;
		}
	}
}
