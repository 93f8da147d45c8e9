/*
 * Loads a scenario script into a set of actor objects, then drives them step by step and animates
 * the surrounding UI panels. Load runs CoLoad, which builds at most one actor per distinct child
 * name under _backStage. It then asks each actor to initialize and finishes only when every actor
 * has reported back through OnActorFinishedInitialize. PlayScenario and StepScenario then advance
 * a 1-based step counter: on each step every actor joins _workingActors, gets PlayScenario after
 * the step's delay and must report OnActorFinishedStep before the next step begins. Per-step UI
 * visibility is kept as UIType bits in _visibleUI, which also gates the navigation arrow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


//////////////////////////////////////////////////////////////////////////
public class TDScenarioManager : MonoBehaviour {
	public delegate void TDScenarioManagerEvent(TDScenarioManager scenarioManager);
	public event TDScenarioManagerEvent onScenarioStep;

	[SerializeField]private TDScenarioActor_Display		_prefabActor_Display;
	[SerializeField]private TDScenarioActor_Stage		_prefabActor_Stage;
	[SerializeField]private TDScenarioActor_Char		_prefabActor_Char;
	[SerializeField]private TDScenarioActor_Text		_prefabActor_Text;
	[SerializeField]private TDScenarioActor_Narration	_prefabActor_Narration;
	[SerializeField]private TDScenarioActor_Location	_prefabActor_Location;
	[SerializeField]private TDScenarioActor_Bg			_prefabActor_Bg;
	[SerializeField]private TDScenarioActor_Sound		_prefabActor_Sound;
	[SerializeField]private GameObject		_layer_Display;	//の中継現場レイヤ
	[SerializeField]private GameObject		_layer_Stage;	//立ち絵レイヤ
	[SerializeField]private GameObject		_layer_Char;	//キャラクタレイヤ
	[SerializeField]private GameObject		_layer_Text;	//テキストレイヤ
	[SerializeField]private GameObject		_layer_Name;	//名前レイヤ
	[SerializeField]private GameObject		_layer_Narration;	//アナウンスレイヤ
	[SerializeField]private GameObject		_layer_Bg;	//背景レイヤ
	[SerializeField]private GameObject		_layer_Location;	//場所レイヤ
	[SerializeField]private UIPanel			_layer_UI;	//UIレイヤ
	[SerializeField]private GameObject  _navigateArrow;		//停止位置表示
	[SerializeField]private UIWidget	_bgName;	//名前レイヤの背景画像
	[SerializeField]private UIWidget	_bgText;	//セリフレイヤの背景画像
	[SerializeField]private UIWidget	_bgLocation;	//説明レイヤの背景画像
	[SerializeField]private GameObject  _btnSkip;	//スキップボタン
	[SerializeField]private GameObject		_backStage;		//立ち絵、背景を格納する場所

	public GameObject layerDisplay{ get{ return _layer_Display; } }
	public GameObject layerStage{ get{ return _layer_Stage; } }
	public GameObject layerChar{ get{ return _layer_Char; } }
	public GameObject layerText{ get{ return _layer_Text; } }
	public GameObject layerName{ get{ return _layer_Name; } }
	public GameObject layerNarration{ get{ return _layer_Narration; } }
	public GameObject layerBg{ get{ return _layer_Bg; } }
	public GameObject layerLocation{ get{ return _layer_Location; } }

	private List<TDScenarioIActor>	_actors;		//スクリプトに従い生成して使用するアクターリスト
	private List<TDScenarioIActor>	_initializingActors;		//初期化中のアクターリスト
	private List<TDScenarioIActor>	_workingActors;		//現在表示中のアクターリスト
	public TDScenarioPlayer scenarioPlayer{ get; private set; }		//シナリオプレイヤ
	private TDScenarioElement.Section_Step	_currentStep;	//現在のステップ
	private	int			_currentStepCount;	//０：初期化前　０以上：ステップの実行位置
	/// <summary>
	/// True only after StepScenario has set the counter to steps.Length + 1; with 3 steps,
	/// finishing step 3 sets it to 4.
	/// </summary>
	public bool isFinished{ get{ return _currentStepCount > scenarioPlayer.scenarioScript.steps.Length; } }
	/// <summary>
	/// True from the start of a step until its delay ends or the player steps; while it is true,
	/// StepScenario cuts the delay short instead of forcing actors to finish.
	/// </summary>
	private bool		_isWaitingPlayStep;	//Player立ち絵を終了するまで次のステップを実行しない
	private bool		_isShowNavigateArrow;	//進行状態
	private UIType		_visibleUI;	//ステップごとのUIの表示／非表示状態
	private bool		_visibleLayerLocation;	//設定値によるロケーションレイヤの表示非表示設定
	private bool		_visibleLayerName;		//設定値による名前レイヤの表示非表示設定

	/// <summary>
	/// Each position map holds the hidden position at index 0 and the shown position at index 1;
	/// showing the text layer, for example, tweens it from (-478, -330) to (-478, -125).
	/// </summary>
	Vector3[]		_layerLocationPosMap = new Vector3[]{	new Vector3(700, 280, 0),
															new Vector3(325, 280, 0),
														};
	Vector3[]		_layerNamePosMap = new Vector3[]{	new Vector3(-800, -90, 0),
													new Vector3(-460, -90, 0),
													};
	Vector3[]		_layerTextPosMap = new Vector3[]{
														new Vector3(-478f, -330f, 0),
														new Vector3(-478f, -125f, 0),
														};
	Vector3[]		_buttonSkipPosMap = new Vector3[]{
		new Vector3(400, -600, 0),
		new Vector3(400, -300, 0),
	};


	/// <summary>
	/// Signature of the per-ActType factories used by CoLoad; a factory returns null when no new
	/// actor is needed.
	/// </summary>
	delegate TDScenarioIActor CreateActor(TDScenarioElement.IAct act);
	// アクターの生成・読み込み（コルーチン終了後の状態＝実行直後は読み込み中）
	public Coroutine Load(TDScenarioPlayer scenarioPlayer) {
		// Unload runs first so actors from a previous scenario are disposed and the counters are
		// reset. The returned coroutine completes only after every actor has initialized, and
		// PlayScenario depends on that because _workingActors is created at the end of
		// initialization.
		Unload();
		_actors = new List<TDScenarioIActor>();
		this.scenarioPlayer = scenarioPlayer;
		return StartCoroutine(CoLoad());
	}
	// アクターの破棄
	public void Unload() {
		_visibleUI = UIType.None;
		// Resetting the counter to 0 lets PlayScenario start again after a reload.
		_currentStepCount = 0;
		_isWaitingPlayStep = false;
		_isShowNavigateArrow = false;
		if(_actors != null) {
			_actors.ForEach(actor=>actor.Dispose());
			_actors = null;
		}
	}

	// シナリオ
	public void PlayScenario() {
		// Only acts before the first step; later calls do nothing.
		if(_currentStepCount == 0) {
			CommonDebug.Log("- Play Scenario");
			gameObject.SetActiveRecursively(true);
			// Every actor joins the working list, not only those named in step 0, so each one must
			// report a finished step.
			_workingActors.AddRange(_actors);

			_currentStepCount = 1;
			_currentStep = scenarioPlayer.scenarioScript.steps[0];
			_isWaitingPlayStep = true;
			// Started by name so StepScenario can stop it with the same string.
			StartCoroutine("CoStepScenario");

		}
	}
	/// <summary>
	/// Each call does one of three things: it ends the scenario, starts the next step, or acts
	/// inside the current step. Inside a step it either skips the pending delay or forces the
	/// working actors to finish. Returns false only when the scenario is over.
	/// </summary>
	public bool StepScenario() {
		HideNavigateArrow();

		//シナリオ終了
		if(_workingActors.Count == 0 && _currentStepCount >= scenarioPlayer.scenarioScript.steps.Length) {
			_currentStepCount = scenarioPlayer.scenarioScript.steps.Length + 1;
			return false;
		}

		if(_workingActors.Count == 0) {
			//次のステップを実行
			_workingActors.AddRange(_actors);
			_currentStepCount++;
			// The counter is 1-based, so step n is read from index n - 1.
			_currentStep = scenarioPlayer.scenarioScript.steps[_currentStepCount-1];
			_isWaitingPlayStep = true;
			StartCoroutine("CoStepScenario");

		} else if(_isWaitingPlayStep) {
			//Actorに開始を指示してステップを進行
			_isWaitingPlayStep = false;
			// Cuts the delay short; actors are told to play here instead of at the end of
			// CoStepScenario.
			StopCoroutine("CoStepScenario");
			_actors.ForEach(actor=>actor.PlayScenario(_currentStepCount));

		} else {
			//ステップを無理矢理終了させる
			_workingActors.ForEach(actor=>actor.StepScenario());
		}

		return true;
	}
	
	/// <summary>
	/// Updates the UIType bit and, for Location, Name, Text and ButtonSkip, tweens the matching
	/// object between its hidden and shown positions over one second with ease-in-out. Arrow only
	/// changes the bit, which ShowNavigateArrow reads.
	/// </summary>
	void SetUIVisible(UIType type, bool visible) {
		// From the second step on, nothing happens when the bit already matches the request, so an
		// unchanged panel is not re-animated; on the first step every panel animates to its
		// requested state.
		if(_currentStepCount > 1 && visible == ((_visibleUI & type) != 0) && ((_visibleUI & type) == 0) != visible) {
			return;
		}

		if(visible) {
			_visibleUI |= type;
		} else {
			_visibleUI &= ~type;
		}
		Debug.Log("SetUIVisible:"+type + ":" + visible);

		GameObject layer = null;
		Vector3[] posMap = null;
		switch(type) {
		case UIType.ButtonSkip:	layer = _btnSkip.gameObject;			posMap = _buttonSkipPosMap;	break;
		case UIType.Location:	layer = _layer_Location.gameObject;		posMap = _layerLocationPosMap;	break;
		case UIType.Name:		layer = _layer_Name.gameObject;			posMap = _layerNamePosMap;	break;
		case UIType.Text:		layer = _layer_Text.gameObject;			posMap = _layerTextPosMap;	break;
		// Other types, such as Arrow, stop here after their bit has been updated.
		default:
			return;
		}

		// The tween always starts from the opposite state: hiding goes from the shown position to
		// the hidden one, and showing goes the other way.
		int wkindex = visible ? 0 : 1;
		int trueindex = visible ? 1 : 0;

		if(layer != null) {
			var twp = TweenPosition.Begin(layer, 1, posMap[trueindex]);
			twp.method = UITweener.Method.EaseInOut;
			twp.from = posMap[wkindex];
		}
		
	}
	/// <summary>
	/// Each per-type value falls back to visible_ui_all when it is null.
	/// </summary>
	void SetUIVisible(TDScenarioElement.Section_Step step) {
		SetUIVisible(UIType.Text, step.visible_ui_text != null ? step.visible_ui_text : step.visible_ui_all);
		SetUIVisible(UIType.ButtonSkip, step.visible_ui_skip != null ? step.visible_ui_skip : step.visible_ui_all);
		SetUIVisible(UIType.Location, step.visible_ui_location != null ? step.visible_ui_location : step.visible_ui_all);
		SetUIVisible(UIType.Name, step.visible_ui_name != null ? step.visible_ui_name : step.visible_ui_all);
		SetUIVisible(UIType.Arrow, step.visible_ui_arrow != null ? step.visible_ui_arrow : step.visible_ui_all);
	}
	/// <summary>
	/// Only the exact string "true" shows a panel; any other non-null string hides it. A null value
	/// shows the panel on the first step and leaves it unchanged on later steps.
	/// </summary>
	void SetUIVisible(UIType type, string visible) {
		if(visible != null) {
			SetUIVisible(type, (visible == "true") ? true : false);
		} else if(_currentStepCount == 1) {
			SetUIVisible(type, true);
		}
	}
	/// <summary>
	/// Bit flags combined in _visibleUI; All leaves out Arrow.
	/// </summary>
	[System.Flags]
	private enum UIType {
		None = 0,
		Location = 1 << 0,
		Name = 1 << 1,
		Text = 1 << 2,
		ButtonSkip = 1 << 3,
		Arrow = 1 << 4,
		All = Location | Name | Text | ButtonSkip,
	}

	// 指定されたディレイの後、アクターにステップの開始を指示する
	IEnumerator CoStepScenario() {
		CommonDebug.Log("- Co Step Scenario");

		// Visibility is applied before the delay, so panels start moving while the actors are
		// still waiting.
		SetUIVisible(_currentStep);

		// 指定ディレイ
		var duration = scenarioPlayer.scenarioParam.GetTime(_currentStep.delay);
		// The delay string is parsed and multiplied by timeScale; a missing or unparsable delay
		// gives 0, and the actors start in the same frame.
		if(duration > 0f) {
			yield return new WaitForSeconds(duration);
		}

		//Actorに開始を指示してステップを進行
		_isWaitingPlayStep = false;
		// Reached only if StepScenario did not stop this coroutine during the delay; every actor
		// gets the 1-based step number.
		_actors.ForEach(actor=>actor.PlayScenario(_currentStepCount));
	}

	
	public void StartSkipScenario() {
		// Stops any running skip loop first, so at most one runs at a time.
		StopScenarioSkip();
		StartCoroutine("CoSkipScenario");
	}
	public void StopScenarioSkip() {
		StopCoroutine("CoSkipScenario");
	}
	IEnumerator CoSkipScenario() {
		// Calls StepScenario every 0.1 seconds until StopScenarioSkip, whatever StepScenario
		// returns.
		while(true) {
			StepScenario();
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	IEnumerator CoLoad() {
		// Maps each act type to its factory; act types missing from the map create no actor.
		var createDict = new Dictionary<TDScenarioElement.ActType, CreateActor>() {
			{ TDScenarioElement.ActType.Display, CreateActor_Display },
			{ TDScenarioElement.ActType.Stage, CreateActor_Stage },
			{ TDScenarioElement.ActType.Char, CreateActor_Char },
			{ TDScenarioElement.ActType.Text, CreateActor_Text },
			{ TDScenarioElement.ActType.Narration, CreateActor_Narration },
			{ TDScenarioElement.ActType.Bg, CreateActor_Bg },
			{ TDScenarioElement.ActType.Sound, CreateActor_Sound },
			{ TDScenarioElement.ActType.Location, CreateActor_Location },
		};

		foreach(var step in scenarioPlayer.scenarioScript.steps) {
			foreach(var act in step.acts) {
				CreateActor creator;
				if(createDict.TryGetValue(act.actType, out creator)) {
					var actor = creator(act);
					if(actor != null) {
						_actors.Add(actor);
						// Yields a frame after each created actor and after each step, spreading
						// instantiation over frames.
						yield return 0;
					}
				}
			}
			yield return 0;
		}

		CommonDebug.Log("アクターの初期化開始");
		_initializingActors = new List<TDScenarioIActor>(_actors.Count);
		// The list is filled before InitializeScenario is called, so an actor that reports
		// completion during that call is still found and removed.
		_initializingActors.AddRange(_actors);
		_actors.ForEach(actor=>actor.InitializeScenario(scenarioPlayer));
		// OnActorFinishedInitialize sets the list to null when the last actor reports, which ends
		// this wait.
		while(_initializingActors != null) {
			yield return 0;
		}

	}

	/// <summary>
	/// All factories follow one pattern: a fixed or id-based name identifies the actor, and an
	/// existing child with that name under _backStage makes the factory return null, so repeated
	/// acts share one actor. New actors start inactive and parented under _backStage.
	/// </summary>
	TDScenarioIActor CreateActor_Display(TDScenarioElement.IAct act) {
		var actStage = act as TDScenarioElement.Act_Stage;
		var id = "Actor_display";
		if(_backStage.transform.FindChild(id) != null) {
			return null;
		}

		var actor = Instantiate(_prefabActor_Display) as TDScenarioActor_Display;
		actor.gameObject.SetActive(false);
		actor.transform.parent = _backStage.transform;
		actor.name = id;

		return actor;
	}

	TDScenarioIActor CreateActor_Stage(TDScenarioElement.IAct act) {
		var actStage = act as TDScenarioElement.Act_Stage;
		var id = "Actor_stage";
		if(_backStage.transform.FindChild(id) != null) {
			return null;
		}

		var actor = Instantiate(_prefabActor_Stage) as TDScenarioActor_Stage;
		actor.gameObject.SetActive(false);
		actor.transform.parent = _backStage.transform;
		actor.name = id;

		return actor;
	}
	TDScenarioIActor CreateActor_Char(TDScenarioElement.IAct act) {
		var actChar = act as TDScenarioElement.Act_Character;
		if(actChar.characterId == null) {
			return null;
		}
		// One actor per character id, so two acts with the same id share the actor; acts without
		// an id create nothing.
		var id = "Actor_char_" + actChar.characterId;
		if(_backStage.transform.FindChild(id) != null) {
			return null;
		}

		var actor = Instantiate(_prefabActor_Char) as TDScenarioActor_Char;
		actor.gameObject.SetActive(false);
		actor.transform.parent = _backStage.transform;
		actor.name = id;
		actor.characterId = actChar.characterId;

		return actor;
	}
	TDScenarioIActor CreateActor_Text(TDScenarioElement.IAct act) {
		var actText = act as TDScenarioElement.Act_Text;
		if(actText == null) {
			return null;
		}
		var id = "Actor_text";
		if(_backStage.transform.FindChild(id) != null) {
			return null;
		}

		var actor = Instantiate(_prefabActor_Text) as TDScenarioActor_Text;
		actor.gameObject.SetActive(false);
		actor.transform.parent = _backStage.transform;
		actor.name = id;

		return actor;
	}
	TDScenarioIActor CreateActor_Narration(TDScenarioElement.IAct act) {
		var actNarration = act as TDScenarioElement.Act_Narration;
		if(actNarration == null) {
			return null;
		}
		var id = "Actor_Narration";
		if(_backStage.transform.FindChild(id) != null) {
			return null;
		}

		var actor = Instantiate(_prefabActor_Narration) as TDScenarioActor_Narration;
		actor.gameObject.SetActive(false);
		actor.transform.parent = _backStage.transform;
		actor.name = id;

		return actor;
	}
	TDScenarioIActor CreateActor_Bg(TDScenarioElement.IAct act) {
		var actBg = act as TDScenarioElement.Act_Background;
		if(actBg == null) {
			return null;
		}
		var id = "Actor_bg";
		if(_backStage.transform.FindChild(id) != null) {
			return null;
		}

		var actor = Instantiate(_prefabActor_Bg) as TDScenarioActor_Bg;
		actor.gameObject.SetActive(false);
		actor.transform.parent = _backStage.transform;
		actor.name = id;

		return actor;
	}
	TDScenarioIActor CreateActor_Sound(TDScenarioElement.IAct act) {
		var actSnd = act as TDScenarioElement.Act_Sound;
		// A sound act must name exactly one of music or se; both or neither creates no actor.
		if(actSnd == null || (actSnd.music == null && actSnd.se == null) || (actSnd.music != null && actSnd.se != null)) {
			return null;
		}
		// Named by relativeId, so each distinct sound id gets its own actor.
		var id = "Actor_" + actSnd.relativeId;
		if(_backStage.transform.FindChild(id) != null) {
			return null;
		}

		var actor = Instantiate(_prefabActor_Sound) as TDScenarioActor_Sound;
		actor.gameObject.SetActive(false);
		actor.transform.parent = _backStage.transform;
		actor.name = id;
		actor.soundId = actSnd.relativeId;

		return actor;
	}
	TDScenarioIActor CreateActor_Location(TDScenarioElement.IAct act) {
		var id = "Actor_Location";
		if(_backStage.transform.FindChild(id) != null) {
			return null;
		}

		var actor = Instantiate(_prefabActor_Location) as TDScenarioActor_Location;
		actor.gameObject.SetActive(false);
		actor.transform.parent = _backStage.transform;
		actor.name = id;

		return actor;
	}


	/// <summary>
	/// The arrow appears when no actor is working or when every working actor has the Waiting bit
	/// set; a single actor still running keeps it hidden.
	/// </summary>
	void OnActorWaitStep(TDScenarioIActor actor) {
		CommonDebug.Log("Actorから待機指示を受信しました:" + actor.ToString());
		
		bool hasWait = _workingActors.Count==0;
		if(!hasWait) {
			hasWait = true;
			foreach(var wactor in _workingActors) {
				if((wactor.actorState & ActorState.Waiting) == 0) {
					hasWait = false;
					break;
				}
			}
		}

		if(hasWait) {
			//すべてのアクターが待機した
			ShowNavigateArrow();
		}
	}
	void OnActorRequestAppearStage(TDScenarioIActor actor) {
	}
	void OnActorRequestDisappearStage(TDScenarioIActor actor) {
	}
	void OnActorFinishedInitialize(TDScenarioIActor actor) {
		// When the last initializing actor reports, the working list is created and
		// _initializingActors is set to null, which ends the wait loop in CoLoad. A report from an
		// actor not in the list only logs a warning.
		if(_initializingActors.Remove(actor)) {
			if(_initializingActors.Count == 0) {
				_workingActors = new List<TDScenarioIActor>(_actors.Count);
				_initializingActors = null;
				CommonDebug.Log("全アクターの初期化完了");
			}
		} else {
			CommonDebug.LogWarning("初期化済みのActorから初期化完了指示を受信しました:" + actor.ToString());
		}
	}
	void OnActorFinishedStep(TDScenarioIActor actor) {
		// When the last working actor finishes, a step whose progress is "auto" advances at once
		// through StepScenario; otherwise the arrow waits for the player. A report from an actor
		// not in the list only logs a warning.
		if(_workingActors.Remove(actor)) {
			CommonDebug.Log("Actorから終了指示を受信しました:" + actor.ToString());
			
			if(_workingActors.Count == 0) {
				//すべてのアクターが終了した
				if(_currentStep.progress == "auto") {
					StepScenario();
				} else {
					ShowNavigateArrow();
				}
			}
		} else {
			CommonDebug.LogWarning("待機中のActorから終了指示を受信しました:" + actor.ToString());
		}
	}


	// 停止位置表示を表示(全Actarが停止要求した時)
	void ShowNavigateArrow() {
		// Shows at most once until hidden, and only when the current step left the Arrow bit set.
		if(_isShowNavigateArrow || (_visibleUI & UIType.Arrow) == 0) {
			return;
		}
		_isShowNavigateArrow = true;

		_navigateArrow.SetActiveRecursively(true);
		TweenAlpha.Begin(_navigateArrow, 0.25f, 1f);
	}


	// 停止位置表示を非表示
	void HideNavigateArrow() {
		if(!_isShowNavigateArrow) {
			return;
		}
		_isShowNavigateArrow = false;

		_navigateArrow.SetActiveRecursively(true);
		var alphaChildren = _navigateArrow.GetComponent<TweenAlphaChildren>();
		if(alphaChildren == null) {
			alphaChildren = _navigateArrow.AddComponent<TweenAlphaChildren>();
		}
		// The arrow stays active while its children fade from their current alpha to 0 over 0.25
		// seconds, so a half-faded arrow continues from where it is.
		alphaChildren.from = alphaChildren.alpha;
		alphaChildren.to = 0;
		alphaChildren.duration = 0.25f;
		alphaChildren.Reset();
		alphaChildren.Play(true);
	}
}
