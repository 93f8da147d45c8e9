/*
 * Row view for one app-link entry. SetItemContent stores the entry, and Update redraws from it
 * every frame: it loads the banner texture, shows or hides the left button by link type, and sets
 * the stamp and detail text by serial status. Taps are forwarded to the S134_Appserial that Start
 * finds among the parents. The left button starts the serial read check and the right button
 * launches the linked app. The texture object is created on the first load and destroyed whenever
 * the row is disabled, so it is rebuilt when the row returns.
 */
using UnityEngine;

public class S134_AppserialItemWidget : TDUITableItemWidget
{
	/// <summary>
	/// オーナー
	/// </summary>
	private S134_Appserial _owner;
	
	// LoadTexture
	public GameObject _texturePrefab;
	public Transform _textureRoot;
	public UITexture _texture;
	
	public UIButton	_leftButton;		// 左ボタン
	public UIButton	_rightButton;		// 右ボタン
	public UILabel	_detailText;		// 説明文
	public UISprite _clearStamp;	// クリア済みスタンプ
	
	public ProtocolStruct.AppserialInfo info;
	
	/// <summary>
	/// Banner id of the last load that was requested, set when the request starts rather than when
	/// it finishes.
	/// </summary>
	public int banner_id;
	/// <summary>
	/// テクスチャ取得中かどうか
	/// </summary>
	public bool isLoadingTexture;
	
	/// <summary>
	/// コンテンツ情報が設定された時に呼ばれる
	/// </summary>
	/// <param name="content">コンテンツ情報</param>
	public override void SetItemContent (object content)
	{
		// Content that is not an AppserialInfo leaves info null, which makes Update skip the row.
		info = content as ProtocolStruct.AppserialInfo;
	}
	
	public void OnEnable()
	{
	}
	
	public void OnDisable()
	{
		// Destroying the texture here makes LoadTexture request the asset again the next time the
		// row is shown.
		if( _texture != null)
		{
			Destroy(_texture.gameObject);
			_texture = null;
		}
	}
	
	/// <summary>
	/// テクスチャを取得
	/// </summary>
	public void LoadTexture()
	{
		// Asset name from the banner id; for example, id 7 gives "Event_00007".
		string assetName = string.Format("Event_{0:D5}",info.banner_id);
		
		bool isRead = false;
		
		if( _texture != null )
		{
			string loadedAssetName = _texture.mainTexture.name;
			
			// Strips any dot suffix before comparing with the loaded texture's name. A load is
			// requested when the names differ or when no texture exists yet.
			string formatedAssetName = System.Text.RegularExpressions.Regex.Replace(assetName, @"\.[a-zA-Z.0-9]+", string.Empty);
			
			if (formatedAssetName != loadedAssetName)
			{
				isRead = true;
			}
		}
		else{
			isRead = true;
		}
		
		// 既に違うものを取得していたら破棄
		if( isRead )
		{
			if( _texture != null )
			{
				Destroy(_texture.gameObject);
				_texture = null;
			}
			banner_id = info.banner_id;
			AssetBundleLoader.instance.LoadAsset( assetName, 
			                                     OnLoadTexture,
			                                     null,
			                                     null,
			                                     info.banner_id);
		}
		
		if( _texture != null )
		{
			// Keeps the texture object's active state matching the row's.
			if(_texture.gameObject.active != gameObject.active)
			{
				_texture.gameObject.SetActiveRecursively(gameObject.active);
			}
		}
	}
	
	/// <summary>
	/// テクスチャ取得時に呼ばれる
	/// </summary>
	/// <param name="ab">Ab.</param>
	/// <param name="data">Data.</param>
	public void OnLoadTexture(Object ab, object data)
	{
		if ( ab != null ) 
		{
			Texture tex = ab as Texture;
			// The texture object is built from the prefab under _textureRoot on the first non-null
			// result and reused afterwards, even if that result is not a Texture.
			if( _texture == null )
			{
				GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(_texturePrefab, _textureRoot);
				_texture = obj.GetComponent<UITexture>();
				obj.SetActiveRecursively(gameObject.active);
			}
			
			if( tex == null )
			{
				Debug.Log( "Loaded texture is Null" );
				return;
			}
			if (_texture != null)
			{
				_texture.mainTexture = tex;
				_texture.enabled = true;
			}
		}
	}
	
	void Start () 
	{
		_owner = NGUITools.FindInParents<S134_Appserial>(gameObject);
	}
	
	void Update () 
	{
		// contentがNULLのタイミングあり
		if( info != null )
		{
			LoadTexture();
			// Access entries have no serial to read, so the left button is hidden. Other types
			// show it again if an earlier entry hid it.
			if( info.type == (int)AppserialType.Access )
			{
				// アクセスの場合はボタンを消す
				_leftButton.gameObject.SetActiveRecursively(false);
			}
			else if( !_leftButton.gameObject.active )
			{
				_leftButton.gameObject.SetActiveRecursively(true);
			}
			
			AppserialStatus status = (AppserialStatus)info.serialStatus;
			
			// Both buttons are re-enabled every frame, so only Pay leaves the left button
			// disabled. Pay and Complete show the stamp, and the other listed statuses hide it.
			_leftButton.isEnabled = true;
			_rightButton.isEnabled = true;
			switch( status )
			{
			case AppserialStatus.NotRegist:				// シリアル未発行
				_clearStamp.gameObject.SetActiveRecursively(false);
				break;
			case AppserialStatus.Published:				// シリアルを登録に配布済
				_clearStamp.gameObject.SetActiveRecursively(false);
				break;
			case AppserialStatus.Used:						// シリアル未登録　シリアルを使用済
				_clearStamp.gameObject.SetActiveRecursively(false);
				break;
			case AppserialStatus.Pay:							// 回収済
				_leftButton.isEnabled = false;
				_clearStamp.gameObject.SetActiveRecursively(true);
				break;
			case AppserialStatus.Regist:						// 達成条件未達成
				_clearStamp.gameObject.SetActiveRecursively(false);
				break;
			case AppserialStatus.Cleared:						// 達成条件達成
				_clearStamp.gameObject.SetActiveRecursively(false);
				break;
			case AppserialStatus.Complete:						// 配布施設
				_clearStamp.gameObject.SetActiveRecursively(true);
				break;
			}

			_detailText.text = info.detail;
		}
	}
	
	/// <summary>
	/// 左側のボタンをタッチした場合に呼ばれる
	/// </summary>
	void OnTapLeftButton()
	{
		Debug.Log("OnTapLeftButton");
		// シリアルを使う
		// シリアルをサーバに保存する
		if( _owner != null )
		{
			// Taps on Access entries do nothing, matching their hidden button.
			if( info.type == (int)AppserialType.Serial )
			{
				// シリアルの場合はシリアルを読み込んでもらう
				Debug.Log("CheckReward");
				_owner.CheckReward(info);
			}
		}
	}
	
	/// <summary>
	/// 右側のボタンが押された場合に呼ばれる
	/// </summary>
	void OnTapRightButton()
	{
		Debug.Log("OnTapRightButton");
		if( _owner != null )
		{
			// アプリを起動する
			Debug.Log("BootApplication");
			_owner.BootAppURLScheme( info );
		}
	}
}
