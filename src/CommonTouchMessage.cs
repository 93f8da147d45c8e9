/*
 * Routes one CommonTouch trigger to a named method. CommonTouch calls SendTouchMessageToTarget on
 * each of these components whose trigger matches the event. The call builds a CommonTouchEvent and
 * SendMessages it to the target, which Start defaults to this GameObject, and optionally to every
 * descendant of the target. A disabled component or a null target sends nothing, and receivers
 * lacking the method are skipped without error.
 */
using UnityEngine;

[RequireComponent( typeof( CommonTouch ) )]
[AddComponentMenu("TD/Common/Touch/CommonTouchMessage")]

public class CommonTouchMessage : CommonMessage
{
    [SerializeField]    private string _methodName = string.Empty;
    [SerializeField]    private CommonTouchTrigger _trigger;

    // メソッド名
    public string methodName { get { return _methodName; } set { _methodName = value; } }

    // トリガー状態 setter プロパティの提供
    public CommonTouchTrigger trigger { get { return _trigger; } set { _trigger = value; } }
    
    // ターゲット setter プロパティの提供
    [SerializeField]    private GameObject _target;
    public GameObject target { get { return _target; } set { _target = value; } }

    [SerializeField]    private bool _includeChildren;
	
    void Start() 
    {
        // ターゲットの指定がなれけば、自身のGameObjectを設定する
        if (_target == null) { _target = gameObject; }
    }
    
    // ターゲットにSendMessageメソッド(FingineGestures用)
    public void SendTouchMessageToTarget(CommonTouch commonTouch, int fingerId)
    {
        if ((enabled == false) || (_target == null)) { return; }

	    // Recomputed from the CommonTouch's current and previous points, so it matches the
	    // deltaPoint CommonTouch gives its delegate.
	    Vector2 deltaPoint = commonTouch.touchPoint - commonTouch.touchPrevPoint;

        CommonTouchEvent eventData = new CommonTouchEvent(
                            _trigger, commonTouch, commonTouch, this, fingerId, deltaPoint);
        
        // メッセージコール
        _target.SendMessage(_methodName, eventData, SendMessageOptions.DontRequireReceiver);
        
        // Childrenオプション
        if (_includeChildren == true)
        {
	        // GetComponentsInChildren includes the target itself, so the target is
	        // skipped here as it has already received the message.
	        foreach (Transform t in _target.GetComponentsInChildren<Transform>())
			{
				if (t != null && t.gameObject != null && t.gameObject != _target)
				{
                	t.gameObject.SendMessage(_methodName, 
                	            eventData, SendMessageOptions.DontRequireReceiver);
	        	}
	        }
        }
    }
}
