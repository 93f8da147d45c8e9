/*
 * Tracks a single finger on a target collider through FingerGestures events, which are subscribed
 * in OnEnable and removed in OnDisable. It keeps a phase bitmask, the current and previous touch
 * points, and the index of the captured finger. Down captures the first free finger whose ray hits
 * the target. Move raises Drag, or, when _isOuterOver is false and the finger has left the target,
 * releases the finger with Out. Up releases the finger with Up, and also with Drop if it was
 * dragging. Every event goes through SendTouchMessageToTargets, which calls the matching delegate
 * field and then each matching CommonTouchMessage component on this GameObject, highest priority
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TD/Common/Touch/CommonTouch")]
public class CommonTouch : MonoBehaviour {

	public delegate void CommonTouchHandler(CommonTouchEvent ev);
		
    // インスペクタから変更可能なデータ
    [SerializeField]    private Camera      _viewCamera = null;
    [SerializeField]    private Collider    _targetCollider = null;			// 衝突判定をしない、なおかつレイキャスト出来ないときはNullを設定する
    [SerializeField]    private bool        _isUseCollider  = true;			// falseのとき、targerColliderをisTriggerとして作動させる
    [SerializeField]    private bool        _isDetectOverlap = true;		// trueのとき、重なって表示されているColliderを検出する
    
    [SerializeField]    private float       _doubleTapDelay = 0.2f;			// ダブルタップと判定するの猶予時間
    [SerializeField]    private float       _monitoringDelay = 0.02f;		// オーバー判定を見るディレイ(モバイル向け)
    [SerializeField]    private float       _switchStationaryPhaseDelay = 0.5f; // 静止したぉ判定するまでの猶予時間
    /// <summary>
    /// In OnFingerGesture_Move, true skips the hit test and always raises OnDrag. False re-raycasts
    /// on each move and releases the finger with OnOut once it leaves the target.
    /// </summary>
    [SerializeField]    private bool        _isOuterOver = true;			// trueのとき、targetCollider外でのOn判定を行わない,逆に内部はそのままOn
	
	// シングルタップをダブルタップとしてもトリガーさせる設定
	// ダブルタップのトリガーをした場合は、後にシングルタップのトリガーを発行しない
	// シングルタップはダブルタップ取りこぼし待ち時間(doubleTapDelay)分ディレイする
	[SerializeField]	private bool		_isSingleTapWithDoubleTap = true;	
    
    // 当たり判定プロパティ
    public  bool        isUseCollider       { get {return _isUseCollider;}          set { _isUseCollider = value; } }
    /// <summary>
    /// May be null. ReloadStateBegin then tries this GameObject's own collider, and if that is also
    /// null, CheckTouchOver treats every point as a hit.
    /// </summary>
    public  Collider    targetCollider      { get {return _targetCollider;}         set { _targetCollider = value; } }
    public  bool        isDetectOverlap     { get {return _isDetectOverlap;}        set { _isDetectOverlap = value; } }
    
    // タッチ関連時間プロパティ
    public  float       doubleTapDelay      { get {return _doubleTapDelay;}         set { _doubleTapDelay = value; } }
    
    // 最終当たり判定(公開)
    private RaycastHit  _raycastHit;
	/// <summary>
	/// Filled through ref by CheckTouchOver. It keeps its previous value when the collider is null,
	/// because the early return there never builds a ray.
	/// </summary>
	private Ray			_ray;
    public  RaycastHit  raycastHit          { get {return _raycastHit;} }
	public  Ray			ray                 { get {return _ray;} }

    // タップ状態監視(公開)
    public  CommonTouchPhase    touchPhase { get; private set; }			// 現在のタッチフェイズ
    /// <summary>
    /// Phases are flags set with | and cleared with &amp;~, so Over, Down and Drag can all hold at
    /// the same time.
    /// </summary>
    public  CommonTouchPhase    touchPrevPhase { get; private set; }		// 過去のタッチフェイズ

    public  Vector2             touchPoint { get; private set; }					// 現在のタッチ座標
    public  Vector2             touchPrevPoint { get; private set; }				// 過去のタッチ座標

    public  Vector2             touchStartPoint { get; private set; }				// 現在のドラッグ始点座標
    public  Vector2             touchFinishPoint { get; private set; }			// 現在のドラッグ終点座標

    // メソッドから制御のための内部変数
    private float               _lastSwitchHoverTime = 0.0f;				// Hover状態をスイッチした時間
    private float               _lastUpdateHoverTime = 0.0f;				// Hover状態を最終更新した時間
    private bool                _isDragging = false;						// ドラッグ中フラグ
    private float               _lastTapTime = 0.0f;						// 最後にタップした時間
    
    // 同期設定系
    private int                 _fingerIndex = -1;							// 掴んでいる指のIndex
    
    // イベントハンドラ
    public CommonTouchHandler   onOverEvent;						// オーバーイベントを監視する方法
    /// <summary>
    /// Each handler field is invoked by SendTouchMessageToTargets for its trigger, before any
    /// CommonTouchMessage components. Null fields are skipped.
    /// </summary>
    public CommonTouchHandler   onDownEvent;						// ダウンイベントを監視する方法
    public CommonTouchHandler   onUpEvent;							// アップイベントを監視する方法
    public CommonTouchHandler   onDragEvent;						// ドラッグイベントを監視する方法
    public CommonTouchHandler   onDropEvent;						// ドロップイベントを監視する方法
    public CommonTouchHandler   onStationaryEvent;					// 静止イベントを監視する方法
    public CommonTouchHandler   onOutEvent;							// アウトイベントを監視する方法
    public CommonTouchHandler   onCanceledEvent;					// キャンセルイベントを監視する方法
    public CommonTouchHandler   onTapEvent;							// タップイベントを監視する方法
    public CommonTouchHandler   onDoubleTapEvent;					// ダブルタップイベントを監視する方法
    
    // カメラ
    public Camera				viewCamera{get{return _viewCamera;} set{_viewCamera = value;}}

    //-----------------------------------------------------------------------------------------
    // ライフサイクルイベント
    //-----------------------------------------------------------------------------------------
    
    void Awake()
    {
        // Starts released, with no Over or Down flags, so the first Down begins from a clean
        // phase.
        touchPhase = touchPrevPhase = CommonTouchPhase.Up;
    }

    /// <summary>
    /// Starts a touch with no camera lookup, no raycast and no free-finger check. The phase is
    /// reset to Up first, so touchPrevPhase records Up rather than the earlier phase. Then
    /// Over|Down is set and OnDown is raised.
    /// </summary>
    public void ForceTouchDown( int fingerIndex, Vector2 fingerPos)
    {
        touchPhase = CommonTouchPhase.Up;

        touchPrevPhase = touchPhase;    // 1フレーム前のタッチ状態を更新

        // タッチ座標の履歴を更新
        touchPrevPoint = touchPoint;
        touchPoint = fingerPos;

        _fingerIndex = fingerIndex;         // ともかく、今回掴んだ指のIndexを格納

        // オーバーフェイズ、ダウンフェイズを設定
        touchPhase = (CommonTouchPhase.Over | CommonTouchPhase.Down);

        // ダウンメッセージ
        SendTouchMessageToTargets(CommonTouchTrigger.OnDown, fingerIndex);
    }

	//-----------------------------------------------------------------------------------------
	//	FingerGestures用ライフサイクルメソッド
	//-----------------------------------------------------------------------------------------
	void OnEnable()
	{
        // Handlers are removed while disabled, so an Up arriving then is never seen. Resetting
        // here keeps a stale index from blocking the next Down.
        _fingerIndex = -1;
        touchPhase = CommonTouchPhase.Up;
		
		// Every += here has a matching -= in OnDisable. The events are static, so a handler added
		// without its removal would keep this component subscribed.
		FingerGestures.OnFingerDown += OnFingerGesture_Down;	// 指を下した
		FingerGestures.OnFingerUp	+= OnFingerGesture_Up;		// 指を放した
		FingerGestures.OnFingerTap	+= OnFingerGesture_Tap;		// 指をタップした
		
		FingerGestures.OnFingerMoveBegin	+= OnFingerGesture_MoveBegin;	// 掴んだ指が動き始めた
		FingerGestures.OnFingerMove			+= OnFingerGesture_Move;		// 掴んだ指が動いている
		FingerGestures.OnFingerMoveEnd		+= OnFingerGesture_MoveEnd;		// 掴んだ指が動きを終えた
	}
	
	void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerGesture_Down;	// 指を下した
		FingerGestures.OnFingerUp	-= OnFingerGesture_Up;		// 指を放した
		FingerGestures.OnFingerTap	-= OnFingerGesture_Tap;		// 指をタップした
		
		FingerGestures.OnFingerMoveBegin	-= OnFingerGesture_MoveBegin;	// 掴んだ指が動き始めた
		FingerGestures.OnFingerMove			-= OnFingerGesture_Move;		// 掴んだ指が動いている
		FingerGestures.OnFingerMoveEnd		-= OnFingerGesture_MoveEnd;		// 掴んだ指が動きを終えた
	}
	
	//-----------------------------------------------------------------------------------------
	//	FingerGestures用処理ハンドラ
	//-----------------------------------------------------------------------------------------
	public void OnFingerGesture_Down( int fingerIndex, Vector2 fingerPos )
	{
		// Returns without changing state or sending anything when no camera can be found.
		if( !ReloadStateBegin() ) return;
		
		// 初めて掴んだ指が、対象の上に乗っているか判定
		if( _fingerIndex == -1 && CheckTouchOver( _viewCamera, _targetCollider, fingerPos, _isDetectOverlap, ref _ray, ref _raycastHit ) )
		{
		    // Reached only by the first free finger that hits the target. A second finger, or one
		    // landing elsewhere, changes nothing.
		    touchPrevPhase = touchPhase;    // 1フレーム前のタッチ状態を更新
			
		    // タッチ座標の履歴を更新
		    touchPrevPoint = touchPoint;
		    touchPoint = fingerPos;
		
			_fingerIndex = fingerIndex;			// ともかく、今回掴んだ指のIndexを格納

		    // ダウンフェイズの発行
		    touchPhase |= CommonTouchPhase.Down;
		    
		    // ダウンメッセージ
		    SendTouchMessageToTargets( CommonTouchTrigger.OnDown, fingerIndex );
		}
	}
	
	public void OnFingerGesture_Up( int fingerIndex, Vector2 fingerPos, float timeHeldDown )
	{
		if( !ReloadStateBegin() ) return;
		
		// 掴んでいた指がリリースされた
		if( _fingerIndex == fingerIndex )
		{
		    // Fingers other than the captured one are ignored. touchPrevPhase is saved before the
		    // flags are cleared, which lets the Drop check below still see a Drag that this clear
		    // removes.
		    touchPrevPhase = touchPhase;    // 1フレーム前のタッチ状態を更新
			
		    // タッチ座標の履歴を更新
		    touchPrevPoint = touchPoint;
		    touchPoint = fingerPos;
			
			// ダウンフェイズ、オーバーフェイズ、ドラッグフェイズの解除
			touchPhase &= ~(CommonTouchPhase.Down | CommonTouchPhase.Over | CommonTouchPhase.Drag
								| CommonTouchPhase.Stationary | CommonTouchPhase.Hand);

			// Cleared before OnUp is sent, so handlers already see no captured finger. The events
			// still carry the released index, because it is passed as a parameter.
			_fingerIndex = -1;		// 掴む指がない状態へ

		    // アップフェイズの発行
		    SendTouchMessageToTargets(CommonTouchTrigger.OnUp, fingerIndex);

		    // 前フレームで何かをドラッグしていたとき、ドロップフェイズを発行する
		    if ((touchPrevPhase & CommonTouchPhase.Drag) != 0)
		    {
		        // ドロップのメッセージ発行
		        SendTouchMessageToTargets(CommonTouchTrigger.OnDrop, fingerIndex);
		    }
		}
	}
	
	public void OnFingerGesture_Tap( int fingerIndex, Vector2 fingerPos )
	{
		if( !ReloadStateBegin() ) return;
		
		// タップ中は、OnUp等を状態しているので、タップ時の判定は含んでいない
		if( CheckTouchOver( _viewCamera, _targetCollider, fingerPos, _isDetectOverlap, ref _ray, ref _raycastHit ) )
		{
			// Sent for any finger that hits the target, captured or not. Phase and points stay
			// unchanged, so deltaPoint reflects whatever the earlier events stored.
			SendTouchMessageToTargets(CommonTouchTrigger.OnTap, fingerIndex);
		}
	}
	
	private void OnFingerGesture_MoveBegin( int fingerIndex, Vector2 fingerPos )
	{
		if( !ReloadStateBegin() ) return;
		
		// 掴んでいた指が動き始めた
		if( _fingerIndex == fingerIndex )
		{
		    // Only marks Drag. Points are not updated and no event fires until the following Move.
		    touchPrevPhase = touchPhase;    // 1フレーム前のタッチ状態を更新
			
		    // ドラッグフェイズの発行
		    touchPhase |= CommonTouchPhase.Drag;
		}
	}
	
	private void OnFingerGesture_Move( int fingerIndex, Vector2 fingerPos )
	{
		if( !ReloadStateBegin() ) return;
		
		// 掴んでいた指が動いている
		if( _fingerIndex == fingerIndex )
		{
		    // Example with _isOuterOver false: the finger slides off the collider, so
		    // CheckTouchOver returns false. The finger is then released,
		    // Down/Over/Drag/Stationary/Hand are cleared and OnOut fires. Later moves and the Up
		    // of that finger are ignored because _fingerIndex is -1, so no Drop follows.
		    touchPrevPhase = touchPhase;    // 1フレーム前のタッチ状態を更新
			
		    // タッチ座標の履歴を更新
		    touchPrevPoint = touchPoint;
		    touchPoint = fingerPos;
			
			// TRUEのとき許容されちゃうので、FALSEと固定して外への移動を触媒しない
			if( _isOuterOver || CheckTouchOver( _viewCamera, _targetCollider, fingerPos, _isDetectOverlap, ref _ray, ref _raycastHit ) )
			{
		    	// ドラッグフェイズの発行
		    	SendTouchMessageToTargets(CommonTouchTrigger.OnDrag, fingerIndex);
			}
			else
			{
				// 内容にかかわらず、Overや他のフェイズを抑止して、
				// 指が外に出たことを反映させる
				_fingerIndex = -1;
				touchPhase &= ~(CommonTouchPhase.Down | CommonTouchPhase.Over | CommonTouchPhase.Drag
									| CommonTouchPhase.Stationary | CommonTouchPhase.Hand);

				SendTouchMessageToTargets(CommonTouchTrigger.OnOut, fingerIndex);
			}
		}
	}
	
	/// <summary>
	/// Empty. A drag ends through OnFingerGesture_Up, which clears Drag and raises OnDrop.
	/// </summary>
	private void OnFingerGesture_MoveEnd( int fingerIndex, Vector2 fingerPos )
	{
	}
	
    //-----------------------------------------------------------------------------------------
    // 衝突判定メソッド
    //-----------------------------------------------------------------------------------------
    
    // レイキャストして判定
    static public bool CheckTouchOver( Camera camera, Collider collider, Vector2 screenPoint, bool isDetectOverlap,
            ref Ray cameraRay, ref RaycastHit raycastHit )
    {
		// Nullのとき、判定エリアを実質無視、親子インタラクタを通じて衝突しているとみなす
		if( collider == null )
		{
			// A null collider counts as a hit without touching cameraRay or raycastHit, so both
			// keep their earlier values.
			return true;
		}
			
        // カメラ情報を取得
        cameraRay = camera.ScreenPointToRay( screenPoint );

        // レイキャスト
        if (isDetectOverlap == true)    // カメラ深度も見て検知
        {
            // With overlap detection, the nearest collider along the ray must be the target
            // itself. Another collider in front makes this a miss, even if the ray would reach the
            // target further on.
            if (Physics.Raycast( cameraRay, out raycastHit ) == false)
            {
                return false;
            }

            if (collider != raycastHit.collider) { return false; }
        }
        else
        {
            // Without overlap detection, only the target is tested, so colliders in front of it
            // are ignored. The very large distance makes the ray length effectively unlimited.
            if (collider.Raycast( cameraRay, out raycastHit, 100000000.0f ) == false)
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Throttled phase switch. Calls within _monitoringDelay of the last update return false. If
    /// setPhase is already on, it only clears removePhase and refreshes the update time. Otherwise
    /// setPhase is applied, and removePhase cleared, only once more than delay seconds have passed
    /// since the last switch. Example: _monitoringDelay 0.02, delay 0.5, last switch and update at
    /// 1.0. A call at 1.3 returns false, and a call at 1.6 sets the phase and returns true.
    /// </summary>
    private bool ReloadHoverPhase(CommonTouchPhase setPhase, CommonTouchPhase removePhase, float delay)
    {
        float currentTime = Time.time;

        // Hover状態を更新
        if ((currentTime - _lastUpdateHoverTime) < _monitoringDelay) { return false; }

        if ((touchPhase & setPhase) != 0)
        {
            // 過剰な更新を避けて、Hover記録時間の更新のみ行う
            touchPhase &= ~(removePhase);
            _lastUpdateHoverTime = currentTime;
            return true;
        }

        // 見逃し防止のため、更新は行う
        if ((currentTime - _lastSwitchHoverTime) > delay)
        {
            _lastSwitchHoverTime = currentTime;
            _lastUpdateHoverTime = currentTime;
            touchPhase |= setPhase;
            touchPhase &= ~(removePhase);
            return true;
        }

        return false;
    }

	// 起動時に必ず通過する、下回りのコマンドはNULLをチェックして関知しなくていい
	private bool ReloadStateBegin()
	{
		// Falls back first to this GameObject's collider, then to the main camera. It returns
		// false only when no camera exists, and every FingerGestures handler stops on false. A
		// still-null collider is allowed and counts as a hit.
		if( _targetCollider == null ) { _targetCollider = collider; }
        if ( _viewCamera == null )
        {
            _viewCamera = Camera.mainCamera;
            if ( _viewCamera == null )  { return false; }
        }
		return true;
	}

    //-----------------------------------------------------------------------------------------
    // タッチメッセージ送信系
    //-----------------------------------------------------------------------------------------

    // 適当なターゲットにメッセージを送る(タップ数も一緒に送信)
    private void SendTouchMessageToTargets( CommonTouchTrigger triggerEvent, int fingerIndex )
    {
		// Events carry the finger index plus one, so finger index 0 is reported as 1.
		int fingerId = fingerIndex + 1;
		
        CommonTouchHandler handlerDelegate = null;

        // インスペクタに代理登録されているメソッドを首尾よく呼び出することとする
        switch (triggerEvent)
        {
            case CommonTouchTrigger.OnOver:
                handlerDelegate = onOverEvent;
                break;
            case CommonTouchTrigger.OnDown:
                handlerDelegate = onDownEvent;
                break;
            case CommonTouchTrigger.OnUp:
                handlerDelegate = onUpEvent;
                break;
            case CommonTouchTrigger.OnDrag:
                handlerDelegate = onDragEvent;
                break;
            case CommonTouchTrigger.OnDrop:
                handlerDelegate = onDropEvent;
                break;
            case CommonTouchTrigger.OnStationary:
                handlerDelegate = onStationaryEvent;
                break;
            case CommonTouchTrigger.OnOut:
                handlerDelegate = onOutEvent;
                break;
            case CommonTouchTrigger.OnCanceled:
                handlerDelegate = onCanceledEvent;
                break;
            case CommonTouchTrigger.OnTap:
                handlerDelegate = onTapEvent;
                break;
            case CommonTouchTrigger.OnDoubleTap:
                handlerDelegate = onDoubleTapEvent;
                break;
        }

        // The difference between the last two recorded points, computed the same way
        // CommonTouchMessage computes it for its own events.
        Vector2 deltaPoint = touchPoint - touchPrevPoint;

        if (handlerDelegate != null)
        {
            // The delegate event passes null where a component send passes the sending
            // CommonTouchMessage.
            CommonTouchEvent ev = new CommonTouchEvent(triggerEvent, this, this, null, fingerId, deltaPoint);
            handlerDelegate(ev);
        }
        
        // エディタで対応づけていない時も正常に動くように、Nullで処理を終了する
        CommonTouchMessage[] components = GetComponents<CommonTouchMessage>();
        // Components are looked up on every send, so CommonTouchMessage components added or
        // removed at runtime take effect on the next event.
        if ((components == null) || (components.Length == 0)) { return; }

		// 優先度で個別にコールバック呼び出し
		List<CommonTouchMessage>	commonTouchMessageList = new List<CommonTouchMessage>();

        foreach (CommonTouchMessage component in components) 
        {
			if ((component != null) && component.trigger == triggerEvent)
			{
				// コンポーネントが存在しているか判定、処理を読む
				commonTouchMessageList.Add(component);
			}
        }
        
        // Sorts descending by messagePriority, so priorities 5, 1 and 3 are called in the order 5,
        // 3, 1. List.Sort is not stable, so equal priorities have no fixed order.
        commonTouchMessageList.Sort
		(
			delegate(CommonTouchMessage x, CommonTouchMessage y)
			{
        		return y.messagePriority - x.messagePriority;
			}
		);

		// ＜バグ修正＞リストの最中で、リストの中身を破壊してしまう前コールバックは調整
		foreach(CommonTouchMessage message in commonTouchMessageList)
		{
			// The loop walks the filtered copy rather than the components array. A component
			// destroyed by an earlier callback compares equal to null in Unity and is skipped.
			if( message != null )
			{
        		message.SendTouchMessageToTarget(this, fingerId);
			}
		}
    }
}
