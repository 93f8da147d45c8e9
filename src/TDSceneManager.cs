/*
 * TDSceneRoot marks the root of an additively loaded scene and registers itself in the manager's
 * static cache on Awake. TDSceneManager is a singleton that loads, boots, removes and swaps these
 * roots through coroutines. The coroutines take turns through a queue of keys, so adds, changes
 * and removes run their core one at a time in arrival order. A root parented under the manager is
 * parked; a root with no parent is live. Dialogs are requested by storing settings in pending
 * fields, which the dialog scene reads back through SetDialogSettings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region トランジションされるシーンのコンポーネント
/// <summary>
/// トランジション時に有効化されるシーン。
/// </summary>
[AddComponentMenu("TD/Scene/TDSceneRoot")]
public class TDSceneRoot : MonoBehaviour
{
	/// <summary>
	/// CoAddScene and CoChangeScene load the scene named after the requested id and then wait until
	/// a root with that id is cached. If this value does not match, they keep waiting.
	/// </summary>
	[SerializeField]
	private	TDSceneId	_sceneId					= TDSceneId.None;
	public	bool		isDestroyOnRemove			= false;
	/// <summary>
	/// When true, CoBootScene holds the boot until TDDataManager reports that it is initialized.
	/// </summary>
	public	bool		isWaitForMapFileInitialized	= false;

	/// <summary>
	/// 常設。staticは複数パスにて登録できない。常設のとき設定した場合はstaticになる
	/// </summary>
	[SerializeField]
	private TDUIType _uiType = TDUIType.Dynamic;

	/// <summary>
	/// シーン遷移時に自動的に無効かされます。
	/// </summary>
	public	bool		isAutoActivationManage		= true;

	/// <summary>
	/// シーン遷移時に削除されます。
	/// </summary>
	public bool			isRemoveOnSceneChange		= true;

	/// <summary>
	/// CoChangeScene tears down only Dynamic roots. A root with any other value survives scene
	/// changes.
	/// </summary>
	public TDUIType uiType
	{
		get { return _uiType; }
	}

	public TDSceneId	sceneId						{ get { return _sceneId; } }
	
	/// <summary>
	/// Runs when the additive load instantiates the root. The load loops in CoAddScene,
	/// CoChangeScene and CoCacheScene poll for the cache entry made here. Auto-managed roots stay
	/// switched off until CoBootScene activates them.
	/// </summary>
	private void Awake()
	{
		TDSceneManager.CasheScene(_sceneId, this);

		if(isAutoActivationManage)
		{
			this.gameObject.SetActiveRecursively(false);
			this.enabled	= false;
		}
	}
}

/// <summary>
/// シーン遷移時にオブジェクトの位置を初期化するコンポーネント
/// </summary>
public class TDScenePosition : MonoBehaviour
{
	[SerializeField]
	private	Vector3	_positionOnStart	= new Vector3();
	
	[SerializeField]
	private bool isLocal = true;
	
	/// <summary>
	/// CoBootScene broadcasts this between OnAwakeScene and OnStartScene, so the reset position is
	/// already in place before the start handlers run.
	/// </summary>
	private void OnPreStartScene()
	{
		if(isLocal)
		{
			this.gameObject.transform.localPosition	= _positionOnStart;
		}
		else
		{
			this.gameObject.transform.position	= _positionOnStart;
		}
	}
}
#endregion

/// <summary>
/// ゲーム内共通シーン遷移・生成・削除管理マネジャー。
/// </summary>
public partial class TDSceneManager : MonoBehaviour
{
	#region ダイアログ用
	/// <summary>
	/// Pending dialog settings, written by CoShowAlertDialog and CoShowRetryDialog and handed over
	/// to the dialog by SetDialogSettings.
	/// </summary>
	public	GameObject		_dialogEventReciever;
	private	DialogStyle		_dialogStyle				= DialogStyle.None;
	private	string			_dialogCloseHanderMethodName= string.Empty;
	private bool			_dialogCloseButtonEnabled	= false;
	/// <summary>
	/// The show coroutines wait while this is set; SetDialogSettings clears it.
	/// </summary>
	private bool			_isDialogOpening			= false;
	private string			_dialogTitle				= string.Empty;
	private string			_dialogMessage				= string.Empty;
	/// <summary>
	/// While this is set, ChangeScene refuses to run. OnError and OnRetryError clear it just before
	/// going to the title scene.
	/// </summary>
	private bool			_isShowErrorDialog			= false;
	#endregion

	public readonly long releaseAssetThreshold;

	#region 通信エラー発生時処理
	/// <summary>
	/// The close handler is OnRetryError on this manager. YES retries the last protocol request,
	/// and any other answer returns to the title scene.
	/// </summary>
	public void ShowRetryDialog(DialogStyle style, string message, string title = "錯誤", bool closeButtonEnable = false)
	{
		StartCoroutine(CoShowRetryDialog(style, "OnRetryError", this.gameObject, message, title, closeButtonEnable));
	}

	/// <summary>
	/// Unlike CoShowAlertDialog, this first waits a frame at a time until no alert dialog scene is
	/// active. A retry prompt therefore never stacks on an alert that is still shown.
	/// </summary>
	private IEnumerator CoShowRetryDialog(DialogStyle style, string closeHandlerMethodName, GameObject reciever, string message, string title, bool closeButtonEnable)
	{
		bool isExist = false;

		do{
			// The yield comes first, so the first check runs at least one frame after the call.
			yield return 0;

			isExist	= false;
			foreach(TDSceneRoot	scene in _activeScenes)
			{
				if(scene.sceneId == TDSceneId.S010_AlertDialog)
				{
					isExist	= true;
					break;
				}
			}
		}while(isExist);

		while(_isDialogOpening == true)
		{
			yield return 0;
		}
		
		_dialogStyle				= style;
		_dialogEventReciever		= reciever;
		_dialogCloseHanderMethodName= closeHandlerMethodName;
		_dialogCloseButtonEnabled	= closeButtonEnable;
		_dialogMessage				= message;
		_dialogTitle				= title;
		
		AddScene(TDSceneId.S010_AlertDialog, null);
	}

	/// <summary>
	/// YES clears the flag and retries. Any other answer fades out the BGM and removes every active
	/// scene before clearing the flag, because ChangeScene refuses while the flag is set.
	/// </summary>
	public IEnumerator OnRetryError(Dialog dialog)
	{
		if(dialog == Dialog.YES)
		{
			_isShowErrorDialog = false;
			TDProtocolManager.instance.RetryRequest();
		}
		else
		{
			TDSoundManager.Instance.StopBGM(true, 2f);
			
			
			yield return StartCoroutine(CoRemoveStaticScene());
			_isShowErrorDialog = false;
			ChangeScene(TDSceneId.S100_Title);
		}
	}

	public void ShowErrorDialog(string message, string title = "錯誤")
	{
		// The flag is set before the dialog appears, so any ChangeScene issued while it is up
		// returns null. The named handler, OnError, clears it again.
		_isShowErrorDialog	= true;
		StartCoroutine(CoShowAlertDialog(DialogStyle.AlertDialog, "OnError", this.gameObject, message, title, true));
	}
	
	/// <summary>
	/// Removes all active scenes one after another, then clears the error flag so that the change
	/// to the title scene is allowed.
	/// </summary>
	public IEnumerator OnError()
	{
		TDSoundManager.Instance.StopBGM(true, 2f);
		
		yield return StartCoroutine(CoRemoveStaticScene());
		
		_isShowErrorDialog	= false;
		ChangeScene(TDSceneId.S100_Title);
	}
	#endregion
	
	#region 汎用ダイアログ
	public void ShowAlertDialog(DialogStyle style, string closeHandlerMethodName, GameObject reciever, string message, string title = "錯誤", bool closeButtonEnable = false)
	{
		StartCoroutine(CoShowAlertDialog(style, closeHandlerMethodName, reciever, message, title, closeButtonEnable));
	}

	/// <summary>
	/// おすすめレビューダイアログ
	/// </summary>
	public void ShowSuggestReviewDialog( string onOKHandlerName, GameObject receiver )
	{
		StartCoroutine(CoShowAlertDialog(DialogStyle.ReviewDialog, onOKHandlerName, receiver,
		                                 string.Format( LanguageMap.GetLanguage(TDLanguageCategory.Bonus, 2).text,TDDataManager.instance.userData.userCode ), 
		                                 LanguageMap.GetLanguage(TDLanguageCategory.Bonus, 3).text, false));
	}
	
	public void ShowRefreshAssets()
	{
		StartCoroutine(CoShowAlertDialog(DialogStyle.ConfirmDialog, "OnCloseConfirmClearCache", this.gameObject, 
		                                 "所有資料都儲存在手機上，您確定要重新下載資料嗎？\n\n※不會影響您所持卡片的資料情報\n重新下載可能需要等待與初次下載時相同的時間",
		                                 "資料重新下載中", false));
	}
	
	public void ShowProtocolStatusDialog(int result, int status, string closeHandlerMethodName = null, GameObject reciever = null)
	{
		// Status 0 shows nothing.
		if(status == 0)
		{
			return;
		}
		
		// The key uses the status padded to four digits; for example, status 42 gives
		// Alert_Protocol_Status_0042 and the suffix StatusCode : 0042. A key that is not localized
		// falls back to the 0000 key.
		string	keyString	= string.Format("Alert_Protocol_Status_{0:D4}", status);
		if(Localization.instance.Contains(keyString) == false)
		{
			keyString	= string.Format("Alert_Protocol_Status_{0:D4}", 0);
		}

		string	message	= Localization.instance.Get(keyString);
		message += string.Format("\n\nStatusCode : {0:D4}", status);
		// Authentication failures get a different title from other results.
		StartCoroutine(CoShowAlertDialog(DialogStyle.AlertDialog, closeHandlerMethodName,  reciever, message, result == AtkResultCode.ER_AUTHENTICATION ? "確認" : "錯誤", false));
	}
	
	public void ShowMGNotice(string closeHandlerMethodName = null, GameObject reciever = null, bool sendRequest = true)
	{
		StartCoroutine(CoShowMGNotice(closeHandlerMethodName, reciever, sendRequest));
	}
	
	public IEnumerator CoShowMGNotice(string closeHandlerMethodName, GameObject reciever, bool sendRequest)
	{
		// With sendRequest false, the notice message fetched earlier is shown without being
		// refreshed.
		if(sendRequest)
		{
			yield return TDDataManager.instance.GetGMNoticeMessage();
		}
		
		yield return StartCoroutine(CoShowAlertDialog(DialogStyle.GMNoticeDialog, closeHandlerMethodName,  reciever, TDDataManager.instance.gMNoticeMessage, "公告", false));
	}

	public void ShowNotUsingRaidDialog(string message, string title, string closeHandlerMethodName = null)
	{
		StartCoroutine(CoShowNotUsingRaidDialog(message, title, closeHandlerMethodName));
	}

	public IEnumerator CoShowNotUsingRaidDialog(string message, string title, string closeHandlerMethodName)
	{
		yield return StartCoroutine(CoShowAlertDialog(DialogStyle.AlertDialog, closeHandlerMethodName, this.gameObject,
		                                              message, title, false));
	}
	
	/// <summary>
	/// Waits until no dialog is opening, stores the settings in the pending fields, then adds the
	/// dialog scene, which reads them back through SetDialogSettings.
	/// </summary>
	private IEnumerator CoShowAlertDialog(DialogStyle style, string closeHandlerMethodName, GameObject reciever, string message, string title, bool closeButtonEnable)
	{
		while(_isDialogOpening == true)
		{
			yield return 0;
		}
		
		Debug.Log("【！】TDSceneManager CoShowAlertDialog ダイアログ表示開始");
		Debug.Log(message);
		
		_dialogStyle				= style;
		_dialogEventReciever		= reciever;
		_dialogCloseHanderMethodName= closeHandlerMethodName;
		_dialogCloseButtonEnabled	= closeButtonEnable;
		_dialogMessage				= message;
		_dialogTitle				= title;
		
		AddScene(TDSceneId.S010_AlertDialog, null);
	}
	
	/// <summary>
	/// Hands the pending settings to the dialog and resets style, receiver, handler and close
	/// button to their defaults. Title and message keep their last values.
	/// </summary>
	public void SetDialogSettings(UIRoot_Common_Dialog dialog)
	{
		dialog.dialogStyle						= _dialogStyle;
		dialog.dialogEventReciever				= _dialogEventReciever;
		dialog.dialogCloseEventHandlerMethodName= _dialogCloseHanderMethodName;
		dialog.dialogTitle						= _dialogTitle;
		dialog.dialogMessage					= _dialogMessage;
		dialog.dialogCloseButtonEnabled			= _dialogCloseButtonEnabled;
		
		_dialogStyle							= DialogStyle.None;
		_dialogEventReciever					= null;
		_dialogCloseHanderMethodName			= string.Empty;
		_dialogCloseButtonEnabled				= false;
		_isDialogOpening						= false;
	}
	#endregion

	#region 通信インジゲーター
	[SerializeField]
	private GameObject	_topPanel;
	[SerializeField]
	private GameObject	_blocker;
	[SerializeField]
	private Indicator	_indicator;
	public Indicator indicator
	{
		get { return _indicator; }
	}
	/// <summary>
	/// Number of outstanding block requests: each BlockControl(true) adds one and each
	/// BlockControl(false) removes one.
	/// </summary>
	private int			_callBlockControlCount	= 0;
	/// <summary>
	/// While set, BlockControl still updates the count but leaves the blocker as it is.
	/// </summary>
	private bool		_blockLock			= false;
	public bool blockLock
	{
		get { return _blockLock; }
		set
		{
			_blockLock	= value;
			// The blocker shows only while unlocked and a block request is outstanding, as
			// BlockControl sets it.
			_blocker.SetActiveRecursively(!value && _callBlockControlCount != 0);
		}
	}
	/// <summary>
	/// For example, the indicator is shown (count 1) and then ChangeScene runs (count 2). One
	/// release leaves the blocker up; it is hidden only when the count reaches 0. The UICamera is
	/// toggled from this call's argument, not from the count.
	/// </summary>
	public void BlockControl(bool isBlock = true)
	{
		_callBlockControlCount	+= isBlock ? 1 : -1;
		// Extra releases are clamped at zero so they cannot cancel a later block.
		if(_callBlockControlCount < 0) { _callBlockControlCount = 0; }
		
		if(blockLock) { return; }
		
		if(_blocker)
		{
			_blocker.SetActiveRecursively(_callBlockControlCount != 0);
			Camera.mainCamera.GetComponent<UICamera>().enabled	= !isBlock;
			Debug.Log("SetBlock(" + isBlock + ": call count=" + _callBlockControlCount + ")");
		}
	}

	private	bool	_isPlayingMovie	= false;
	public	bool	isPlayingMovie
	{
		get { return _isPlayingMovie; }
	}

	/// <summary>
	/// ヘッダー
	/// </summary>
	public	S101_FooterHeaderBasis	rootHeader{ get; set; }

	/// <summary>
	/// フッター
	/// </summary>
	public	S101_FooterHeaderBasis	rootFooter{ get; set; }

	/// <summary>
	/// 案内メッセージ
	/// </summary>
	public	NaviMessage	naviMessage{ get; set; }

	/// <summary>
	/// 背景
	/// </summary>
	public	TDRootBackground	rootBackground{ get; set; }
	#endregion
	
	#region シーンチェンジ

	#region static
	private static TDSceneManager							_instance		= null;
	/// <summary>
	/// Every known root by id, whether live or parked. A root destroyed elsewhere lingers as a null
	/// entry until CheckSceneCasheState prunes it.
	/// </summary>
	private	static	Dictionary<TDSceneId, TDSceneRoot>		_sceneCashe		= new Dictionary<TDSceneId, TDSceneRoot>();
	/// <summary>
	/// Roots booted by CoBootScene and not yet removed. CoBootScene adds a root only if it is not
	/// already listed.
	/// </summary>
	private static	List<TDSceneRoot>						_activeScenes	= new List<TDSceneRoot>();
	/// <summary>
	/// The target of the last scene change, or the root cached into an empty cache. Boot starts
	/// this scene.
	/// </summary>
	private static	TDSceneId								_currentSceneId	= TDSceneId.None;
	#endregion

	/// <summary>
	/// Each add, change or remove enqueues a fresh object, waits until that object is at the head,
	/// and dequeues it when done. This makes these operations run strictly in arrival order.
	/// </summary>
	private Queue<object>	_sceneChangeQueue	= new Queue<object>();

	public static TDSceneManager instance	{ get { return _instance; } }

	/// <summary>
	/// シーンが遷移された場合。
	/// </summary>
	public	event	System.Action<TDSceneId,TDSceneId>	onChangeScene;
	public	event	System.Action<TDSceneId>		onRemoveSceneStart;
	public	event	System.Action<TDSceneId>		onRemoveSceneFinished;

	/// <summary>
	/// 場面遷移中ならどこで入っても、場面遷移をブレークする。
	/// </summary>
	private int							_lockToSceneChangeRef		= 0;
	/// <summary>
	/// Reference count. Removal and change coroutines stall at their wait points while it is above
	/// zero, so each lock needs a matching unlock.
	/// </summary>
	public void LockSceneChange()
	{
		++_lockToSceneChangeRef;
	}

	public void UnlockSceneChange(bool force = false)
	{
		if(_lockToSceneChangeRef > 0)
		{
			// force drops every outstanding lock at once; otherwise one lock is released. At zero
			// the call does nothing.
			_lockToSceneChangeRef	= force ? 0 : _lockToSceneChangeRef - 1;
		}
	}

	#region MonoBehavior
	private void Awake()
	{
		// The first instance becomes the singleton and links the indicator, so showing it blocks
		// input and hiding it releases the block. Any later instance destroys its whole
		// GameObject.
		if(_instance == null)
		{
			_instance	= this;
			
			_blocker.SetActiveRecursively(false);
			_indicator.gameObject.SetActiveRecursively(false);
			_indicator.onShow	+= OnShowIndicator;
			_indicator.onHide	+= OnHideIndicator;
		}
		else
		{
			Destroy(this.gameObject);
			return;
		}
	}

	private void OnShowIndicator(Indicator indicator)
	{
		BlockControl(true);
	}

	private void OnHideIndicator(Indicator indicator)
	{
		BlockControl(false);
	}

	private void Destroy()
	{
		if(_instance == this)
		{
			_instance	= null;
		}
	}
	#endregion
	
	public Coroutine CacheScene(TDSceneId sceneId)
	{
		return StartCoroutine("CoCacheScene", sceneId);
	}

	#region Load, Unload
	/// <summary>
	/// Loads a scene ahead of use without booting it. The root is parented under the manager, which
	/// marks it as parked, so a later AddScene or ChangeScene finds it already cached.
	/// </summary>
	private IEnumerator CoCacheScene(TDSceneId sceneId)
	{
		CommonDebug.Log("事前キャッシュ開始：" + sceneId);
		if(_sceneCashe.ContainsKey(sceneId) == true)
		{
			//TIP: キャッシュされている場合はロード処理は全く行われない。
			CommonDebug.Log("キャッシュ済み：" + sceneId);
			yield break;
		}
		
		AsyncOperation	asyncOp	= Application.LoadLevelAdditiveAsync(sceneId.ToString());
		if(asyncOp.isDone == false)
		{
			yield return asyncOp;
		}

		TDSceneRoot		scene;
		// The load can finish before the root's Awake has cached it, so the cache is polled a
		// frame at a time.
		while(_sceneCashe.TryGetValue(sceneId, out scene) == false)
		{
			yield return 0;
		}

		_sceneCashe[sceneId]	= scene;
		scene.transform.parent	= this.transform;
		yield return 0;
		CommonDebug.Log("事前キャッシュ完了：" + sceneId);
	}

	/// <summary>
	/// 起動プロセスを開始させる。
	/// </summary>
	public void Boot(object bootParamater = null)
	{
		// Does nothing until some root has been cached. CoBootScene returns at once if the current
		// root is already active.
		if(_currentSceneId != TDSceneId.None)
		{
			StartCoroutine(CoBootScene(_sceneCashe[_currentSceneId], bootParamater));
		}
	}

	public Coroutine ChangeScene(TDSceneId sceneId, object bootParamater = null)
	{
		// While an error dialog is up, this returns null without changing scenes. The block taken
		// here is released at the end of CoChangeScene.
		if(_isShowErrorDialog)
		{
			Debug.Log("can not change scene. (showing error dialog)");

			return null;
		}

		BlockControl(true);
		return StartCoroutine(CoChangeScene(sceneId, bootParamater));
	}

	public Coroutine PlayMovie(string name, bool isCancelOnInput = true)
	{
		_isPlayingMovie	= true;
		return StartCoroutine(CoPlayMovie(name, isCancelOnInput));
	}

	/// <summary>
	/// Downloads the movie into the file cache when it is missing, showing progress on the
	/// indicator. A download error hides the indicator and ends without playing.
	/// </summary>
	private IEnumerator CoPlayMovie(string name, bool isCancelOnInput)
	{
		TDApplication.instance.runInBackground			= true;
		if(TDFileUtility.HasCashFile(name) == false)
		{
			string	path	= TDSystemSetting.path_download + "/movies/ja/" + name;
	
			indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.LeftBottom, IndicatorProgressType.Percentage, true, false);
	
			WWW		www		= new WWW(path);
			while(www.isDone == false)
			{
				// Checked on every frame of the download, so a failure stops the wait early
				// instead of polling until done.
				if(www.error != null)
				{
					Debug.Log(www.error);
					indicator.HideIndicator();
					_isPlayingMovie	= false;
					yield break;
				}

				indicator.progress	= www.progress;
				yield return 0;
			}

			if(www.error != null)
			{
				Debug.Log(www.error);
				indicator.HideIndicator();
				_isPlayingMovie	= false;
				yield break;
			}
			
			indicator.progress	= 1f;
			TDFileUtility.SaveCacheFile(name, www.bytes);

			yield return new WaitForSeconds(0.5f);
			indicator.HideIndicator();
		}

		_isPlayingMovie	= true;
		Handheld.PlayFullScreenMovie(TDFileUtility.GetCasheFilePath(name), Color.black,
									isCancelOnInput ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden,
									FullScreenMovieScalingMode.AspectFill);
		// The flag is cleared as soon as PlayFullScreenMovie returns.
		_isPlayingMovie	= false;
		TDApplication.instance.runInBackground			= false;
		yield return 0;
	}
	
	/// <summary>
	/// シーンが遷移中ならシーン遷移後、そうでない場合はすぐシーン追加後起動プロセスが走る。
	/// </summary>
	public Coroutine AddScene(TDSceneId sceneId, object param = null)
	{
		return StartCoroutine(CoAddScene(sceneId, param));
	}

	public Coroutine ClearSceneCashe()
	{
		return StartCoroutine(CoClearSceneCashe());
	}

	/// <summary>
	/// Destroys only cached roots that are currently active, one per frame, and drops their cache
	/// entries afterwards. Parked roots stay cached. Keys are collected first and removed after the
	/// loop, because the dictionary is being enumerated.
	/// </summary>
	private IEnumerator CoClearSceneCashe()
	{
		List<TDSceneId>		removes	= new List<TDSceneId>();
		foreach(TDSceneId	id in _sceneCashe.Keys)
		{
			TDSceneRoot	root	= _sceneCashe[id];

			if(root != null && _activeScenes.Contains(root))
			{
				removes.Add(id);
				_activeScenes.Remove(root);
				Destroy(root.gameObject);
				root	= null;
				yield return 0;
			}
		}
		
		foreach(TDSceneId	id in removes)
		{
			_sceneCashe.Remove(id);
		}
	}
	
	/// <summary>
	/// Returns the cached root whether it is live or parked, or null when the id is not cached.
	/// </summary>
	public TDSceneRoot GetScene(TDSceneId sceneId)
	{
		TDSceneRoot	scene;
		if(_sceneCashe.TryGetValue(sceneId, out scene)== true)
		{
			return scene;
		}
		
		return null;
	}

	public T GetSceneComponent<T>(TDSceneId sceneId) where T : Component
	{
		TDSceneRoot	scene	= null;
		if(_sceneCashe.TryGetValue(sceneId, out scene) == true)
		{
			return scene.GetComponent<T>();
		}

		return null;
	}

	public Coroutine RemoveScene(TDSceneId sceneId)
	{
		return StartCoroutine("CoRemoveScene", sceneId);
	}

	private IEnumerator CoRemoveStaticScene()
	{
		// The active list is copied first because each removal takes a root out of it. The
		// removals run one after another, each waiting for the previous one.
		TDSceneRoot[]	clone = _activeScenes.ToArray();

		foreach(TDSceneRoot	scene in clone)
		{
			yield return RemoveScene(scene.sceneId);
		}
	}
	#endregion
	
	#region private func
	#region Remove Scene
	/// <summary>
	/// 遷移オブジェクトを親から取る。
	/// </summary>
	private IEnumerator CoRemoveScene(TDSceneId sceneId)
	{
		object	key	= new object();
		// Takes a turn in the queue before touching the cache.
		_sceneChangeQueue.Enqueue(key);

		while(_sceneChangeQueue.Peek() != key)
		{
			yield return 0;
		}
		
		CheckSceneCasheState();
		TDSceneRoot		scene;
		// Only a live root, one not parented under the manager, is removed. A parked or unknown id
		// just gives up its turn.
		if(_sceneCashe.TryGetValue(sceneId, out scene) == true
			&& scene.transform.parent != this.transform)
		{
			if(onRemoveSceneStart != null)
			{
				onRemoveSceneStart(sceneId);
			}
			
			// Components get OnRemoveScene first. TDSceneDestroyChildren, for example, locks scene
			// change until its children are gone; the yield lets such handlers start before the
			// lock wait.
			scene.BroadcastMessage("OnRemoveScene", null, SendMessageOptions.DontRequireReceiver);
			yield return 0;
			
			while(_lockToSceneChangeRef > 0)
			{
				yield return 0;
			}

			// Parks the root under the manager and disables it. It stays cached, so a later
			// AddScene reuses it without loading.
			scene.transform.parent	= this.transform;
			scene.enabled			= false;
			
			if(scene.isAutoActivationManage == true)
			{
				scene.gameObject.SetActiveRecursively(false);
			}
			
			_activeScenes.Remove(scene);
			
			if(onRemoveSceneFinished != null)
			{
				onRemoveSceneFinished(sceneId);
			}
		}
		
		_sceneChangeQueue.Dequeue();
	}
	#endregion
	
	#region ヘッダーフッター動作
	/// <summary>
	/// ヘッダー表示処理
	/// </summary>
	public void ShowHeader()
	{
		if(rootHeader != null)
		{
			rootHeader.Show();
		}
	}

	/// <summary>
	/// ヘッダー非表示処理
	/// </summary>
	public void HideHeader()
	{
		if(rootHeader != null)
		{
			rootHeader.Hide();
		}
	}

	public void ShowFooter()
	{
		if(rootFooter != null)
		{
			rootFooter.Show();
		}
	}

	public void HideFooter()
	{
		if(rootFooter != null)
		{
			rootFooter.Hide();
		}
	}

	public void MoveRightHeader()
	{
		if(rootHeader != null)
		{
			rootHeader.MoveRight();
		}
	}

	public void MoveBaseHeader()
	{
		if(rootHeader != null)
		{
			rootHeader.MoveBase();
		}
	}
	
	public void OrbBtnCollider( bool isCollider = true )
	{
		rootHeader.OrbBtnCollider(isCollider);
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void ShowBackground()
	{
		if(rootBackground != null)
		{
			rootBackground.Show();
		}
		else
		{
			Debug.Log("Background Not Find");
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void HideBackground()
	{
		if(rootBackground != null)
		{
			rootBackground.Hide();
		}
		else
		{
			Debug.Log("Background Not Find");
		}
	}

	/// <summary>
	/// 表示(時間)
	/// </summary>
	public Coroutine ShowBackground(float duration)
	{
		if(rootBackground != null)
		{
			return StartCoroutine(rootBackground.CoShow(duration));
		}
		else
		{
			Debug.Log("Background Not Find");
		}

		return null;
	}

	/// <summary>
	/// 非表示(時間)
	/// </summary>
	public Coroutine HideBackground(float duration)
	{
		if(rootBackground != null)
		{
			return StartCoroutine(rootBackground.CoHide(duration));
		}
		else
		{
			Debug.Log("Background Not Find");
		}

		return null;
	}

	/// <summary>
	/// カスタム背景を表示
	/// </summary>
	/// <param name="bgNo">背景No</param>
	public Coroutine ShowCustomBackground(int bgNo)
	{
		ShowBackground();
		if(rootBackground != null)
		{
			return rootBackground.ShowCustomBackground(bgNo);
		}
		else
		{
			Debug.Log("Background Not Find");
		}

		return null;
	}

	/// <summary>
	/// カスタム背景を非表示
	/// </summary>
	/// <param name="detachImage">画像を解放するかどうか</param>
	public Coroutine HideCustomBackground(bool detachImage = true)
	{
		if(rootBackground != null)
		{
			return rootBackground.HideCustomBackground(detachImage);
		}
		else
		{
			Debug.Log("Background Not Find");
		}

		return null;
	}
	#endregion

	public bool isPlayingAnimation
	{
		get
		{
			return (rootHeader != null && rootHeader.isPlayingAnimation)
					|| (rootFooter != null && rootFooter.isPlayingAnimation)
					|| (NaviCharacter.main != null && NaviCharacter.main.isMoving ==true);
		}
	}
	#endregion

	#region Add Scene
	/// <summary>
	/// Blocks input, waits for its turn and loads the scene additively unless it is cached. It then
	/// unparents the root to make it live and releases its turn before booting, so the next queued
	/// operation can start while this scene boots.
	/// </summary>
	private IEnumerator CoAddScene(TDSceneId sceneId, object bootParamater)
	{
		BlockControl(true);

		CommonDebug.Log("シーンを追加します:" + sceneId);
		object	key	= new object();
		_sceneChangeQueue.Enqueue(key);

		while(_sceneChangeQueue.Peek() != key)
		{
			yield return 0;
		}

		string	sceneName	= sceneId.ToString();
		yield return 0;
		CheckSceneCasheState();
		TDSceneRoot scene;
		if(_sceneCashe.TryGetValue(sceneId, out scene) == false)
		{
			AsyncOperation asyncOp	= Application.LoadLevelAdditiveAsync(sceneName);
			if(asyncOp.isDone == false)
			{
				yield return 0;
			}

			while(_sceneCashe.TryGetValue(sceneId, out scene) == false)
			{
				yield return 0;
			}
		}

		BlockControl(false);

		// A null parent marks the root live; CoRemoveScene removes only roots that are not under
		// the manager.
		scene.transform.parent	= null;

		yield return 0;

		_sceneChangeQueue.Dequeue();

		CommonDebug.Log("シーンを追加しました:" + sceneId);
		yield return StartCoroutine(CoBootScene(scene, bootParamater));
	}
	#endregion

	#region ChangeScene
	/// <summary>
	/// Unlike CoAddScene, this keeps its queue turn and the input block until the new scene has
	/// finished booting, so no add or remove slips in mid-change.
	/// </summary>
	private IEnumerator CoChangeScene(TDSceneId sceneId, object bootParamater)
	{
		while(Application.isLoadingLevel == true)
		{
			yield return 0;
		}

		object	key	= new object();
		_sceneChangeQueue.Enqueue(key);

		while(_sceneChangeQueue.Peek() != key)
		{
			yield return 0;
		}

		string		sceneName			= sceneId.ToString();

		CheckSceneCasheState();
		Transform	trans				= this.transform;
		// Sends OnRemoveScene to each cached Dynamic root marked for removal, one frame apart.
		// Only after that does it wait for scene-change locks.
		foreach(KeyValuePair<TDSceneId, TDSceneRoot> pair in _sceneCashe)
		{
			if(pair.Value != null
				&& pair.Value.isRemoveOnSceneChange == true
				&& pair.Value.transform != trans
				&& pair.Value.uiType == TDUIType.Dynamic)
			{
				pair.Value.BroadcastMessage("OnRemoveScene", null, SendMessageOptions.DontRequireReceiver);
				yield return 0;
			}
		}

		yield return 0;

		while(_lockToSceneChangeRef > 0)
		{
			yield return 0;
		}

		CheckSceneCasheState();
		yield return 0;

		List<TDSceneId>	removes	= new List<TDSceneId>();
		foreach(KeyValuePair<TDSceneId, TDSceneRoot> pair in _sceneCashe)
		{
			// Uses the same filter as the broadcast above. Roots that are not Dynamic, or have
			// isRemoveOnSceneChange false, survive the change.
			if(pair.Value.isRemoveOnSceneChange == true
				&& pair.Value.transform != trans
				&& pair.Value.uiType == TDUIType.Dynamic)
			{
				TDProtocolManager.RemoveProtocolListener(pair.Value.gameObject);
				pair.Value.isDestroyOnRemove	= true;	// NGUI.UntitledアタッチしてるときはProtocolManagerに参照が残るので、ここでdestroyを必ず呼ぶ。
				if(pair.Value.isDestroyOnRemove == true)
				{
					_activeScenes.Remove(pair.Value);
					// DestroyImmediate removes the objects at once rather than at frame end, so
					// they are already gone when the unload steps below run.
					DestroyImmediate(pair.Value.gameObject);
					removes.Add(pair.Key);
				}
				else
				{
					pair.Value.transform.parent	= this.transform;
					pair.Value.enabled			= false;
					
					if(pair.Value.isAutoActivationManage == true)
					{
						pair.Value.gameObject.SetActiveRecursively(false);
					}

					_activeScenes.Remove(pair.Value);
				}
			}
		}

		// Keys are removed after the loop because the dictionary was being enumerated.
		foreach(TDSceneId	id in removes)
		{
			_sceneCashe.Remove(id);
		}
		
		indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true, false);
		// There are five unload steps, and progress becomes step divided by 5 after each one. For
		// example, it is 0.2 after the voice unload and 1.0 after the asset bundle unload.
		int		maxStep	= 5;
		int		step	= 0;
		
		TDSoundManager.Instance.UnloadVoice();
		indicator.progress	= (float)++step / maxStep;
		
		yield return TDUnitManager.instance.UnloadUnits();
		indicator.progress	= (float)++step / maxStep;
		
		yield return TDEffectManager.instance.UnloadEffects();
		indicator.progress	= (float)++step / maxStep;
		
		MultipleAssetLoader.ReleaseAssets();
		indicator.progress	= (float)++step / maxStep;
		yield return 0;	// 開放後にメモリが解放されていないので、一フレーム待つ
		AsyncOperation	unloadAsset	= AssetBundleLoader.instance.UnloadAssets();
		if(unloadAsset.isDone == false)
		{
			yield return unloadAsset;
		}
		indicator.progress	= (float)++step / maxStep;
		
		indicator.HideIndicator();

		// Listeners receive the old and new ids before the target loads. They may take the
		// scene-change lock, which the next loop waits out.
		if(onChangeScene != null)
		{
			onChangeScene(_currentSceneId, sceneId);
		}
		
		while(_lockToSceneChangeRef > 0)
		{
			yield return 0;
		}
		
		// Updated only after the event, so the event still carried the old id.
		_currentSceneId	= sceneId;
		
		TDSceneRoot	scene;
		if(_sceneCashe.TryGetValue(sceneId, out scene) == false)
		{
			AsyncOperation	asyncOp	= Application.LoadLevelAdditiveAsync(sceneName);
			if(asyncOp.isDone == false)
			{
				yield return 0;
			}

			while(_sceneCashe.TryGetValue(sceneId, out scene) == false)
			{
				yield return 0;
			}
		}

		// Unparenting makes the target live, including a root that was parked under the manager.
		scene.transform.parent	= null;

		yield return StartCoroutine(CoBootScene(scene, bootParamater));
		
		BlockControl(false);
		_sceneChangeQueue.Dequeue();
	}
	#endregion

	#region Boot Scene
	public static void CasheScene(TDSceneId sceneId, TDSceneRoot scene)
	{
		// A second root with the same id replaces the earlier entry.
		_sceneCashe[sceneId]	= scene;

		// Whenever the cache holds exactly one entry after this write, that id becomes the current
		// scene. This includes the first root cached after the cache was emptied.
		if(_sceneCashe.Count == 1)
		{
			_currentSceneId	= sceneId;
		}
	}
	
	/// <summary>
	/// Activates the hierarchy, then broadcasts OnAwakeScene, OnPreStartScene and OnStartScene one
	/// frame apart, so each phase sees the effects of the previous one. A root that is already
	/// active is not booted again.
	/// </summary>
	private IEnumerator CoBootScene(TDSceneRoot scene, object param)
	{
		if(_activeScenes.Contains(scene) == true)
		{
			yield break;
		}

		// The root is added before the initialization wait, so a second boot request for it during
		// that wait returns at once.
		_activeScenes.Add(scene);

		if(scene.isWaitForMapFileInitialized == true && TDDataManager.instance.isInitialized == false)
		{
			while(TDDataManager.instance.isInitialized == false)
			{
				yield return 0;
			}
		}
		
		scene.gameObject.SetActiveRecursively(true);

		scene.BroadcastMessage("OnAwakeScene", new TDSceneEvent(TDSceneEvent.Type.Awake, param), SendMessageOptions.DontRequireReceiver);
		yield return 0;

		scene.BroadcastMessage("OnPreStartScene", null, SendMessageOptions.DontRequireReceiver);
		yield return 0;

		scene.BroadcastMessage("OnStartScene", new TDSceneEvent(TDSceneEvent.Type.Start, param), SendMessageOptions.DontRequireReceiver);
		yield return 0;
	}
	#endregion

	/// <summary>
	/// 明示的してないデストロイにより、キャッシュに残ってしまった不自然なnullを除去。
	/// </summary>
	private void CheckSceneCasheState()
	{
		List<TDSceneId>	removes	= new List<TDSceneId>();
		foreach(KeyValuePair<TDSceneId, TDSceneRoot> pair in _sceneCashe)
		{
			// Unity's overloaded == reports destroyed objects as null, which is how roots
			// destroyed outside the manager are detected here.
			if(pair.Value == null || pair.Value.gameObject == null)
			{
				removes.Add(pair.Key);
			}
		}

		// Entries are removed after the loop because the dictionary cannot change while it is
		// enumerated.
		foreach(TDSceneId removeKey in removes)
		{
			_sceneCashe.Remove(removeKey);
		}

		removes.Clear();
	}

	#endregion
}
