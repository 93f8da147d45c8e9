using System.Collections;
using UnityEngine;

/// <summary>
/// シナリオプレイヤークラス.
/// </summary>
public class TDScenarioPlayer : MonoBehaviour
{
	/// <summary>
	/// シナリオの再生状態.
	/// </summary>
	public enum Status
	{
		
		None,		//プレイヤーの生成前.
		Loading,	//シナリオのロード中.
		Waiting,	//ロード済み.
		Playing,	//プレイ中.
		Skipping,	//スキップ中.
		Finished,	//終了していい状態(コールバック時用).
	}

	// ==================================================================================================================================================
	// Nested
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	// field

	[SerializeField]
	private	TDScenarioScriptParser.LoadMode	_scenarioLoadMode;
	[SerializeField]
	private bool	_isLoadFromCashe;

	[SerializeField]
	public float	stageWidth	= 960f;
	[SerializeField]
	public float	stageHeight	= 520f;

	// ==================================================================================================================================================
	// .NET
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	// property

	/// <summary>
	/// シナリオ用のデータコンテナ リソース管理を行う.
	/// </summary>
	public TDScenarioResource	scenarioResouce		{ get; private set; }

	/// <summary>
	/// シナリオスクリプト(シナリオ本編).
	/// </summary>
	public TDScenarioScript		scenarioScript		{ get; private set; }

	/// <summary>
	/// シナリオパラメータ.
	/// </summary>
	public TDScenarioParam		scenarioParam		{ get; private set; }

	/// <summary>
	/// シナリオマネージャー.
	/// </summary>
	public TDScenarioManager	scenarioManager		{ get; private set; }

	/// <summary>
	/// シナリオ定義.
	/// </summary>
	public TDScenarioDefinition	scenarioDefinition	{ get; private set; }

	public float stageLeft
	{
		get{ return -stageWidth * 0.5f; }
	}
	public float stageRight
	{
		get{ return +stageWidth * 0.5f; }
	}
	public float stageBottom
	{
		get{ return -stageHeight * 0.5f; }
	}
	public float stageTop
	{
		get{ return +stageHeight * 0.5f; }
	}

	/// <summary>
	/// 状態.
	/// </summary>
	public Status	status	{ get; private set; }

	// ==================================================================================================================================================
	// MonoBehaviour

	void Awake()
	{
		status	= Status.None;
		_scenarioLoadMode = TDScenarioScriptParser.LoadMode.ServerAssetBundle;
	}

	// ==================================================================================================================================================
	// Other
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	// public
	// --------------------------------------------------------------------------------------------------------------------------------------------------

	// delegate

	/// <summary>
	/// シナリオイベント用コールバック.
	/// </summary>
	public delegate void ScenarioEvent( TDScenarioPlayer player );

	// --------------------------------------------------------------------------------------------------------------------------------------------------
	// method

	/// <summary>
	/// シナリオの読み込み.
	/// </summary>
	/// <remarks>HowTo 2参照.</remarks>
	/// <param name="scenarioId"></param>
	public Coroutine LoadScenario( int scenarioId )
	{
		return StartCoroutine( CoLoadScenario( scenarioId ) );
	}

	/// <summary>
	/// シナリオの読み込み.
	/// </summary>
	/// <remarks>HowTo 3参照.</remarks>
	/// <param name="definition"></param>
	/// <param name="script"></param>
	public Coroutine LoadScenario( string definition, string script )
	{
		return StartCoroutine( CoLoadScenario( definition, script ) );
	}

	/// <summary>
	/// クエストシナリオの読み込み.
	/// </summary>
	/// <remarks>HowTo 4参照.</remarks>
	/// <param name="stageId"></param>
	/// <param name="areaId"></param>
	public Coroutine LoadScenario( int stageId, int areaId )
	{
		return StartCoroutine( CoLoadScenario( stageId, areaId ) );
	}
	


	/// <summary>
	/// シナリオのロード処理.
	/// </summary>
	/// <param name="definition"></param>
	/// <param name="script"></param>
	/// <returns></returns>
	private IEnumerator CoLoadScenario( string definition, string script )
	{
		status = Status.None;

		CommonDebug.Log( "シナリオの初期化を開始します" );
		
		CommonDebug.Log( "> シナリオのパース開始" );

		var parser	= gameObject.AddComponent< TDScenarioScriptParser >();
		yield return parser.Run( definition, script );
		scenarioScript		= parser.scenarioScript;
		scenarioDefinition	= parser.scenarioDefinition;
		
		Destroy( parser );

		CommonDebug.Log( "> シナリオのパース完了" );

		scenarioParam = new TDScenarioParam( this, scenarioScript, scenarioDefinition );
		
		CommonDebug.Log( "> シナリオリソースの初期化開始" );

		scenarioResouce	= gameObject.GetComponent< TDScenarioResource >();
		yield	return scenarioResouce.Load( scenarioScript, scenarioDefinition );

		CommonDebug.Log( "> シナリオリソースの初期化完了" );
		
		CommonDebug.Log( "> シナリオマネージャーの初期化開始" );
		
		scenarioManager	= GetComponent< TDScenarioManager >();
		yield return scenarioManager.Load( this );
		
		CommonDebug.Log( "> シナリオマネージャーの初期化完了" );

		CommonDebug.Log( "シナリオの初期化が完了しました" );
		
		status = Status.Waiting;
	}

