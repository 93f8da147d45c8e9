/*
 * Tweens the alpha of every UIWidget under this object together.
 */
using UnityEngine;

[AddComponentMenu("SOLNOZO/Tweener/TweenAlphaChildren")]
public class TweenAlphaChildren : UITweener
{
    Transform mTrans;
	[SerializeField] UIWidget mWidget;

    public float from = 1f;
    public float to = 1f;

    public float alpha
	{
		get
		{
            if ( mWidget == null )
            {
                mWidget = GetComponentInChildren<UIWidget>();
            }
			return mWidget.alpha;
		}
		set
		{
            // Widgets are looked up on every set, so ones added during the tween are included; the
            // getter reads only the first widget found.
            foreach ( var widget in GetComponentsInChildren<UIWidget>() )
            {
                widget.alpha = value;
            }
		}
	}

	void Awake () 
	{
        if ( mWidget == null )
        {
            mWidget = GetComponentInChildren<UIWidget>();
        }
    }

	override protected void OnUpdate( float factor, bool isFinished )
	{
		alpha = Mathf.Lerp(from, to, factor);
	}
}
