/*
 * Scales this object on every update by its vertical position inside a draggable panel, so rows
 * near the middle look larger. Start registers the update with UpdateManager at updateOrder, and
 * the update reads the panel's position each call.
 */
using UnityEngine;

public class S104_CardList : MonoBehaviour
{
    public int updateOrder = 0;
    /// <summary>
    /// Must be assigned, because each update reads its position without a check.
    /// </summary>
    public UIDraggablePanel target;

    private Transform mTrans;
    private UITable mTable;
    private Vector3 fromWorldPos;
    private Vector3 toWorldPos;
    public Vector3 fromScale = Vector3.one;
    public Vector3 fromPos = Vector3.one;
    public Vector3 toScale = Vector3.one;
    public Vector3 toPos = Vector3.one;

    private bool isOutRange = true;
    void Start()
    {
        this.fromWorldPos = this.transform.TransformPoint(fromPos);
        this.toWorldPos = this.transform.TransformPoint(toPos);
        UpdateManager.AddCoroutine(this, updateOrder, CoroutineUpdate);
    }

    private void CoroutineUpdate(float delta)
    {
        mTrans = this.transform;
        Vector3 pos = mTrans.localPosition;

        // The panel's y plus this object's own y gives its height relative to the panel.
        float baseY = target.transform.localPosition.y + this.transform.localPosition.y;
        float f;
        
        if (baseY >= 0 && baseY < 171) // Top
        {
            // Scale drops linearly from 1 at 0 towards 0.75 at ±170. Example: baseY 85 gives (1 −
            // 0.5)·0.25 + 0.75 = 0.875, and baseY −85 gives the same value below.
            f = ((1 - (baseY / 170f)) * .25f) + .75f;
            if (f > 1)
            {
                f = 1f;
            }
            mTrans.localScale = new Vector3(f, f, 0f);
        }
        else if (baseY < 0 && baseY > -171) // Bottom
        {
            f = ((1 - (-baseY / 170f)) * .25f) + .75f;
            if (f > 1)
            {
                f = 1f;
            }
            mTrans.localScale = new Vector3(f, f, 0f);
        }
        else
        {
            // Beyond ±171 the scale stays at 0.75; z scale is always 0.
            mTrans.localScale = new Vector3(.75f, .75f, 0f);
        }
    }
}
