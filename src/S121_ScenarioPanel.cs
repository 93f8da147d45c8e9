/*
 * Shows one scenario entry in the scenario list. Assigning scenarioInfo redraws the chapter and
 * name labels from the ScenarioMap entry for that id, and isUnread shows or hides the new icon by
 * enabling its sprite. UIRoot_S121_Scenario creates these panels, sets both properties and reads
 * scenarioInfo back on tap.
 */
using UnityEngine;

public class S121_ScenarioPanel : MonoBehaviour
{
    // Inspectorから設定
    [SerializeField] private UILabel _labelScenarioChapter;
    [SerializeField] private UILabel _labelScenarioName;
    [SerializeField]
    private UISprite _sprite_IconNew;

    // Member
    [SerializeField]
    private ProtocolService.GetScenarioList.ScenarioInfo _scenarioInfo;

    // PUBLIC     ***********************************************************************

    public ProtocolService.GetScenarioList.ScenarioInfo scenarioInfo
    {
        get
        {
            return _scenarioInfo;
        }
        set
        {
            // Null is ignored, and a value with the same scenarioId as the current one does not
            // redraw, so changed fields under an unchanged id stay unshown.
            if (value == null)
            {
                return;
            }

            if (_scenarioInfo != null)
            {
                if (_scenarioInfo.scenarioId == value.scenarioId)
                {
                    // データが同じ
                    return;
                }
            }
            _scenarioInfo = value;
            ReloadView();
        }
    }
    private void ReloadView()
    {
        if (_scenarioInfo != null)
        {
            ScenarioMap scenario = ScenarioMap.GetScenario(_scenarioInfo.scenarioId);
            if (scenario != null)
            {
                _labelScenarioChapter.text = scenario.chapter;
            }
            // When the lookup fails the name shows "-" while the chapter label keeps its earlier
            // text.
            _labelScenarioName.text = (scenario !=null)?scenario.name: "-";
        }
    }

    public bool isUnread
    {
        get
        {
            return _sprite_IconNew.enabled;
        }
        set
        {
            _sprite_IconNew.enabled = value;
        }
    }
}
