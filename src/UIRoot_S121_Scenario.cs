/*
 * Runs the scenario list scene. After setting up the header, footer, background and navigator it
 * waits half a second and requests the scenario list, and OnReceiveProtocol builds one
 * S121_ScenarioPanel per scenario, higher ids first. Each panel is marked unread unless its id is
 * in the comma-separated scenarioWatched PlayerPrefs string. Tapping a panel records it as read
 * locally and on the server, then starts the adventure scene for that scenario. Leaving the scene
 * destroys the panels one per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRoot_S121_Scenario : MonoBehaviour
{
    [SerializeField]
    GameObject _scenarioPanelRefab;
    [SerializeField]
    UIGrid _listGrid;
    [SerializeField]
    UIDraggablePanel _listPanel;

	// シーンチェンジ始まり
    private IEnumerator OnStartScene()
    {
        // バックグラウンドを隠す
        yield return TDSceneManager.instance.HideCustomBackground();
        // バックボタン表示・非表示
        TDSceneManager.instance.HideHeader();

        // フッターを表示
        TDSceneManager.instance.ShowFooter();

        // 背景がなければ作成します
        TDSceneManager.instance.ShowBackground();

        if (NaviCharacter.main != null)
        {
            NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);
        }

        yield return new WaitForSeconds(0.5f);

        ProtocolService.GetScenarioList service = new ProtocolService.GetScenarioList();
        // The listener is registered before the request so the reply reaches OnReceiveProtocol,
        // which removes it again.
        TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnReceiveProtocol");
        yield return TDProtocolManager.Request(service);
    }

    private IEnumerator OnReceiveProtocol(CommonProtocolEvent prt_event)
    {
        Debug.Log("OnReceiveProtocol");
        TDProtocolManager.RemoveProtocolListener(prt_event.protocolService.protocolId, gameObject, "OnReceiveProtocol");
        ProtocolService.GetScenarioList service = prt_event.protocolService as ProtocolService.GetScenarioList;

        List<S121_ScenarioPanel> _panels = new List<S121_ScenarioPanel>();
        //get all read scenarios
        string[] alreadyRead = PlayerPrefs.GetString(TDPlayerPrefKey.scenarioWatched, string.Empty).Split(',');
        ProtocolService.GetScenarioList.ScenarioInfo[] sorted = TDAlgorithm.MergeSort(service.response.scenarios,
            (ProtocolService.GetScenarioList.ScenarioInfo a, ProtocolService.GetScenarioList.ScenarioInfo b) =>
            {
                // For example, a=3 and b=5 return 2, so under the usual comparator sign rule 5 is
                // placed before 3.
                return b.scenarioId - a.scenarioId;
            });
        foreach (ProtocolService.GetScenarioList.ScenarioInfo scenarioInfo in sorted)
        {
            GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(_scenarioPanelRefab, _listGrid.transform);
            
            S121_ScenarioPanel panel = obj.GetComponent<S121_ScenarioPanel>();
            //set draggable panel
            panel.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = _listPanel;
            // Assigned after creation so the panel redraws its labels.
            panel.scenarioInfo = scenarioInfo;
            _panels.Add(panel);

            //if this scenario has been read
            bool isUnread = true;
            string scenarioIdStr = scenarioInfo.scenarioId.ToString();
            foreach (string readId in alreadyRead)
            {
                if (readId == scenarioIdStr)
                {
                    isUnread = false;
                    break;
                }
            }
            panel.isUnread = isUnread;

        }
        // 一覧を並び替える
        _listGrid.Reposition();

        yield return 0;

        //add onclick
        foreach(S121_ScenarioPanel panel in _panels)
        {
            // Each panel sends OnClick to this object's OnTapScenarioPanel, which receives the
            // panel's GameObject.
            var button = panel.gameObject.AddComponent<UIButtonMessage>();
            button.trigger = UIButtonMessage.Trigger.OnClick;
            button.target = gameObject;
            button.functionName = "OnTapScenarioPanel";
        }
    }

    /// <summary>
    /// Scene changes stay locked while the panels are destroyed one per frame. Each child is
    /// detached before Destroy because Destroy takes effect later in the frame; without detaching,
    /// childCount would not drop and the loop would not end.
    /// </summary>
    private IEnumerator OnRemoveScene()
    {
        TDSceneManager.instance.LockSceneChange();
        Transform trans = _listGrid.gameObject.transform;
        while (trans.childCount > 0)
        {
            Transform child = trans.GetChild(0);
            child.transform.parent = null;
            Destroy(child.gameObject);
			yield return 0;
        }
        TDSceneManager.instance.UnlockSceneChange();
    }
    
    private void OnTapScenarioPanel(GameObject button)
    {
        S121_ScenarioPanel panel = button != null ? button.GetComponent<S121_ScenarioPanel>() : null;
        if(panel != null && panel.scenarioInfo != null)
        {
            // already read
            string alreadyReadStr = PlayerPrefs.GetString(TDPlayerPrefKey.scenarioWatched, string.Empty);
            // An empty store gives null here rather than a one-element array, and that decides
            // whether the new id needs a leading comma.
            string[] alreadyRead = !string.IsNullOrEmpty(alreadyReadStr) ? alreadyReadStr.Split(',') : null;
            bool isRead = false;
            if (alreadyRead != null)
            {
                string scenarioIdStr = panel.scenarioInfo.scenarioId.ToString();
                foreach (string readId in alreadyRead)
                {
                    if (readId == scenarioIdStr)
                    {
                        isRead = true;
                        break;
                    }
                }
            }

            if (!isRead)
            {
                //save this scenario is already read
                alreadyReadStr += (alreadyRead == null)?panel.scenarioInfo.scenarioId.ToString(): ("," + panel.scenarioInfo.scenarioId);
                PlayerPrefs.SetString(TDPlayerPrefKey.scenarioWatched, alreadyReadStr);
                PlayerPrefs.Save();

                //notify server that this scenario is read
                ProtocolService.FinishReadingScenario protocol = new ProtocolService.FinishReadingScenario();
                protocol.request.scenarioId = panel.scenarioInfo.scenarioId;
                protocol.isUseDefaultStatusErrorHandler = false;
                protocol.isShowIndicator = false;
                TDProtocolManager.Request(protocol);
            }


            CommonDebug.Log(string.Format("ADVパート{0}章へ遷移します", panel.scenarioInfo.scenarioId));
            // ストーリーパートシーンへ遷移
            var go = new GameObject();
            S301_BootParam param = go.AddComponent<S301_BootParam>();
            param.scenarioId = panel.scenarioInfo.scenarioId;
            DontDestroyOnLoad(go);
            TDSceneManager.instance.ChangeScene(TDSceneId.S301_Adventure);
            
        }
    }

    // 戻るボタンが押された時のイベント
    private void OnTapButtonBack()
    {
        TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
    }
    
}
