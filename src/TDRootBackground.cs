/*
 * Controls the shared root background: a default sprite that CoShow and CoHide fade in and out,
 * and a custom texture loaded from an asset bundle by number. Once TDApplication is initialized,
 * Start registers the component as the scene manager's root background. ShowCustomBackground
 * blocks input while the texture loads and fades it in through OnLoad_BgImage;
 * HideCustomBackground fades it out, marks its asset for automatic unload and can detach it.
 * _prevBgId skips repeated requests, and OnDisable releases the input block if the object is
 * deactivated during a load.
 */
using System;
using System.Collections;
using UnityEngine;


/// <summary>
/// 背景画像
/// </summary>
public class TDRootBackground : MonoBehaviour
{
	[SerializeField]
	private float _hideAlpha = 0.0f;
	
	[SerializeField]
	private UITexture _customBackground;
	/// <summary>
	/// Number of the last requested custom background, or -1 when none; it is set before loading
	/// starts, so a repeat request during the load is also skipped.
	/// </summary>
	private int _prevBgId = -1;
	/// <summary>
	/// True only between the BlockControl(true) and BlockControl(false) calls in
	/// CoLoadCustomBackground.
	/// </summary>
	private bool _isBlockingControl = false;

	[SerializeField]
	private UISprite _defaultBackground;
	[SerializeField]
	private float _showAlpha = 1.0f;
	
	
	// ========================================================================= //
	// イベントハンドラ
	// ========================================================================= //

	/// <summary>
	/// メインループ前の初期化（一度だけ行うもの）
	/// </summary>
	private IEnumerator Start()
	{
		while( !TDApplication.isInitialized )
		{
			yield return 0;
		}
	   
		TDSceneManager.instance.rootBackground = this;
	}

	/// <summary>
	/// 非アクティブ化時にロード中の入力ブロックを解除
	/// </summary>
	private void OnDisable()
	{
		if( _isBlockingControl )
		{
			// Deactivating the object stops its coroutines, so the unblock after the load would
			// never run; this releases the block and resets _prevBgId so the same number can be
			// requested again.
			_isBlockingControl = false;
			_prevBgId = -1;
			TDSceneManager.instance.BlockControl(false);
		}
	}


	// ========================================================================= //
	// 基本制御
	// ========================================================================= //

	//　フェードせずにオブジェクトのアクティブ状態をチェンジさせるだけ
	public void Show()
	{
		gameObject.SetActiveRecursively( true );
	}
	public void Hide()
	{
		gameObject.SetActiveRecursively( false );
	}

	//　本来のフェードを使用したアニメーション
	public IEnumerator CoShow( float duration )
	{
		UISprite _bgSprite = _defaultBackground;
		// The fade always starts from alpha 0 and rises to 1 over one second.
		_bgSprite.alpha = 0;
		
		gameObject.SetActiveRecursively( true );
		
		TweenAlpha tween = _defaultBackground.GetComponent<TweenAlpha>();
		tween.from 		 = _bgSprite.color.a;
		tween.to  		 = 1;
		tween.duration 	 = 1;
		tween.method	 = UITweener.Method.EaseInOut;
		tween.Reset();
		tween.Play( true );
		
		// Polls each frame until the tween component is no longer enabled.
		while( tween.enabled )
		{
			yield return 0;
		}
	}
	
	public IEnumerator CoHide( float duration )
	{
		UISprite _bgSprite = _defaultBackground;
		
		TweenAlpha tween = _defaultBackground.GetComponent<TweenAlpha>();
		tween.from 		 = _bgSprite.color.a;
		tween.to  		 = 0;
		tween.duration 	 = 1;
		tween.method	 = UITweener.Method.EaseInOut;
		tween.Reset();
		tween.Play( true );
		
		while( tween.enabled )
		{
			yield return 0;
		}
		
		// Deactivated only after the fade has finished.
		gameObject.SetActiveRecursively( false );
	}


	/// <summary>
	/// カスタム背景画像の表示
	/// </summary>
	public Coroutine ShowCustomBackground( int bgNo ) 
	{
		return StartCoroutine( CoLoadCustomBackground( bgNo ) );
	}

	// カスタム背景画像を隠す
	public Coroutine HideCustomBackground( bool detachImage = true )
	{
		// A coroutine cannot be started on an inactive object, so this returns null without hiding
		// anything.
		if( gameObject.active )
		{
			return StartCoroutine( CoHideCustomBackground( detachImage ) );
		}

		return null;
	}

	/// <summary>
	/// カスタム背景画像を隠す
	/// </summary>
	private IEnumerator CoHideCustomBackground( bool detachImage = true )
	{
		if( _prevBgId != -1 )
		{
			string assetName = TDAssetName.GetBgTexture( _prevBgId );
			// The asset of the previously loaded texture is marked for automatic unload.
			AssetBundleLoader.instance.autoUnload[assetName] = true;
		}

		_prevBgId = -1;
            
		// With a texture attached it fades from 1 to 0 over 0.5 s; otherwise alpha is simply set
		// to 0.
		if( _customBackground.mainTexture != null )
		{
			// アルファ処理
			_customBackground.gameObject.SetActiveRecursively( true );
			
			_customBackground.alpha = 1f;
			TweenAlpha tw = TweenAlpha.Begin( _customBackground.gameObject, 0.5f, 0.0f );
			while( tw.enabled ) 
			{ 
				yield return 0; 
			}
		}
		else
		{
			_customBackground.alpha = 0f;
		}
		
		// One more frame passes before the texture is detached.
		yield return 0;
		
		if( detachImage )
		{
			_customBackground.mainTexture = null;
		}
	}

	/// <summary>
	/// カスタム背景画像の表示
	/// </summary>
	private IEnumerator CoLoadCustomBackground( int bgNo ) 
	{
		// Negative numbers are rejected with a warning; a number equal to the last request is
		// logged and skipped.
		if( bgNo < 0 )
		{
			CommonDebug.LogWarning( string.Format( "不正な背景素材番号の指定 => {0}", bgNo ) );
			yield break;
		}

		if( _prevBgId == bgNo )
		{
			CommonDebug.Log( string.Format( "同じ背景素材を指定されました => {0}", bgNo ) );
			yield break;
		}
		
		_prevBgId = bgNo;

		TDSceneManager.instance.BlockControl(true);
		_isBlockingControl = true;

		// OnLoad_BgImage receives the loaded asset; input stays blocked until this yield returns.
		yield return AssetBundleLoader.instance.LoadAsset( TDAssetName.GetBgTexture( bgNo ), OnLoad_BgImage, null, null, null, false, true );

		_isBlockingControl = false;
		TDSceneManager.instance.BlockControl(false);
	}

	/// <summary>
	/// カスタム背景画像の表示
	/// </summary>
	private void OnLoad_BgImage( UnityEngine.Object asset, object data = null )
	{
		// 背景
		if( asset != null )
		{
			Texture texture = asset as Texture; 
			// A null asset, or one that is not a Texture, falls through to the warning.
			if( texture != null )
			{
				_customBackground.gameObject.SetActiveRecursively( true );
				
				_customBackground.mainTexture = texture;
				
				// Fades the new texture in from 0 to 1 over 0.5 s.
				_customBackground.alpha = 0f;
				TweenAlpha tween	= _customBackground.GetComponent<TweenAlpha>();
				tween.from = 0.0f;  tween.to	 = 1.0f;
				tween.Reset();	tween.duration	 = 0.5f;
				tween.Play( true );
				
				return;
			}
		}

		CommonDebug.LogWarning( "背景素材のロードに失敗" );
	}
}
