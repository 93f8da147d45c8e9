/*
 * Forwards a skip to whichever of the single and ten-card gacha animations is active, calling
 * OnSkip on each active one.
 */
using UnityEngine;

public class S105_GachaAnimePanel : MonoBehaviour
{
    public S105_Animation_Gacha onceAnimation;
    public S105_Animation_Gacha tenAnimation;

    private void OnSkip()
    {
        if (onceAnimation != null && onceAnimation.gameObject.active)
        {
            onceAnimation.OnSkip();
        }
        if (tenAnimation != null && tenAnimation.gameObject.active)
        {
            tenAnimation.OnSkip();
        }
    }
}
