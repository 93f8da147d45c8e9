using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// シナリオのリソースコンテナとロード管理を行うコンポーネント.
/// </summary>
public class TDScenarioResource : MonoBehaviour
{
	/// <summary>
	/// アセットのロードカウンター.
	/// </summary>
	private int _assetsLoadCounter;

	/// <summary>
	/// ルート.
	/// </summary>
	[SerializeField]
	private GameObject	_resourceContainer;

    [SerializeField]
    private bool        _autoReleaseResource = true;

    [SerializeField]
    private bool        _loadFromCashe = true;

    private List<AssetBundle>   _assetBundles = new List<AssetBundle>();

	// ==================================================================================================================================================
	// CShrap
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	
	/// <summary>
	/// フィールド用.
	/// </summary>
	public TDScenarioResouceContainer.Char	resouceChar	{ get; private set; }

	/// <summary>
	/// 背景用.
	/// </summary>
	public TDScenarioResouceContainer.Bg	resouceBg	{ get; private set; }

	/// <summary>
	/// サウンド用.
	/// </summary>
	public TDScenarioResouceContainer.Sound	resouceSound{ get; private set; }
	
	public GameObject	resourceContainer
	{
		get{ return _resourceContainer; }
	}

	private TDScenarioDefinition	_definition;
	
	/// <summary>
	/// 読み込みを開始. 
	/// </summary>
	/// <returns>The load.</returns>
	/// <param name="scenario">Scenario.</param>
	public Coroutine Load( TDScenarioScript scenario, TDScenarioDefinition definition )
	{
		Unload();
		_definition = definition;
		return StartCoroutine( CoLoad( scenario ) );
	}

	/// <summary>
	/// アンロード処理.
	/// </summary>
	public void Unload()
	{
		// 生成したオブジェクトをとりあえずDestroyしてしまう
		if( _resourceContainer != null )
		{
			for( int i = _resourceContainer.transform.childCount - 1; i >= 0; i-- )
			{
				Destroy( _resourceContainer.transform.GetChild( i ).gameObject );
			}
		}

        // AssetBundlesもアンロード
        if (_assetBundles.Count > 0)
        {
            _assetBundles.ForEach(delegate(AssetBundle asset)
            {
                asset.Unload(true);
            });
            _assetBundles = new List<AssetBundle>();

            // オブジェクトなどの不要化を実行
            Resources.UnloadUnusedAssets();
        }
	}
	
    public string GetResoucePath(TDScenarioResouceType type, string assetName)
    {
        if(_definition.setting.resources==null)
        {
            return TDSystemSetting.path_assetbundles+assetName+TDAssetName.extension;
        }
        string extension = TDAssetName.extension;
        switch(type)
        {
        case (TDScenarioResouceType.Char_Texture):
        case (TDScenarioResouceType.Bg_Texture):
                if(_definition.setting.resources.image!=null)
                {
                    extension = "."+_definition.setting.resources.image.extension;
                }
            break;

        case (TDScenarioResouceType.Sound):
                if(_definition.setting.resources.sound!=null)
                {
                    extension = "."+_definition.setting.resources.sound.extension;
            }
            break;
        }
        return TDSystemSetting.path_assetbundles+assetName+extension;
    }
	
	// ==================================================================================================================================================
	// 
	
	/// <summary>
	/// シナリオのロード処理.
	/// </summary>
	/// <returns>The load.</returns>
	/// <param name="scenario">Scenario.</param>
	public IEnumerator CoLoad( TDScenarioScript scenario )
	{
		// とりあえず明示的に毎回初期化
		var containers	= new Dictionary< TDScenarioElement.ActType, TDScenarioResouceContainer.IContainer >()
	    {
		    { TDScenarioElement.ActType.Char, resouceChar   = new TDScenarioResouceContainer.Char() },
		    { TDScenarioElement.ActType.Bg,   resouceBg     = new TDScenarioResouceContainer.Bg() },
		    { TDScenarioElement.ActType.Sound, resouceSound = new TDScenarioResouceContainer.Sound() },
		};
		
		var loader = gameObject.AddComponent< MultipleAssetLoader >();
        loader.defaultReserveMode = MultipleAssetLoader.ReserveMode.Overlap_Cancel;

        if (_autoReleaseResource == false)
        {
            loader.defaultReserveMode |= MultipleAssetLoader.ReserveMode.Release_Manual;
        }

        if (_loadFromCashe == false)
        {
            loader.defaultReserveMode |= MultipleAssetLoader.ReserveMode.Unused_Cashe;
        }

        foreach (var step in scenario.steps)
        {
			foreach(var cmd in step.acts)
			{
				TDScenarioResouceContainer.IContainer	container;
				if( containers.TryGetValue( cmd.actType, out container ) )
				{
					container.Reserve( cmd, loader, this );
				}
			}
		}
		
		yield return 0;
		
		loader.RunReservations();
		
		while( !loader.isDone )
		{
			yield return 0;
		}

		Destroy( loader );
		
		// ロードのカウンターがゼロになるのを待つ
		while( _assetsLoadCounter > 0 )
		{
			yield return 0;
		}
		
		// パース処理を1つずつ行ってもらう
		foreach( var containerPair in containers )
		{
			var container = containerPair.Value;
			container.Process( this );

			while( container.isProcessing )
			{
				yield return 0;
			}
		}
	}
}
