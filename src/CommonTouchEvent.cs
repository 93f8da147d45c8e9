using UnityEngine;

/// <summary>
/// タッチ関係のイベント。
/// </summary>
public class CommonTouchEvent : CommonEvent
{
	/// <summary>
	/// イベント初期化
	/// </summary>
	/// <param name="type">タイプ</param>
	/// <param name="data">データ</param>
	/// <param name="commonTouch">コモンタッチ</param>
	/// <param name="commonTouchMessage">コモンタッチメッセージ</param>
	public CommonTouchEvent(object type, object data, CommonTouch commonTouch, CommonTouchMessage commonTouchMessage, int fingerId, Vector2 delta)
		:base(type, data)
	{
		// commonTouch must not be null.
		this.commonTouch = commonTouch;
		this.commonTouchMessage = commonTouchMessage;
		// touchPoint, raycastHit and ray are struct copies taken now, so later changes to
		// commonTouch do not alter this event.
		this.touchPoint = commonTouch.touchPoint;
		this.rayCastHit = commonTouch.raycastHit;
		this.ray = commonTouch.ray;
		// fingerId and delta come from the caller, not from commonTouch.
		this.fingerId = fingerId;
		this.delta = delta;
	}
	
	/// <summary>
	/// コモンタッチ
	/// </summary>
	public CommonTouch commonTouch { get; private set; }
	
	/// <summary>
	/// コモンタッチメッセージ
	/// </summary>
	public CommonTouchMessage commonTouchMessage { get; private set; }
	
	/// <summary>
	/// 触ったポイント
	/// </summary>
	public Vector2 touchPoint { get; private set; }
	
	/// <summary>
	/// レイ
	/// </summary>
	public Ray ray { get; private set; }
	
	/// <summary>
	/// 触った場所データ
	/// </summary>
	public Vector2 delta { get; private set; }
	
	/// <summary>
	/// レイキャストヒット
	/// </summary>
	public RaycastHit rayCastHit { get; private set; }
	
	/// <summary>
	/// タッチしているID
	/// </summary>
	public int fingerId { get; private set; }
	
	/// <summary>
	/// 送信先
	/// </summary>
	public GameObject sender { get{ return commonTouchMessage.gameObject;} }
}
