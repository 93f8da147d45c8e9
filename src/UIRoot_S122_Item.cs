/*
 * Root of the item list scene. On scene start it hides the custom background and requests the item
 * list, registering a one-shot listener first so the reply is caught. The reply fills the grid
 * with panel instances. On scene removal it destroys those panels one per frame while scene
 * changes are locked.
 */
using System.Collections;
using UnityEngine;

public class UIRoot_S122_Item : MonoBehaviour
{
    [SerializeField]
    private GameObject _itemPanelRefab;
    [SerializeField]
    private UIGrid _listGrid;
    [SerializeField]
    private UIDraggablePanel _listPanel;

    
    private IEnumerator OnStartScene()
    {
        yield return TDSceneManager.instance.HideCustomBackground(true);
        var service = new ProtocolService.GetItemList();
        TDProtocolManager.AddProtocolListener(service.protocolId, this.gameObject, "OnReceiveProtocol", 0, false);
        yield return TDProtocolManager.Request(service, IndicatorPosition.Center);
    }

    private void OnReceiveProtocol(CommonProtocolEvent prt_event)
    {
        Debug.Log("OnReceiveProtocol");
        // Removing the listener on the first reply keeps later responses for the same protocol id
        // from adding more panels.
        TDProtocolManager.RemoveProtocolListener(prt_event.protocolService.protocolId, this.gameObject, "OnReceiveProtocol");
        var service = prt_event.protocolService as ProtocolService.GetItemList;


        for (int i = 0; i < 50; i++ )
        {
            var ip = (Instantiate(_itemPanelRefab) as GameObject).GetComponent<S122_ItemPanel>();
            ip.transform.parent = _listGrid.transform;
            // Reparenting preserves world scale, so the prefab's local scale is reapplied under
            // the grid.
            ip.transform.localScale = _itemPanelRefab.transform.localScale;
            // Links each panel to the draggable panel so that dragging on an item scrolls the
            // list.
            ip.GetComponent<UIDragPanelContents>().draggablePanel = _listPanel;
        }
        // Lays out all new children in one pass after they are added.
        _listGrid.Reposition();
    }

    private IEnumerator OnRemoveScene()
    {
        TDSceneManager.instance.LockSceneChange();
        var trans = this._listGrid.gameObject.transform;
        while (trans.childCount > 0)
        {
            var child = trans.GetChild(0);
            // Detaching comes first because Destroy takes effect at frame end; without it
            // childCount would not drop and GetChild(0) would keep returning the same child.
            child.transform.parent = null;
            GameObject.Destroy(child.gameObject);
            yield return 0;
        }

        TDSceneManager.instance.UnlockSceneChange(false);
    }
}
