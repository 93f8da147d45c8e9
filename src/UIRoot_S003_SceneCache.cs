/*
 * When a scene list is configured, shows the loading scene and caches each listed scene in turn,
 * advancing a count indicator after each one. It then marks the loading scene for removal on the
 * next change and routes by user state: no account goes to account title, a finished tutorial goes
 * to the main root, and otherwise to the tutorial root.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 各シーンをキャッシュして画面遷移をスムーズにします。
/// </summary> 
public class UIRoot_S003_SceneCache : MonoBehaviour
{
    /// <summary>
    /// コマンド表示ラベル
    /// </summary>
    [SerializeField()]
    private UILabel _label;

    /// <summary>
    /// キャッシュするシーンのリスト
    /// </summary>
    [SerializeField()]
    private TDSceneId[] _cacheScenes;

    /// <summary>
    /// シーン開始時に呼び出し
    /// </summary>
    /// <returns></returns>
    IEnumerator OnStartScene()
    {
        // With no list, caching is skipped and only the routing below runs.
        if (_cacheScenes != null)
        {
            // キャッシュ情報設定
            TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.LeftBottom, IndicatorProgressType.Percentage, true, false);
            TDSceneManager.instance.indicator.progress = 0;
            TDSceneManager.instance.BlockControl(false);

            // The loading scene must be fully shown before caching starts.
            yield return TDSceneManager.instance.AddScene(TDSceneId.S011_Loading, new LoadingBootParam(LoadingTarget.Other, false));
            var lScene = TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>(TDSceneId.S011_Loading);
            yield return lScene.WaitForShow();
            TDSceneManager.instance.indicator.progress = 1;

            // None entries are dropped first, so the indicator total counts only real scenes.
            var sceneList = new System.Collections.Generic.List<TDSceneId>();
            foreach(var scene in _cacheScenes)
            {
                if(scene != TDSceneId.None)
                {
                    sceneList.Add(scene);
                }
            }
            var sceneIds = sceneList.ToArray();
            TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.LeftBottom, IndicatorProgressType.Count, true, true);
            // For example, 3 scenes give progress 1, 2 and 3 of 3.
            TDSceneManager.instance.indicator.finishProgress = sceneIds.Length;
            for (int i = 0; i < sceneIds.Length; i++)
            {
                if (sceneIds[i] == TDSceneId.None)
                {
                    continue;        // Noneのときは飛ばす
                }
                yield return TDSceneManager.instance.CacheScene(sceneIds[i]);
                yield return 0; 
                TDSceneManager.instance.indicator.progress = (i +1);
            }// for (int i = 0; i < sceneIds.Length; i++)
            // Waits for the bar to visually reach the end before it is hidden.
            yield return TDSceneManager.instance.indicator.WaitForProgressComplete(0.5f);
        }// if (_cacheScenes != null)


        TDSceneManager.instance.indicator.HideIndicator();
        TDSceneRoot loadingScene = TDSceneManager.instance.GetScene(TDSceneId.S011_Loading);
        if (loadingScene != null)
        {
            // The loading scene stays up through the routing call and is removed by the next scene
            // change.
            loadingScene.isRemoveOnSceneChange = true;
        }
        // キャッシング処理終了後起動時の遷移先を決定する。
        if(TDDataManager.instance.userData.userId != 0)
        {
            // userId 0 means no account, which goes to account title; otherwise a finished
            // tutorial goes to the main root and anything else to the tutorial root.
            if (TDDataManager.instance.userData.tutorialStep >= TDTutorialStep.Finished)
            {
                TDSceneManager.instance.ChangeScene(TDSceneId.S101_Root, null);
            }
            else
            {
                TDSceneManager.instance.ChangeScene(TDSceneId.S4010_Tutorial_Root, null);
            }
        }
        else
        {
            TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title_Account, null);
        }
    }
}
