/*
 * Base hooks that decide which items S104_ItemSelector lists and what a selection does, plus the
 * slide animations that show and hide the selector. By default every item is shown and selectable
 * and a selection does nothing; subclasses override these virtuals. Showing and hiding lock scene
 * input with BlockControl(true) and unlock it when the selector's own slide finishes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// S104_ItemSelectorリソースの設定用スクリプトです
/// </summary>
public class S104_ItemSelectorSettings : MonoBehaviour
{
    /// <summary>
    /// アイテム一覧シーン
    /// </summary>
    [SerializeField]protected S104_ItemSelector itemSelector;

    /// <summary>
    /// アニメーションシーン
    /// </summary>
    [SerializeField]protected Animation itemMainWindow;

    /// <summary>
    /// アニメーション名
    /// </summary>
    [SerializeField]private string clipName = "S104_Card_Slide";

    /// <summary>
    /// アイテムを表示したいときに表示フラグを決める
    /// </summary>
    public virtual bool IsShowItem(List<TDItemData> source, TDItemData itemData)
    {
        return true;
    }

    /// <summary>
    /// アイテムが選択しても良い状態か判定
    /// </summary>
    public virtual bool IsCanSelectItem(TDItemData itemData)
    {
        return true;
    }

    /// <summary>
    /// アイテム選択時に呼ばれる
    /// </summary>
    public virtual void OnSelectItem(TDItemData itemData)
    {
    }
        
    /// <summary>
    /// S104_ItemSelector.prefabを表示した際に表示するアニメーションがあれば再生
    /// </summary>
    public virtual void ShowItemSelector()
    {
        if (itemSelector != null) {
            TDSceneManager.instance.BlockControl(true);
            // Showing plays the selector's clip in reverse and the main window forward; hiding
            // does the opposite.
            PlayItemSelectorAnimation(itemSelector.gameObject.GetComponent<Animation>(), true, AnimationOrTween.Direction.Reverse, OnEndShowSelector);
        }

        if (itemMainWindow != null) {
            PlayItemSelectorAnimation(itemMainWindow, true, AnimationOrTween.Direction.Forward);
        }
    }

    /// <summary>
    /// S104_ItemSelector.prefabを非表示にした際に表示するアニメーションがあれば再生
    /// </summary>
    public virtual void HideItemSelector()
    {
        if (itemSelector != null) {
            TDSceneManager.instance.BlockControl(true);
            PlayItemSelectorAnimation(itemSelector.gameObject.GetComponent<Animation>(), true, AnimationOrTween.Direction.Forward, OnEndHideSelector);
        }
        
        if (itemMainWindow != null) {
            PlayItemSelectorAnimation(itemMainWindow, true, AnimationOrTween.Direction.Reverse);
        }
    }

    /// <summary>
    /// アニメーションを再生
    /// </summary>
    private void PlayItemSelectorAnimation(Animation target, bool forward, AnimationOrTween.Direction playDirection, ActiveAnimation.OnFinished onFinished = null)
    {
        // A missing target falls back to the first Animation on this object or its children.
        if (target == null)
            target = GetComponentInChildren<Animation>();
        
        if (target != null) {
            // Both callers pass forward as true, so playDirection is used as given. A false value
            // would play the negated direction value.
            AnimationOrTween.Direction dir = forward ? (playDirection) : ((AnimationOrTween.Direction)(-(int)playDirection));
            ActiveAnimation anim = ActiveAnimation.Play(target, clipName, dir, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
            anim.eventReceiver = null;

            // Only the selector's own clip gets a callback, so input unlocks when that clip ends,
            // whatever the main window is doing.
            if (onFinished != null)
                anim.onFinished = onFinished;
        }
        
    }

    /// <summary>
    /// アイテム一覧アニメーション終了後の挙動
    /// </summary>
    protected virtual void OnEndShowSelector(ActiveAnimation anim)
    {
        TDSceneManager.instance.BlockControl(false);
    }

    /// <summary>
    /// アイテム一覧アニメーション終了後の挙動
    /// </summary>
    protected virtual void OnEndHideSelector(ActiveAnimation anim)
    {
        TDSceneManager.instance.BlockControl(false);
    }
}
