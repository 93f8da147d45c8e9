using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

public class TDScenarioScriptParser : MonoBehaviour
{
	// ==================================================================================================================================================
	// Nested

    public enum LoadMode
    {
        ServerAssetBundle,  // サーバーからAssetBundleで取得
        LocalNative,        // ローカルフォルダから取得
        ServerNative,       // サーバーからWWWで取得
        Resources,          // リソースフォルダから取得
    }

	// ==================================================================================================================================================
	// .NET

	/// <summary>
	/// シナリオスクリプト.
	/// </summary>
	public	TDScenarioScript	scenarioScript		{ get; private set; }
	public	TDScenarioDefinition	scenarioDefinition	{ get; private set; }

	// ==================================================================================================================================================
	// Other
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	// Public

	/// <summary>
	/// シナリオファイルのロード処理.
	/// </summary>
	/// <returns>The script.</returns>
	/// <remark>HowTo 2</remark>
	/// <param name="scenarioId">シナリオID.</param>
	public Coroutine Run( int scenarioId, LoadMode loadMode = LoadMode.ServerAssetBundle )
	{
		return	StartCoroutine( CoLoadScript( scenarioId, loadMode ) );
	}
	
	/// <summary>
	/// シナリオファイルのロード処理.
	/// </summary>
	/// <returns>The quest script.</returns>
	/// <remark>HowTo 4</remark>
	/// <param name="stageId">パーティID.</param>
	/// <param name="areaId">ダンジョンID.</param>
	public Coroutine Run( int stageId, int areaId, LoadMode loadMode = LoadMode.ServerAssetBundle )
	{
		return	StartCoroutine( CoLoadScript( stageId, areaId, loadMode ) );
	}
	
	/// <summary>
	/// シナリオファイルのロード
	/// </summary>
	public Coroutine Run( string definition, string script )
	{
		return	StartCoroutine( CoLoadScript( definition, script ) );
	}

	/// <summary>
	/// 文字列からシナリオファイルに使われるXMLのパース.
	/// </summary>
	/// <returns>The decode script.</returns>
	/// <param name="xml">Script.</param>
	public static TDScenarioScript SerializeXML( string xml )
	{
		var serializer      = new XmlSerializer( typeof( TDScenarioScript ) );
		TDScenarioScript	scenario;
		
		using ( MemoryStream	ms = new MemoryStream( Encoding.UTF8.GetBytes( xml ) ) )
		{
			try
			{
				var settings = new XmlReaderSettings();
				settings.XmlResolver = null;
				using ( XmlReader reader = XmlReader.Create( ms, settings ) )
				{
					scenario = serializer.Deserialize( reader ) as TDScenarioScript;
				}
			}
			catch( System.Exception e )
			{
				CommonDebug.LogError( "XMLのパースに失敗しました:" + e );
				scenario	= null;
			}
		}
		
		return	scenario;
	}

	// ==================================================================================================================================================
	// Private
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	
	private object	_parsedResultFile;
	
	private IEnumerator CoLoadScript( string definition, string script )
	{
        Debug.Log("CoLoadScript(string definition, string script)");
        yield return StartCoroutine(CoReadDefinitionFile(definition));

        if (_parsedResultFile == null)
        {
            yield break;
        }
        
        scenarioDefinition = _parsedResultFile as TDScenarioDefinition;
        
        yield return StartCoroutine(CoReadScriptFile(script));
        
        if (_parsedResultFile == null)
        {
            yield break;
        }
        
        scenarioScript = _parsedResultFile as TDScenarioScript;
        
        yield return StartCoroutine(CoBuildScenario(scenarioScript, scenarioDefinition));
        
        if (_parsedResultFile == null)
        {
            yield break;
        }
    }

