/*
 * Area panel whose new marker shows only for new entries that have info and a clear rank of 0.
 */
using UnityEngine;

public class S103_StoryPanel : S103_AreaPanelBase
{
    void Update()
    {
        if (_isNewObject != null)
        {
            _isNewObject.gameObject.SetActiveRecursively(isNew == true && info != null && info.clearRank == 0);
        }
    }

    [SerializeField]
    private UISprite _isNewObject;
}
