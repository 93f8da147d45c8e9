/*
 * Runs the tutorial battle scene from loading screen to result screen and exposes its inspector
 * references to the other battle components. Awake fetches the formation manager from the same
 * GameObject. OnStartScene adds the loading scene, hides the header, footer and navigation
 * character, and waits for application initialization and scene animations. It then starts CoPlay,
 * which runs each phase in a fixed order: build formation resources, remove the loading scene,
 * switch BGM, play the formation, build war resources from the formation's protocol service, play
 * the war, then build the result parameters and change scene.
 */
using System.Collections;
using UnityEngine;

public class Tutorial_DominionBattle_Player : MonoBehaviour
{
	// ------------------------------------------------------------------
	// インスペクタ設定フィールド
	// ------------------------------------------------------------------

	// デバッグ起動
	[SerializeField]
	private bool _isDebug;

	// ステージ用カメラ
	[SerializeField]
	private Camera _stageCamera;

	// 戦場リソース
	[SerializeField]
	private Tutorial_DominionBattle_Resource _resource;

	// ステージアンカー
	[SerializeField]
	private GameObject _stageAnchor;

	// UIアンカー
	[SerializeField]
	private GameObject _uiAnchor;

	// ステージユニットレイヤー
	[SerializeField]
	private GameObject _stageUnitLayer;

	// ステージルートパネル
	[SerializeField]
	private GameObject _stageRootPanel;

	// Effect
	[SerializeField]
	private BattleEffect _effect;

	// 背景オブジェクト
	[SerializeField]
	private GameObject _backGround;

	// 戻るボタン
	[SerializeField]
	private UIButton _btnBack;

	// 編成用盤面
	[SerializeField]
	private Tutorial_DominionBattle_Grid _allyGrid;

	// 編成用盤面
	[SerializeField]
	private Tutorial_DominionBattle_Grid _enemyGrid;

	// 自召喚師
	[SerializeField]
	private Tutorial_DominionBattle_Summoner _allySummoner;

	// 敵召喚師
	[SerializeField]
	private Tutorial_DominionBattle_Summoner _enemySummoner;

	// ナビ矢印
	[SerializeField]
	private NaviArrow _naviArrow;

	// ナビメッセージ
	[SerializeField]
	private NaviMessage _naviMessage;


	// ------------------------------------------------------------------
	// プロパティ
	// ------------------------------------------------------------------

	public bool isDebug
	{
		get { return this._isDebug; }
	}

	/// ステージ用カメラ
	public Camera stageCamera
	{
		get { return this._stageCamera; }
	}

	/// 戦場リソース
	public Tutorial_DominionBattle_Resource resource
	{
		get { return this._resource; }
	}

	/// 戦場常駐オブジェクト
	public GameObject stageAnchor
	{
		get { return this._stageAnchor; }
	}

	/// UIオブジェクト
	public GameObject uiAnchor
	{
		get { return this._uiAnchor; }
	}

	/// ステージのユニットレイヤー
	public GameObject stageUnitLayer
	{
		get { return this._stageUnitLayer; }
	}

	/// ステージのルートノード
	public GameObject stageRootPanel
	{
		get { return this._stageRootPanel; }
	}

	/// エフェクト
	public BattleEffect effect
	{
		get { return this._effect; }
	}

	/// 背景
	public GameObject backGround
	{
		get { return this._backGround; }
	}

	/// 編成マネージャ参照
	public Tutorial_DominionBattle_FormationManager formation
	{
		// Set in Awake from a component on this same GameObject; CoPlay dereferences it without a
		// null check, so that component must be present.
		get;
		private set;
	}

	/// 編成用盤面
	public Tutorial_DominionBattle_Grid allyGrid
	{
		get { return this._allyGrid; }
	}

	/// 編成用盤面
	public Tutorial_DominionBattle_Grid enemyGrid
	{
		get { return this._enemyGrid; }
	}

	/// 自召喚師
	public Tutorial_DominionBattle_Summoner allySummoner
	{
		get { return this._allySummoner; }
	}

	/// 敵召喚師
	public Tutorial_DominionBattle_Summoner enemySummoner
	{
		get { return this._enemySummoner; }
	}

	/// ナビ矢印
	public NaviArrow naviArrow
	{
		get { return this._naviArrow; }
	}

	/// ナビメッセージ
	public NaviMessage naviMessage
	{
		get { return this._naviMessage; }
	}


