/*
 * Holds the battle scene's references and runs the whole dominion battle sequence. OnStartScene
 * adds the loading scene, waits for application setup and scene animations, hides the regular UI
 * and then starts CoPlay. CoPlay builds the formation resources, removes the loading scene,
 * switches the music, and waits on formation.PlayFormation. It then builds the war resources from
 * formation.protocolService, waits on DominionBattleWarManager.PlayWar, and finally opens the
 * result scene with the result parameters. Both the formation manager and the war manager are
 * fetched from this same GameObject.
 */
using UnityEngine;

public class DominionBattlePlayer : MonoBehaviour
{
	[SerializeField]
	bool _isDebug;

	public bool isDebug
	{
		get
		{
			return _isDebug;
		}
	}

	[SerializeField]
	UnityEngine.Camera _stageCamera;

	public UnityEngine.Camera stageCamera
	{
		get
		{
			return _stageCamera;
		}
	}

	[SerializeField]
	DominionBattleResource _resource;

	public DominionBattleResource resource
	{
		get
		{
			return _resource;
		}
	}

	[SerializeField]
	UnityEngine.GameObject _stageAnchor;

	public UnityEngine.GameObject stageAnchor
	{
		get
		{
			return _stageAnchor;
		}
	}
	
	[SerializeField]
	UnityEngine.GameObject _uiAnchor;

	public UnityEngine.GameObject uiAnchor
	{
		get
		{
			return _uiAnchor;
		}
	}

	[SerializeField]
	UnityEngine.GameObject _stageUnitLayer;

	public UnityEngine.GameObject stageUnitLayer
	{
		get
		{
			return _stageUnitLayer;
		}
	}
	
	[SerializeField]
	UnityEngine.GameObject _stageRootPanel;

	public UnityEngine.GameObject stageRootPanel
	{
		get
		{
			return _stageRootPanel;
		}
	}

	[SerializeField]
	BattleEffect _effect;

	public BattleEffect effect
	{
		get
		{
			return _effect;
		}
	}

	[SerializeField]
	UnityEngine.GameObject _backGround;

	public UnityEngine.GameObject backGround
	{
		get
		{
			return _backGround;
		}
	}

	public DominionBattleFormationManager formation { get; private set; }

	void Awake()
	{
		// Awake overwrites the serialized flag with false, so an inspector value does not carry
		// into play.
		_isDebug = false;
		// GetComponent gives null when the formation manager is missing, and CoPlay would then
		// fail at PlayFormation.
		formation = gameObject.GetComponent<DominionBattleFormationManager>();
	}

	[SerializeField]
	DominionBattleGrid _allyGrid;

	public DominionBattleGrid allyGrid
	{
		get
		{
			return _allyGrid;
		}
	}
	
	[SerializeField]
	DominionBattleGrid _enemyGrid;

	public DominionBattleGrid enemyGrid
	{
		get
		{
			return _enemyGrid;
		}
	}

	[SerializeField]
	DominionBattleSummoner _allySummoner;
	public DominionBattleSummoner allySummoner
	{
		get
		{
			return _allySummoner;
		}
	}

	[SerializeField]
	DominionBattleSummoner _enemySummoner;
	public DominionBattleSummoner enemySummoner
	{
		get
		{
			return _enemySummoner;
		}
	}
	
	/// <summary>
	/// シーン遷移開始
	/// </summary>
	/// <returns></returns>
	System.Collections.IEnumerator OnStartScene()
	{
		// The loading scene is added first, so it covers the preparation below.
		yield return TDSceneManager.instance.AddScene(TDSceneId.S011_Loading, new LoadingBootParam(LoadingTarget.Dominion, true));

		//BlockControlを外す
		TDSceneManager.instance.BlockControl(false);

		// ダウンロード処理の終了待ち時間
		while (!TDApplication.isInitialized)
		{
			yield return null;
		}

		// クエストマップは表示させない
		TDQuestManager.instance.CameraDeactive();
		
		// 透過オブジェクトも深度を有効にしている都合上、ここでも有効にしておかないと不測の事態が起こる（予期しない結果になる）事があるため指定する
		_stageCamera.transparencySortMode = UnityEngine.TransparencySortMode.Orthographic;

		// UIは非表示
		TDSceneManager.instance.HideBackground();
		TDSceneManager.instance.HideFooter();
		TDSceneManager.instance.HideHeader();
		
		if (NaviCharacter.main != null)
		{
			// ナビキャラも非表示
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None);
		}

		// This waits for the scene manager's animations to end before the application check and
		// CoPlay.
		while (TDSceneManager.instance.isPlayingAnimation)
		{
			yield return null;
		}
		
		while (!TDApplication.isInitialized)
		{
			yield return null;
		}

		// CoPlay is started by name as a separate coroutine, so OnStartScene ends here.
		StartCoroutine("CoPlay");
	}

	System.Collections.IEnumerator CoPlay()
	{
		// フォーメーション用のResouceの初期化
		CommonDebug.Log("編成中用リソースの初期化開始");
		// The formation resources must be ready before the loading scene is removed and before
		// PlayFormation uses them.
		yield return _resource.BuildDominionFormationResource();
		CommonDebug.Log("編成中用リソースの初期化完了");
		yield return null;
		
		// 更にロードバック解除
		TDSceneManager.instance.indicator.HideIndicator();

		// The loading scene's voice wait and its 0.5 s fade both finish before the scene is
		// removed.
		yield return TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>(TDSceneId.S011_Loading).WaitForVoice(15, true);

		yield return TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>(TDSceneId.S011_Loading).WaitForFade(true, 0.5f);

		TDSceneManager.instance.RemoveScene(TDSceneId.S011_Loading);

		// A music failure is only logged, and shown as a dialog in debug builds, so the battle
		// sequence continues.
		try
		{
			TDSoundManager.Instance.StopBGM(true, 2);
			CommonDebug.Log("編成開始");
			TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_DominionBattle, true, 3);
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogError(e.Message);

			if (UnityEngine.Debug.isDebugBuild)
			{
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "[デバッグビルド時メッセージ]\n予期せぬエラー\n" + e.Message, "錯誤", false);
			}
		}

		// This waits until the formation manager has stored a battle response.
		yield return formation.PlayFormation();

		CommonDebug.Log("編成完了");
		yield return null;

		//ロードバック処理
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading);

		// 戦場用のResouceの初期化
		CommonDebug.Log("戦場用リソースの初期化開始");

		// The war resources are built from the stored formation protocol, so this step needs a
		// completed formation.
		yield return _resource.BuildDominionWarResouce(formation.protocolService);
		CommonDebug.Log("戦場用リソースの初期化完了");
		
		//ロードバック解除
		TDSceneManager.instance.indicator.HideIndicator();
		yield return null;

		CommonDebug.Log("バトル開始");
		var warManager = gameObject.GetComponent<DominionBattleWarManager>();
		yield return warManager.PlayWar();
		CommonDebug.Log("バトル終了");

		CommonDebug.Log("結果データの初期化開始");
		// The result parameters are built after the war ends and are passed straight to the result
		// scene.
		DominionBattleResultBootParam bootParam = _resource.BuildDominionResultResouce();
		CommonDebug.Log("結果データの初期化完了");

		CommonDebug.Log("バトル結果画面の表示");
		TDSceneManager.instance.ChangeScene(TDSceneId.S202_DominionBattleResult, bootParam);
	}
}
