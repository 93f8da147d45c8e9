/*
 * Tween that shakes its object through iTween while the tween runs, then puts it back. The first
 * update with a positive factor saves the local position and rotation and starts position and
 * rotation shakes lasting the tween's duration. Finishing stops the shakes and restores the saved
 * pose.
 */
using UnityEngine;

[AddComponentMenu("TD/Tweener/Effect_Shake")]
public class TweenShake : UITweener
{
    /// <summary>
    /// Separate from UITweener's onFinished. Awake points the base callback at onFinish, which then
    /// forwards to this field.
    /// </summary>
    public OnFinished onFinished;

    [SerializeField]
    public float power=1.0f;

    bool _isBegin = false;

    Vector3 oldPosition;
    Vector3 oldRotation;

    void Awake()
    {
        base.onFinished = new UITweener.OnFinished(onFinish);
    }

    protected override void OnUpdate( float factor, bool isFinished )
    {
        // Starts only once per run. With power 2, the shake reaches 20 on x, 40 on y and 5 around
        // z.
        if (!_isBegin && factor > 0)
        {
            _isBegin = true;
            oldPosition = gameObject.transform.localPosition;
            oldRotation = gameObject.transform.localEulerAngles;
            iTween.ShakePosition(gameObject, iTween.Hash("x", 10f * power, "y", 20f * power, "time", duration, "isLocal", true, "name", "shake"));
            iTween.ShakeRotation(gameObject, iTween.Hash("z", 2.5f * power, "time", duration, "isLocal", true, "name", "shake"));
        }

        // Both shakes share the name "shake", so one Stop call ends them. Clearing _isBegin lets a
        // replay start the shake again.
        if (isFinished)
        {
            iTween.Stop(gameObject, "shake");
            _isBegin = false;
            gameObject.transform.localPosition = oldPosition;
            gameObject.transform.localEulerAngles = oldRotation;
		}

	}

    /// <summary>
    /// Restores the saved pose a second time, then calls the component's own callback if one is
    /// set.
    /// </summary>
    protected void onFinish(UITweener tween)
    {
        gameObject.transform.localPosition = oldPosition;
        gameObject.transform.localEulerAngles = oldRotation;

        if (onFinished != null)
            onFinished(tween);

    } 

}
