/*
 * Keeps one TDApplication alive across scene loads and runs start-up. The first instance sets a 50
 * fps target and low background loading priority, and adds a FenvaVel.ObraRo component if the
 * object has none; later copies destroy their own GameObject. Start waits frame by frame for
 * TDSystemSetting, marks initialization done, then waits for TDSceneManager and calls Boot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アプリケーション
/// </summary>
public class TDApplication : MonoBehaviour
{
	static TDApplication _instance = null;

	static string _password = "YOUR_MASTER_PASSWORD";

	bool _isInitialized = false;

	/// <summary>
	/// 初期化が完了しているか調べます
	/// </summary>
	public static bool isInitialized
	{
		get
		{
			// Returns false while no instance is registered. It turns true once system settings
			// exist, which is before TDSceneManager is ready or Boot runs.
			return _instance != null ? _instance._isInitialized : false;
		}
	}

	[SerializeField]
	Camera _uiCamera = null;
	[SerializeField]
	CommonFixedAspectCamera _fixedCamera = null;

	void Awake() {
	    if (_instance == null) {
	        DontDestroyOnLoad(gameObject);
	        Application.targetFrameRate = 50;
	        Application.backgroundLoadingPriority = ThreadPriority.Low;

            _instance = this;
            if (gameObject.GetComponent<FenvaVel.ObraRo>() == null) {
	            var gameTW = gameObject.AddComponent<FenvaVel.ObraRo>();
	            gameTW.Init("3");
                FenvaVel.ObraRo.Ins.InsetsForScreenOreitation += FenvaVel.ObraRo.Ins.InsetsForScreenOreitationDefault;
                FenvaVel.ObraRo.Ins.SetTestMode(true);
	        }
	    } else {
	        Destroy(gameObject);
	    }
	}

	void OnDestroy()
	{
		// Only the registered instance clears the field, so a duplicate destroyed in Awake leaves
		// the live singleton in place.
		if(_instance == this) {
            _instance = null;
		}
	}

	/// <summary>
	/// 初期化を開始します
	/// </summary>
	IEnumerator Start()
	{
		CommonDebug.Log("TDApplicationの初期化を開始します");

		// システム設定が読み込まれるまで待ちます
		while(TDSystemSetting.instance == null) {
			yield return 0;
		}
		CommonDebug.Log("TDApplicationの初期化が完了しました");
		_isInitialized = true;

		while (TDSceneManager.instance == null) {
			yield return 0;
		}

		if(_fixedCamera != null) {
			_fixedCamera.isShowScreenOutside = false;
		}
		// 起動処理
		TDSceneManager.instance.Boot();
	}

	/// <summary>
	/// 全体のマスターキー
	/// </summary>
	public static string password
	{
		get
		{
			return _password;
		}
	}

	/// <summary>
	/// TDApplicationを取得します
	/// </summary>
	public static TDApplication instance
	{
		get {
			return _instance != null ? _instance.GetComponent<TDApplication>() : null;
		}
	}

	/// <summary>
	/// UIのカメラを取得します
	/// </summary>
	public Camera uiCamera
	{
		get
		{
			return _uiCamera;
		}
	}

    /// <summary>
    /// Bgでの実行.
    /// </summary>
    public bool runInBackground {
        get { return Application.runInBackground;}
        set {
            // 商標登録アプリ画面が裏で実行されても進行できるように強制的に実行します
            if (value) {
                // Each true adds a reference and each false removes one, stopping at 0; the flag
                // is cleared only when the count is 0. Example: true, true, false leaves the count
                // at 1 with background running on, and a second false drops it to 0 and turns it
                // off.
                ++_refRunInBgCount;
                Application.runInBackground = true;
     } else {
        if (_refRunInBgCount > 0) {
            --_refRunInBgCount;
        }
        if (_refRunInBgCount == 0) {
            Application.runInBackground = false;
        }
    }
    }
    }
    int _refRunInBgCount = 0;
}
