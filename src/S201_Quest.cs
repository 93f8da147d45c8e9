/*
 * Runs a quest scene through the phases LoadAsset, PreStart, Playing and End by enabling one phase
 * component on the same GameObject at a time. Start pauses the game, hides the menus, header,
 * footer, background and navi character, registers the win and lose BGM clips, and records the
 * screen sleep setting. Each UpdatePhase call advances one phase: entering Playing keeps the
 * screen awake and unpauses, and leaving it starts CoUnloadQuestAssets. That coroutine frees scene
 * objects, BGM and unused assets behind a progress indicator. It then passes stageRewards or
 * progressRewards to the S103 quest stage's CompleteQuest and destroys this object.
 */
using UnityEngine;
using System.Collections;

public class S201_Quest : MonoBehaviour {
	public enum QuestPhase {
		None		= 0,
		LoadAsset	= 1,
		PreStart	= 2,
		Playing		= 3,
		End			= 4,
	}

    [SerializeField] GameObject _stageRoot = null;	///< ステージのルート
    [SerializeField] GameObject _uiRoot = null;		///< UIのルート
    [SerializeField] GameObject _topMenu;
    [SerializeField] GameObject _bottomMenu;
	[SerializeField] UILabel _loadingStatusLabel;
    [SerializeField] AudioClip normalBGM;
    [SerializeField] AudioClip bossBGM;
    [SerializeField] AudioClip specialBGM;
    [SerializeField] AudioClip winBGM;
    [SerializeField] AudioClip loseBGM;
	UIRoot_S103_QuestStage _s103 = null;

	P001_LoadAsset _p001_loadAsset;
	P002_Prestart _p002_prestart;
	P003_Playing _p003_playing;

	public ProtocolStruct.stageRewards[] stageRewards = null;
	public ProtocolStruct.ProgressRewards[] progressRewards = null;
	public int _defaultSleepTimeout;
	
	public GameObject topMenu{ get { return _topMenu; } }
	public GameObject bottomMenu{ get { return _bottomMenu; } }
	public string loadingStatus { 
		get { return _loadingStatusLabel.text; }
		set { _loadingStatusLabel.text = value; }
	}

    public GameObject stageRoot
    {
        get { return _stageRoot; }
        set { _stageRoot = value; }
    }
    public GameObject uiRoot
    {
        get { return _uiRoot; }
        set { _uiRoot = value; }
    }

	public QuestPhase phase { get; set; }

	/// <summary>
	/// Start moves the phase on to LoadAsset.
	/// </summary>
	void Awake()
	{
		phase = QuestPhase.None;
	}
    
	void Start()
	{
		// 初期化
		phase = QuestPhase.LoadAsset;
		// All three components must sit on this GameObject; disabling all of them and then
		// enabling only the loader leaves just one phase running.
		_p001_loadAsset = this.gameObject.GetComponent<P001_LoadAsset>();
		_p002_prestart = this.gameObject.GetComponent<P002_Prestart>();
		_p003_playing = this.gameObject.GetComponent<P003_Playing>();
		_p001_loadAsset.enabled = false;
		_p002_prestart.enabled = false;
		_p003_playing.enabled = false;
		_p001_loadAsset.enabled = true;

        {
            var v_s103_obj = GameObject.Find("UIRoot_S103_QuestStage");
            // If no object with this name exists, _s103 stays null.
            if(v_s103_obj != null)
            {
			    _s103 = v_s103_obj.GetComponent<UIRoot_S103_QuestStage>();
            }
        }
		
		_topMenu.SetActiveRecursively(false);
		_bottomMenu.SetActiveRecursively(false);
        var soundmanager = TDSoundManager.Instance;
        soundmanager.SetBGM(TDSoundManager.BGM_WinAndResult,winBGM);
        soundmanager.SetBGM(TDSoundManager.BGM_Lose,loseBGM);
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		TDSceneManager.instance.HideBackground();
        
        NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
        
		//ゲーム停止
		S201_QuestUtil.PauseGame();
		
		// 変数初期化
		stageRewards = null;
		progressRewards = null;
		// Kept so CoUnloadQuestAssets can restore it after PreStart sets the screen to never
		// sleep.
		_defaultSleepTimeout = Screen.sleepTimeout;
	}

