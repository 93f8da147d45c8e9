/*
 * Runs the tutorial quest scene through LoadAsset, PreStart and Playing, using three phase
 * components taken from the same GameObject. Start enters LoadAsset and starts the load phase. It
 * also hides the menus, header, footer and background, registers the win and lose BGM, and pauses
 * the game. UpdatePhase reports that the current phase is finished: a subscriber to that phase's
 * event takes over, or else StepToNextPhase finishes the current phase and starts the next.
 * Leaving Playing tears the quest down, marks the tutorial finished and changes to the
 * S4011_Tutorial_Mypage scene.
 */
using UnityEngine;

public class UIRoot_S4030_Tutorial_QuestBattle : MonoBehaviour {
    
    public enum QuestPhase {
        None,
        LoadAsset,
        PreStart,
        Playing,
        End,
    }

    /// <summary>
    /// A handler on the event for the current phase replaces the default advance in UpdatePhase.
    /// </summary>
    public event System.Action onFinishLoadAsset;
    public event System.Action onFinishPreStart;
    public event System.Action onFinishPlaying;
    
    [SerializeField]
    GameObject _stageRoot;

    [SerializeField]
    UILabel _loadingStatusLabel;

    [SerializeField]
    GameObject _topMenu;
    public GameObject topMenu {
        get {
            return _topMenu;
        }
    }

    [SerializeField]
    GameObject _bottomMenu;
    public GameObject bottomMenu {
        get {
            return _bottomMenu;
        }
    }
    
	[SerializeField] AudioClip normalBGM;
	[SerializeField] AudioClip bossBGM;
	[SerializeField] AudioClip specialBGM;
	[SerializeField] AudioClip winBGM;
	[SerializeField] AudioClip loseBGM;
    
    [SerializeField]
	Tutorial_QuestBattle_TutorialController _tutorialController;
    
    UIRoot_S4020_Tutorial_QuestSelect _s103;
    Tutorial_QuestBattle_P001_LoadAsset _p001_loadAsset;
    Tutorial_QuestBattle_P002_PreStart  _p002_prestart;
    Tutorial_QuestBattle_P003_Playing   _p003_playing;

    public string loadingStatus {
        get {
            return _loadingStatusLabel.text;
        }
        set {
            _loadingStatusLabel.text = value;
        }
    }
	
	public GameObject stageRoot {
		get { return _stageRoot; }
		set{ _stageRoot = value; }
	}
	
	public QuestPhase phase {get;set;}

	void Awake () {
		// Stays None until Start runs; in None, UpdatePhase and StepToNextPhase change nothing.
		phase = QuestPhase.None;
	}

	void Start () {
		
		phase = QuestPhase.LoadAsset;
        
        // All three phase components must be on this GameObject, since GetComponent returns null
        // when a component is absent.
        _p001_loadAsset = gameObject.GetComponent< Tutorial_QuestBattle_P001_LoadAsset >();
        _p002_prestart  = gameObject.GetComponent< Tutorial_QuestBattle_P002_PreStart >();
        _p003_playing   = gameObject.GetComponent< Tutorial_QuestBattle_P003_Playing >();
        
        _p001_loadAsset.StartPhase();
	
        _s103 = TDSceneManager.instance.GetSceneComponent< UIRoot_S4020_Tutorial_QuestSelect >( TDSceneId.S4020_Tutorial_QuestSelect );

		_topMenu.SetActiveRecursively(false);
		_bottomMenu.SetActiveRecursively(false);
			
		TDSoundManager soundManager = TDSoundManager.Instance;
		soundManager.SetBGM(TDSoundManager.BGM_WinAndResult, winBGM);
		soundManager.SetBGM(TDSoundManager.BGM_Lose, loseBGM);
		
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		TDSceneManager.instance.HideBackground();
		
		NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);

		// The game stays paused through loading and PreStart; StepToNextPhase unpauses it when
		// Playing begins.
		S201_QuestUtil.PauseGame();
	}
	
	void Update () {
        
	}

    public void UpdatePhase() {
        
        System.Action finish = null;
        switch(phase) {
            case QuestPhase.LoadAsset:
                Debug.Log("Load Asset Complete");
                finish = onFinishLoadAsset;
                break;
            case QuestPhase.PreStart:
                Debug.Log("PreStart Complete");
                finish = onFinishPreStart;
                break;
            case QuestPhase.Playing:
                Debug.Log("Playing Complete");
                finish = onFinishPlaying;
                break;
        }

        // With a handler present, the phase is left unchanged here; only the fallback advances it.
        if( finish != null ) {
            finish();
        }
        else {
            StepToNextPhase();
        }
    }

    public void StepToNextPhase() {
		
		switch(phase){
			
		case QuestPhase.LoadAsset:
            Debug.Log("Load Asset Complete");
            phase = QuestPhase.PreStart;
            _p001_loadAsset.FinishPhase();
            _p002_prestart.StartPhase();

			break;
			
        case QuestPhase.PreStart:
            Debug.Log("PreStart Complete");
		    phase = QuestPhase.Playing;
            _p002_prestart.FinishPhase();  
            _p003_playing.StartPhase(); 
            S201_QuestUtil.UnDestroyRangeObj();
			S201_QuestUtil.UnPauseGame();
            break;
			
        case QuestPhase.Playing:
            Debug.Log("Playing Complete");
		    // End has no case in either switch, so this branch runs once and later calls do
		    // nothing.
		    phase = QuestPhase.End;

            S201_QuestUtil.DestroyRangeObj();

			// Bgm Control
			TDSoundManager soundManager = TDSoundManager.Instance;
			soundManager.UnloadBGM(TDQuestManager.instance.bgmName);
			soundManager.UnloadBGM(TDSoundManager.BGM_WinAndResult);
			soundManager.UnloadBGM(TDSoundManager.BGM_Lose);
			soundManager.PlayBGM(TDSoundManager.BGM_Main, false, 3f);
			
			// Camera Deactive
			TDQuestManager.instance.CameraDeactive();
			
			// Background activate
			TDSceneManager.instance.ShowBackground();

			// チュートリアル終わり
			TDDataManager.instance.userData.tutorialStep = TDTutorialStep.Finished;
			// The Finished step is written to the user data and also passed to StepTutorial.
			TDTutorialUtility.StepTutorial(this, TDTutorialStep.Finished);

            TDSceneManager.instance.ChangeScene(TDSceneId.S4011_Tutorial_Mypage, null);
            // The root destroys its own GameObject after requesting the scene change.
            Destroy(gameObject);
            break;
			
		}
    }
}
