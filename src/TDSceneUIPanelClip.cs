/*
 * Awake snapshots the panel's clipping mode, clip range and softness, and OnPreStartScene writes
 * those values back, undoing any clip changes made since.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class TDSceneUIPanelClip : MonoBehaviour
{
    private UIPanel _uiPanel;
    private UIDrawCall.Clipping _clipping;
    private Vector4 _clipRange;
    private Vector2 _clipSoftness;
    
    void Awake()
    {
        _uiPanel = GetComponent<UIPanel>();
        _clipping = _uiPanel.clipping;
        _clipRange = _uiPanel.clipRange;
        _clipSoftness = _uiPanel.clipSoftness;
    }
    
    private void OnPreStartScene()
    {
        _uiPanel.clipping = _clipping;
        _uiPanel.clipRange = _clipRange;
        _uiPanel.clipSoftness = _clipSoftness;
    }
}