	void Update()
	{
	}

	/// <summary>
	/// Each call moves exactly one step forward; in None or End it does nothing.
	/// </summary>
	public void UpdatePhase()
	{
		if( phase == QuestPhase.LoadAsset )
		{
			Debug.Log("Load Asset Complete");
			phase = QuestPhase.PreStart;
			
			_p001_loadAsset.enabled = false;
			_p002_prestart.enabled = true;
			
			// The loader's leaderSkillEffectEnemy is passed to the playing component before that
			// component is enabled.
			_p003_playing.leaderSkillEffectEnemy = _p001_loadAsset.leaderSkillEffectEnemy;
		}
		else if( phase == QuestPhase.PreStart )
		{
			Debug.Log("PreStart Complete");

			// -1 is Unity's never-sleep value, so the screen stays on during play.
			Screen.sleepTimeout = -1;
			phase = QuestPhase.Playing;

			_p002_prestart.enabled = false;
			_p003_playing.enabled = true;

			// 各オブジェクトを表示する
			S201_QuestUtil.UnDestroyRangeObj();
			
			//ゲーム開始
            S201_QuestUtil.UnPauseGame();
		}
		else if( phase == QuestPhase.Playing )
		{
			Debug.Log("Playing Complete");
			phase = QuestPhase.End;

			// 戦場のキャラ各オブジェクトを非表示にする。
			S201_QuestUtil.DestroyRangeObj();
			// 演出を挟んだ後、WINシーンに遷移
			StartCoroutine(CoUnloadQuestAssets());
		}
	}

	/// <summary>
	/// The indicator reads 0.1 after the BGM unload and 0.2 after the managers are released. While
	/// assets unload it reads 0.2 + 0.8 × progress, so 50% unloaded shows 0.6.
	/// </summary>
	public IEnumerator CoUnloadQuestAssets()
	{
		var v_qm = TDQuestManager.instance;

		// インジケータ表示のため、先にbool値を取る
		bool isEndlessQuest = v_qm.isEndlessQuest;
		
		//　メモリ開放のため、シーン上のリソースを削除
		stageRoot.SetActiveRecursively(false);
		uiRoot.SetActiveRecursively(false);
		
		// インジケータ 
        TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, true);
		
		//BGMのリソース解放
		var v_sound = TDSoundManager.Instance;
		v_sound.UnloadBGM(TDSoundManager.GetBGMFileName(v_qm.bgmName));
		v_sound.UnloadBGM(TDSoundManager.BGM_WinAndResult);
		v_sound.UnloadBGM(TDSoundManager.BGM_Lose);
		v_sound.PlayBGM(TDSoundManager.BGM_Main, false, 3f);
		
		TDSceneManager.instance.indicator.progress = 0.1f;

		// スリープ設定を戻す
		Screen.sleepTimeout = _defaultSleepTimeout;
		
		// マネージャ解放
		v_qm.ReleaseQuestData();
		v_qm.CameraDeactive();

        TDSceneManager.instance.ShowBackground();
        TDSceneManager.instance.indicator.progress = 0.2f;
        
		//　未使用のアセットを解放
		var async = Resources.UnloadUnusedAssets();
		while (!async.isDone)
		{
            // プログレスバーの処理
            TDSceneManager.instance.indicator.progress = async.progress * 0.8f + 0.2f;
			// Waits one frame between progress checks.
			yield return 0;
		}

        TDSceneManager.instance.indicator.HideIndicator();

		// S103のクエストステージ完了を呼び出し
		if(isEndlessQuest){
			// The endless flag read at the start picks which reward array goes to CompleteQuest,
			// which then finishes before this object is destroyed.
			yield return StartCoroutine(_s103.CompleteQuest(progressRewards));
		}
		else{
			yield return StartCoroutine(_s103.CompleteQuest(stageRewards));
		}
	
		// 変数解放
		stageRewards = null;
		// Both reward arrays are cleared after CompleteQuest returns.
		progressRewards = null;

		// ゲームオブジェクト解放
		Destroy(this.gameObject);
	}
}