	/// <summary>
	/// シナリオのロード処理.
	/// </summary>
	/// <param name="scenarioId"></param>
	/// <returns></returns>
	private IEnumerator CoLoadScenario( int scenarioId )
	{
		CommonDebug.Log( "シナリオの初期化を開始します" );
		
		CommonDebug.Log( "> シナリオのパース開始" );
		
		var parser	= gameObject.AddComponent< TDScenarioScriptParser >();
		yield return parser.Run( scenarioId, _scenarioLoadMode );
		scenarioScript		= parser.scenarioScript;
		scenarioDefinition	= parser.scenarioDefinition;
		
		Destroy( parser );
		
		CommonDebug.Log( "> シナリオのパース完了" );
		
		scenarioParam = new TDScenarioParam( this, scenarioScript, scenarioDefinition );
		
		CommonDebug.Log( "> シナリオリソースの初期化開始" );
		
		scenarioResouce	= gameObject.GetComponent< TDScenarioResource >();
		yield	return scenarioResouce.Load( scenarioScript, scenarioDefinition );
		
		CommonDebug.Log( "> シナリオリソースの初期化完了" );
		
		CommonDebug.Log( "> シナリオマネージャーの初期化開始" );
		
		scenarioManager	= GetComponent< TDScenarioManager >();
		yield return scenarioManager.Load( this );
		
		CommonDebug.Log( "> シナリオマネージャーの初期化完了" );
		
		CommonDebug.Log( "シナリオの初期化が完了しました" );
		
		status = Status.Waiting;
	}

	/// <summary>
	/// クエストシナリオのロード処理.
	/// </summary>
	/// <param name="stageId"></param>
	/// <param name="areaId"></param>
	/// <returns></returns>
	private IEnumerator CoLoadScenario( int stageId, int areaId )
	{
		CommonDebug.Log( "シナリオの初期化を開始します" );
		
		CommonDebug.Log( "> シナリオのパース開始" );
		
		var parser	= gameObject.AddComponent< TDScenarioScriptParser >();
		yield return parser.Run( stageId, areaId, _scenarioLoadMode );
		scenarioScript		= parser.scenarioScript;
		scenarioDefinition	= parser.scenarioDefinition;
		
		Destroy( parser );
		
		CommonDebug.Log( "> シナリオのパース完了" );
		
		scenarioParam = new TDScenarioParam( this, scenarioScript, scenarioDefinition );
		
		CommonDebug.Log( "> シナリオリソースの初期化開始" );
		
		scenarioResouce	= gameObject.GetComponent< TDScenarioResource >();
		yield	return scenarioResouce.Load( scenarioScript, scenarioDefinition );
		
		CommonDebug.Log( "> シナリオリソースの初期化完了" );
		
		CommonDebug.Log( "> シナリオマネージャーの初期化開始" );
		
		scenarioManager	= GetComponent< TDScenarioManager >();
		yield return scenarioManager.Load( this );
		
		CommonDebug.Log( "> シナリオマネージャーの初期化完了" );
		
		CommonDebug.Log( "シナリオの初期化が完了しました" );
		
		status = Status.Waiting;
	}
	
	/// <summary>
	/// シナリオを再生する.
	/// </summary>
	public void PlayScenario()
	{
		if( status != Status.Waiting )
			return;

		CommonDebug.Log( "シナリオを起動します" );
		
		status = Status.Playing;
		
		scenarioManager.PlayScenario();
		StartCoroutine( "CoCheckState" );
	}
	
	// ==================================================================================================================================================
	// private
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	
	/// <summary>
	/// おわったらコールバックを呼ぶ.
	/// </summary>
	/// <returns>The check state.</returns>
	private IEnumerator CoCheckState()
	{
		while( !scenarioManager.isFinished )
		{
			yield return 0;
		}
		
		if( status != Status.Finished )
		{
			scenarioManager.StopScenarioSkip();
			status = Status.Finished;
			
			if( onScenarioFinished != null )
			{
				onScenarioFinished( this );
			}
		}
	}

	/// <summary>
	/// シナリオが終了したら送られて来るイベント.
	/// </summary>
	public event ScenarioEvent	onScenarioFinished;
	
	private void OnTapPlayer()
	{
		if( scenarioManager == null )
			return;

		if( status == Status.Playing )
		{
			scenarioManager.StepScenario();
		}
	}
	
	private void OnTapButtonSkip()
	{
		if( status == Status.Playing )
		{
			scenarioManager.StartSkipScenario();
			status = Status.Skipping;
		}
		else if( status == Status.Skipping )
		{
			scenarioManager.StopScenarioSkip();
			status = Status.Playing;
		}
	}
}
