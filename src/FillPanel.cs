/*
 * Every LateUpdate, moves this object to the target widget's position and sets its UIPanel clip
 * range to the target's scale, shrunk by _padding on each side. Both _target and a UIPanel on this
 * object are required, because neither is checked.
 */
using UnityEngine;

/// <summary>
/// FillPanel.
/// ターゲットのSizeに追従します.
/// </summary>
public class FillPanel : MonoBehaviour 
{
    /// <summary>
    /// シリアライズフィールド.
    /// </summary>
    [SerializeField] float _padding;

    /// <summary>
    /// ターゲット.
    /// </summary>
    [SerializeField] UIWidget _target;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start () {
    }

    void LateUpdate()
    {
        fit();
    }

    /// <summary>
    /// fit自身で合わせる.
    /// </summary>
    void fit()
    {
        Vector3 tragetPos       = _target.gameObject.transform.localPosition;
        Vector3 tragetSize      = _target.gameObject.transform.localScale;
        Vector2 tragetPivot     = _target.pivotOffset;

        // The target's scale is multiplied by the pivot offset plus or minus half, so a
        // pivotOffset of (-0.5, 0.5) leaves the position unchanged.
        tragetPos.x += tragetSize.x * (tragetPivot.x + 0.5f);
        tragetPos.y += tragetSize.y * (tragetPivot.y - 0.5f);

        UIPanel panel = gameObject.GetComponent<UIPanel>();

        float z = _padding * 2.0f;
        // Padding is removed from both sides: a scale of 200 by 100 with padding 5 gives a clip
        // size of 190 by 90.
        panel.clipRange = new Vector4(0, 0, (tragetSize.x - z), (tragetSize.y - z));
        gameObject.transform.localPosition = tragetPos;
    }
}