	private IEnumerator CoLoadScript( int scenarioId, LoadMode loadMode )
    {
        Debug.Log(string.Format("CoLoadScript(int scenarioId, LoadMode loadMode)/{0}_{1}", scenarioId, loadMode));
        // 準備ができるまで待機
        while ( TDApplication.isInitialized == false )
		{
			yield return 0;
		}

        switch (loadMode)
        {
            case LoadMode.ServerAssetBundle:
                yield return StartCoroutine(CoDownloadAsssetScriptFile("scenario_definition"));
                break;
            case LoadMode.ServerNative:
            	yield return StartCoroutine( CoDownloadNativeScriptFile( TDSystemSetting.path_download + "/scenario/scenario_definition.xml" ));
                break;
            case LoadMode.LocalNative:
                yield return StartCoroutine(CoDownloadNativeScriptFile("file:///" + Application.streamingAssetsPath + "/scenario/scenario_definition.xml"));
                break;
        }

        if ( _parsedResultFile == null )
        {
            yield break;
        }

        // シナリオ定義ファイル

		yield return StartCoroutine( CoReadDefinitionFile( _parsedResultFile as string ) );

        if ( _parsedResultFile == null  )
        {
            yield break;
        }

		scenarioDefinition = _parsedResultFile as TDScenarioDefinition;

        switch (loadMode)
        {
            case LoadMode.ServerAssetBundle:
                yield return StartCoroutine(CoDownloadAsssetScriptFile(TDAssetName.GetScenarioScript(scenarioId)));
                break;
            case LoadMode.ServerNative:
                yield return StartCoroutine(CoDownloadNativeScriptFile(TDSystemSetting.path_download + "/scenario/" + string.Format("scenario_{0:D5}.xml", scenarioId)));
                break;
            case LoadMode.LocalNative:
                yield return StartCoroutine(CoDownloadNativeScriptFile("file:///" + Application.streamingAssetsPath + "/scenario/" + string.Format("scenario_{0:D5}.xml", scenarioId)));
                break;
        }

        if (_parsedResultFile == null)
        {
            yield break;
        }

        yield return StartCoroutine(CoReadScriptFile(_parsedResultFile as string));

        if (_parsedResultFile == null)
        {
            yield break;
        }

        scenarioScript = _parsedResultFile as TDScenarioScript;

		yield return StartCoroutine( CoBuildScenario( scenarioScript, scenarioDefinition ) );

        if (_parsedResultFile == null)
        {
            yield break;
        }
    }
	
	private IEnumerator CoLoadScript( int stageId, int areaId, LoadMode loadMode )
    {
        Debug.Log("CoLoadScript(int stageId, int areaId, LoadMode loadMode)");
        // 準備ができるまで待機
        while ( TDApplication.isInitialized == false )
		{
			yield return 0;
		}

        // シナリオ定義ファイル

        switch (loadMode)
        {
            case LoadMode.ServerAssetBundle:
                yield return StartCoroutine(CoDownloadAsssetScriptFile("scenario_definition"));
                break;
            case LoadMode.ServerNative:
            	yield return StartCoroutine( CoDownloadNativeScriptFile( TDSystemSetting.path_download + "/scenario/scenario_definition.xml" ));
                break;
            case LoadMode.LocalNative:
                yield return StartCoroutine(CoDownloadNativeScriptFile("file:///" + Application.streamingAssetsPath + "/scenario/scenario_definition.xml"));
                break;
        }

        if ( _parsedResultFile == null )
        {
            yield break;
        }

		yield return StartCoroutine( CoReadDefinitionFile( _parsedResultFile as string ) );

        if ( _parsedResultFile == null  )
        {
            yield break;
        }

		scenarioDefinition = _parsedResultFile as TDScenarioDefinition;

        switch (loadMode)
        {
            case LoadMode.ServerAssetBundle:
                yield return StartCoroutine(CoDownloadAsssetScriptFile(TDAssetName.GetQuestScenarioScript(stageId, areaId)));
                break;
            case LoadMode.ServerNative:
                yield return StartCoroutine( CoDownloadNativeScriptFile(
                    TDSystemSetting.path_download + "/scenario/" + string.Format("AreaScenario_{0:D4}_{1:D4}.xml", stageId, areaId)));
                break;
            case LoadMode.LocalNative:
                yield return StartCoroutine(CoDownloadNativeScriptFile("file:///" + Application.streamingAssetsPath + "/scenario/" + string.Format("AreaScenario_{0:D4}_{1:D4}.xml", stageId, areaId)));
                break;
        }

        if ( _parsedResultFile == null )
        {
            yield break;
        }

		yield return StartCoroutine( CoReadScriptFile( _parsedResultFile as string ) );

        if ( _parsedResultFile == null  )
        {
            yield break;
        }

		scenarioScript = _parsedResultFile as TDScenarioScript;

		yield return StartCoroutine( CoBuildScenario( scenarioScript, scenarioDefinition ) );

        if ( _parsedResultFile == null  )
        {
            yield break;
        }
	}

