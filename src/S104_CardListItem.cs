/*
 * Scales a list item on every update by its vertical position in the nearest parent draggable
 * panel, from 1.5 at the centre down to 0.5. Start finds the panel and registers the update with
 * UpdateManager.
 */
using UnityEngine;

public class S104_CardListItem : MonoBehaviour
{
    public int updateOrder = 0;
    public UIDraggablePanel target;

    private Transform mTrans;
    private UITable mTable;

    private bool isOutRange = true;
    void Start()
    {
        // The nearest UIDraggablePanel above this object is used; the update assumes one exists.
        target = NGUITools.FindInParents<UIDraggablePanel>(gameObject);

        UpdateManager.AddCoroutine(this, updateOrder, CoroutineUpdate);
    }

    private void CoroutineUpdate(float delta)
    {
        mTrans = this.transform;
        Vector3 pos = mTrans.localPosition;

        float baseY = target.transform.localPosition.y + this.transform.localPosition.y;
        float f;
        
        if (baseY >= 0 && baseY < 171) // Top
        {
            // Scale falls linearly from 1.5 at baseY 0 towards 0.5 at ±170. Example: baseY 85
            // gives (1 − 0.5) + 0.5 = 1.0.
            f = ((1 - (baseY / 170f)) * 1f) + .5f;
            if (f > 1.5f)
            {
                f = 1.5f;
            }
            mTrans.localScale = new Vector3(f, f, 0f);
        }
        else if (baseY < 0 && baseY > -171) // Bottom
        {
            f = ((1 - (-baseY / 170f)) * 1f) + .5f;
            if (f > 1.5f)
            {
                f = 1.5f;
            }
            mTrans.localScale = new Vector3(f, f, 0f);
        }
        else
        {
            // Beyond ±171 the scale stays at 0.5, with z scale 0.
            mTrans.localScale = new Vector3(.5f, .5f, 0f);
        }
    }
}