	// ------------------------------------------------------------------
	// ライフサイクルイベント処理
	// ------------------------------------------------------------------
	/// 初期化
	private void Awake()
	{
		// Awake overwrites whatever the inspector holds, so isDebug reads false after Awake and
		// the resource class's debug branches stay off.
		this._isDebug = false;
		// The back button starts disabled, and nothing in this class enables it again.
		this._btnBack.isEnabled = false;

		// 編成マネージャ参照
		this.formation = this.gameObject.GetComponent<Tutorial_DominionBattle_FormationManager>();
	}

	/// シーン開始通知
	private IEnumerator OnStartScene()
	{
		// ローディングシーン追加
		yield return TDSceneManager.instance.AddScene(TDSceneId.S011_Loading, new LoadingBootParam(LoadingTarget.Dominion, true));
		TDSceneManager.instance.HideBackground();
		// Input blocking is released here so the loading scene stays interactive while
		// initialization continues.
		TDSceneManager.instance.BlockControl(false);

		// The quest manager and camera setup below must not run before the application has
		// finished initializing.
		while (!TDApplication.isInitialized)
		{
			yield return 0;
		}

		// カメラ制御不可能
		TDQuestManager.instance.CameraDeactive();

		// 透過レンダリング設定
		this._stageCamera.transparencySortMode = TransparencySortMode.Orthographic;

		// UIを非表示化
		TDSceneManager.instance.HideFooter();
		TDSceneManager.instance.HideHeader();

		// ナビゲーションキャラクターを非表示化
		if (NaviCharacter.main != null)
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}

		// アニメーションの終了待ち
		while (TDSceneManager.instance.isPlayingAnimation)
		{
			yield return 0;
		}

		while (!TDApplication.isInitialized)
		{
			yield return 0;
		}

		// Started by name, so StopCoroutine("CoPlay") can stop it; renaming CoPlay breaks this
		// call without a compile error.
		this.StartCoroutine("CoPlay");
	}

	/// シーンのコルーチン処理
	private IEnumerator CoPlay()
	{
		// フォーメーション中　初期化完了まで処理しない
		CommonDebug.Log("編成中用リソースの初期化開始");
		// The formation resources must be fully built before the loading scene is removed, because
		// the formation phase uses the units and UI cards created here.
		yield return this._resource.BuildDominionFormationResource();
		CommonDebug.Log("編成中用リソースの初期化完了");

		yield return 0;

		// インジケーター用オブジェクト
		TDSceneManager.instance.indicator.HideIndicator();
		// Waits for the loading voice with a 15 second limit, then a 0.5 second fade, and only
		// then removes the loading scene.
		yield return TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>(TDSceneId.S011_Loading).WaitForVoice(15.0f, true);
		yield return TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>(TDSceneId.S011_Loading).WaitForFade(true, 0.5f);

		TDSceneManager.instance.RemoveScene(TDSceneId.S011_Loading);

		// サウンド初期化
		try
		{
			TDSoundManager.Instance.StopBGM(true, 2.0f);

			CommonDebug.Log("編成開始");
			TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_DominionBattle, true, 3.0f);
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.Message);
			if (Debug.isDebugBuild)
			{
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "[調試時訊息]\n意外的錯誤\n" + e.Message, "錯誤", false);
			}
		}

		// フォーメーション
		yield return this.formation.PlayFormation();
		CommonDebug.Log("編成完了");

		yield return 0;

		// 戦場用リソース初期化
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.Center, IndicatorProgressType.Percentage, false, false);
		CommonDebug.Log("戦場用リソースの初期化開始");
		// The formation manager's protocol service carries the server response, which the resource
		// object caches here for the result screen.
		yield return this._resource.BuildDominionWarResouce(this.formation.protocolService);
		CommonDebug.Log("戦場用リソースの初期化完了");
		TDSceneManager.instance.indicator.HideIndicator();

		yield return 0;

		// バトル
		CommonDebug.Log("バトル開始");
		// The war manager has to be a component on this same GameObject; it is looked up each time
		// rather than cached.
		Tutorial_DominionBattle_WarManager warManager = this.gameObject.GetComponent<Tutorial_DominionBattle_WarManager>();
		yield return warManager.PlayWar();
		CommonDebug.Log("バトル終了");

		// 結果画面
		CommonDebug.Log("結果データの初期化開始");
		// Reads the response cached by BuildDominionWarResouce, so this must run after the war
		// resource build.
		DominionBattleResultBootParam bootParam = this._resource.BuildDominionResultResouce();
		CommonDebug.Log("結果データの初期化完了");

		CommonDebug.Log("バトル結果画面の表示");
		// Brings back the background hidden when the scene started, before handing the result
		// parameters to the result scene.
		TDSceneManager.instance.ShowBackground();
		TDSceneManager.instance.ChangeScene(TDSceneId.S4061_Tutorial_DominionBattleResult, bootParam);
	}
}