    /// <summary>
    /// スクリプトテキストファイルのダウンロード.
    /// </summary>
    /// <returns></returns>
    /// <param name="name">アセットバンドル名.</param>
    private IEnumerator CoDownloadAsssetScriptFile(string name)
    {
        _parsedResultFile = null;

        var isLoading = true;
        TextAsset loadedTextAsset = null;
        var handler = new AssetBundleLoader.LoadAssetHandler(delegate(UnityEngine.Object assetBundle, object data)
        {
            loadedTextAsset = assetBundle as TextAsset;
            isLoading = false;
        });
        AssetBundleLoader.instance.LoadAsset(name, handler, null, null, null, true, true);

        while (isLoading)
        {
            yield return 0;
        }

        if (loadedTextAsset != null)
        {
            _parsedResultFile = loadedTextAsset.text;
        }
    }

    /// <summary>
    /// スクリプトのダウンロード WWW.
    /// </summary>
    /// <returns>The native script file.</returns>
    /// <param name="path">Path.</param>
    private IEnumerator CoDownloadNativeScriptFile( string path )
    {
        CommonDebug.Log( "シナリオスクリプトのダウンロードを開始します:" + path );
        
		WWW	www	= null;

		try
		{
			www	= new WWW( path );
		}
		catch( System.Exception e )
		{
			CommonDebug.Log( "シナリオスクリプトのダウンロードに失敗しました:" + e );
			yield break;
		}

		if( www. isDone == false )
		{
			yield return www;
		}

		if( www.error == null )
		{
			_parsedResultFile	= www.text;
		}
		else
		{
			CommonDebug.Log( "シナリオスクリプトのダウンロードに失敗しました:" + www.error );
			_parsedResultFile	= null;
		}
    }
    
	/// <summary>
	/// スクリプトのデコード.
	/// </summary>
	/// <returns>The decode script file.</returns>
	/// <param name="encodedScript">Encoded script.</param>
	private IEnumerator CoDecodeScriptFile( string encodedScript )
	{
        // 強制的にコルーチンらしく動作させる
        yield return 0;

		// デコード処理
		var	decodedScript	= TDFileUtility.Decode( encodedScript, null );

		_parsedResultFile = decodedScript != null ? decodedScript : null;
	}
	
	private IEnumerator CoReadDefinitionFile( string definitionXML )
	{
		CommonDebug.Log( string.Format("シナリオ定義の変換を開始します") );

		_parsedResultFile = TDFileUtility.SerializeXML<TDScenarioDefinition>( definitionXML );

		if( _parsedResultFile == null )
		{
			CommonDebug.LogError( string.Format("シナリオ定義の変換に失敗しました") );
		}
		yield break;
	}

	/// <summary>
	/// XMLファイルをパースし、C#の構造体に変換する.
	/// </summary>
	/// <returns>The read script file.</returns>
	private IEnumerator CoReadScriptFile( string scriptXML )
	{
		CommonDebug.Log( string.Format("シナリオスクリプトの変換を開始します") );

		_parsedResultFile = SerializeXML( scriptXML );
		if( _parsedResultFile == null )
		{
			CommonDebug.LogError( string.Format("シナリオスクリプトの変換に失敗しました") );
		}
		yield break;
	}

	/// <summary>
	/// シナリオのビルド処理を行う.
	/// </summary>
	private IEnumerator CoBuildScenario( TDScenarioScript scenario, TDScenarioDefinition definition )
	{
        if (scenario == null || scenario.steps == null)
        {
            yield break;
        }

		CommonDebug.Log( "シナリオデータのビルドを開始します" );
		
       int commandCount = 0; 

		foreach( var step in scenario.steps )
		{
			step.Build( definition );

            commandCount += step.actsCount;

			if( commandCount > 1000 )
			{
				yield return 0;
			}
		}
		
		CommonDebug.Log( "シナリオデータのビルドが完了しました" );
	}

	private IEnumerator CoOutputScenarioLog( TDScenarioScript scenario )
	{
		CommonDebug.Log( "> シナリオデータの内容 -----------------------------------------------------" );

		CommonDebug.Log( "> チャプター:" + scenario.chapter + ", シナリオステップ数:" + scenario.steps.Length );
	
		int	stepCount	= 0;
        foreach( var step in scenario.steps )
        {		
			CommonDebug.Log( ">> ステップ:" + (stepCount+1) + ", コマンド数:" + step.actsCount );

			foreach( var cmd in step.acts )
			{
				CommonDebug.Log( " >>> " + cmd );
			}

			yield return 0;
			
			stepCount++;
		}

		CommonDebug.Log( "< シナリオデータの内容 -----------------------------------------------------" );
	}



}
