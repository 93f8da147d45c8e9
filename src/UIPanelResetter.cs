/*
 * Records the panel's local position and clip range on wake, and Reset puts both back, then
 * refreshes an attached draggable panel's scrollbars.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIPanelResetter : MonoBehaviour
{
    [SerializeField] private UIPanel panel;
    
    public Vector3 defaultPosition = Vector3.zero;
    public Vector4 defaultClipRange = Vector4.zero;
    
    private void Awake()
    {
        if(panel == null) panel = GetComponent<UIPanel>();
        if(panel != null)
        {
            defaultPosition = panel.gameObject.transform.localPosition;
            defaultClipRange = panel.clipRange;
        }
    }
    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is added or reset
    /// from its menu.
    /// </summary>
    public void Reset()
    {
        if(panel != null)
        {
            panel.gameObject.transform.localPosition = defaultPosition;
            panel.transform.localPosition = defaultPosition;
            panel.clipRange = defaultClipRange;
            UIDraggablePanel draggablePanel = panel.GetComponent<UIDraggablePanel>();
            if(draggablePanel != null) draggablePanel.UpdateScrollbars(false);
        } 
    }
}
