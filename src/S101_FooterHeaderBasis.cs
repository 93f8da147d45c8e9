/*
 * Base class for header and footer bars that slide between serialized local positions using the
 * object's TweenPosition. Show, Hide, MoveRight and MoveBase each retarget that single tween from
 * the current position over 0.2 s with ease-in-out, set isPlayingAnimation and call a virtual
 * start hook. The tween's finish callback clears isPlayingAnimation and calls the matching virtual
 * finish hook for subclasses. Because all moves share one tween, starting a move replaces the
 * finish callback of any move still running.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// フッター・ヘッダー基盤クラス
/// </summary>
public class S101_FooterHeaderBasis : MonoBehaviour
{		
	/// <summary>
	/// Guards Show and Hide against repeats; MoveRight sets it through Show, while MoveBase leaves
	/// it unchanged.
	/// </summary>
	private bool isShow = false;		// 表示状態(false:非表示, true:表示)

	//プライベートルーム用追加座標
	[SerializeField]
	private Vector3 _showPosition = Vector3.zero;
	[SerializeField]
	private Vector3 _hidePosition = Vector3.zero;
	[SerializeField]
	private Vector3 _moveRightPosition = Vector3.zero;
	[SerializeField]
	private Vector3 _moveBasePosition = Vector3.zero;

	///<summary>
	///アニメーション中かどうか
	/// </summary>
	public bool isPlayingAnimation { get; private set; }

	// ========================================================================= //
	// イベントハンドラ
	// ========================================================================= //

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		isPlayingAnimation = false;
	}

	/// <summary>
	/// メインループ前の初期化（一度だけ行うもの）
	/// </summary>
	private IEnumerator Start()
	{
		// Placed at the hidden position before waiting, so the first Show slides in from there.
		transform.localPosition = _hidePosition;
		// Polls once per frame, so OnStart in subclasses runs only after TDApplication reports it
		// is initialized.
		while( !TDApplication.isInitialized )
		{
			yield return 0;
		}
	 
		OnStart();
	}

	// 子クラスで処理を記述する
	protected virtual void OnStart() { }
	protected virtual void OnShowStart() { }
	protected virtual void OnShowFinished() { }
	protected virtual void OnMoveRightStart() { }
	protected virtual void OnMoveRightFinished() { }
	protected virtual void OnMoveBaseStart() { }
	protected virtual void OnMoveBaseFinished() { }
	protected virtual void OnHideStart() { }
	protected virtual void OnHideFinished() { }

	protected virtual void OnOrbBtnCollider(){}
	protected virtual void OffOrbBtnCollider(){}

	/// <summary>
	/// Does nothing here; subclasses that own buttons override it.
	/// </summary>
	public virtual void SetEnableFooterButton(bool enable){}


	// ========================================================================= //
	// 制御
	// ========================================================================= //

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		if( isShow == true )
		{
			return;
		}

		// Activates the object before tweening; Hide deactivates it again only after its slide
		// ends.
		gameObject.SetActiveRecursively( true );

		isShow = true;
		
		TweenPosition	tweenPosition	= GetComponent<TweenPosition>();
		tweenPosition.from					= transform.localPosition;		
		tweenPosition.to						= _showPosition;
		tweenPosition.duration			= 0.2f;
		tweenPosition.method				= UITweener.Method.EaseInOut;
		// Reset followed by Play(true) restarts the tween from the new from value.
		tweenPosition.Reset();
		tweenPosition.onFinished		= _OnShowFinished;
		tweenPosition.Play( true );
		
		isPlayingAnimation = true;

		OnShowStart();
	}

	/// <summary>
	/// 表示終了
	/// </summary>
	private void _OnShowFinished( UITweener tweener )
	{
		isPlayingAnimation = false;
		OnShowFinished();
	}
	
	/// <summary>
	/// プライベートルーム右へ移動
	/// </summary>
	public void MoveRight()
	{
		// 表示されていなければ表示する
		if(!isShow){
			// When hidden, Show starts a slide toward the show position that is at once retargeted
			// below, so only the move-right finish callback runs even though OnShowStart has been
			// called.
			Show();
		}
		
		gameObject.SetActiveRecursively( true );
		
		TweenPosition	tweenPosition	= GetComponent<TweenPosition>();
		tweenPosition.from					= transform.localPosition;		
		tweenPosition.to						= _moveRightPosition;
		tweenPosition.duration			= 0.2f;
		tweenPosition.method				= UITweener.Method.EaseInOut;
		tweenPosition.Reset();
		tweenPosition.onFinished		= _OnMoveRightFinished;
		tweenPosition.Play( true );
		
		isPlayingAnimation = true;
		
		OnMoveRightStart();
	}
	
	/// <summary>
	/// 右へ移動終了
	/// </summary>
	private void _OnMoveRightFinished( UITweener tweener )
	{
		isPlayingAnimation = false;
		OnMoveRightFinished();
	}

	/// <summary>
	/// プライベートルーム基準位置へ移動
	/// </summary>
	public void MoveBase()
	{
		// Unlike MoveRight, this neither checks nor sets the shown state.
		gameObject.SetActiveRecursively( true );
		
		TweenPosition	tweenPosition	= GetComponent<TweenPosition>();
		tweenPosition.from					= transform.localPosition;		
		tweenPosition.to					= _moveBasePosition;
		tweenPosition.duration				= 0.2f;
		tweenPosition.method				= UITweener.Method.EaseInOut;
		tweenPosition.Reset();
		tweenPosition.onFinished			= _OnMoveBaseFinished;
		tweenPosition.Play( true );
		
		isPlayingAnimation = true;

		OnMoveBaseStart();
	}
	
	/// <summary>
	/// 基準位置へ移動終了
	/// </summary>
	private void _OnMoveBaseFinished( UITweener tweener )
	{
		isPlayingAnimation = false;
		OnMoveBaseFinished();
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		if( isShow == false )
		{
			return;
		}

		isShow = false;

		TweenPosition	tweenPosition	= GetComponent<TweenPosition>();
		tweenPosition.from					= transform.localPosition;		
		tweenPosition.to						= _hidePosition;
		tweenPosition.duration			= 0.2f;
		tweenPosition.method				= UITweener.Method.EaseInOut;
		tweenPosition.Reset();
		tweenPosition.onFinished		= _OnHideFinished;
		tweenPosition.Play( true );
		
		isPlayingAnimation = true;

		OnHideStart();
	}
	
	/// <summary>
	/// 非表示終了
	/// </summary>
	private void _OnHideFinished( UITweener tween )
	{
		isPlayingAnimation = false;
		// The object is deactivated before OnHideFinished runs.
		gameObject.SetActiveRecursively( false );

		OnHideFinished();
	}

	
	/// <summary>
	/// 召喚ボタンのコライダー切り替え
	/// </summary>
	public void OrbBtnCollider(bool isCollider = true){
		// Both hooks do nothing in this class unless a subclass overrides them.
		if(isCollider){
			OnOrbBtnCollider();
		} else {
			OffOrbBtnCollider();
		}
	}

}
