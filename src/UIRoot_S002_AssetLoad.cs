/*
 * Downloads the asset bundle list and saves it as the new list. It compares that list with a
 * baseline list on disk to find the assets this user needs, then loads those assets one at a time
 * behind a count indicator, saving progress after each one. On the player's first visit it also
 * plays a scenario while the download runs. Three list files in the cache folder (current, new and
 * old) rotate so that an interrupted run resumes from the last saved state. After the asset pass
 * it fetches the sprite-studio list, then changes scene or removes itself, and finally calls the
 * caller's completion handler.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// アセットの読み込みの遅延を排除する為の沼シーン
/// ネットワークで取得出来るアセットリストをローカルにダウンロード
/// その後取得されたリストからアセットリストを取得してローカルに保存する
/// </summary>
public class UIRoot_S002_AssetLoad : MonoBehaviour
{
    [SerializeField()]
    private UILabel _label;

    [SerializeField()]
    private UILabel _slideLabel;
    
    [SerializeField()]
    private TDScenarioPlayer _scenarioPlayer;

    [SerializeField()]
    private TextAsset _scenario_definition;

    [SerializeField()]
    private TextAsset[] _scenario_scripts;

    /// <summary>
    /// 遷移先
    /// </summary>
    private TDSceneId _nextScene = TDSceneId.S100_Title;

    /// <summary>
    /// Number of assets loaded between forced unloads of voices and asset bundles; it keeps memory
    /// bounded during long downloads.
    /// </summary>
    [SerializeField()]
    private int _maxLoadCapacity = 10;

    /// <summary>
    /// Scene data read by OnStartScene; passing none leaves the next scene as None, so the loading
    /// and asset-load scenes are removed instead of changing scene.
    /// </summary>
    public class BootParam
    {
        public TDSceneId nextScene;
        /// <summary>
        /// When true, every cached bundle and every list file is discarded before downloading.
        /// </summary>
        public bool isClean;

        /// <summary>
        /// Invoked with handlerParameter as the very last step, after the scene change or removal
        /// has been requested.
        /// </summary>
        public System.Action<object> onCompleteLoad;
        public object handlerParameter;

        public BootParam(TDSceneId next)
        {
            nextScene = next;
        }
    }

    /// <summary>
    /// 起動処理
    /// </summary>
    /// <returns></returns>
    IEnumerator CoPlayScenario()
    {
        // The indicator position is indexed by script number: script 0 puts it bottom-left, script
        // 1 top-right.
        IndicatorPosition[] positions = { IndicatorPosition.LeftBottom, IndicatorPosition.RightMostTop };
        for (int i = 0; i < _scenario_scripts.Length; i++)
        {
            // Each script is loaded, played and waited on until Finished before the next one
            // loads, so the scripts play strictly in sequence.
            yield return _scenarioPlayer.LoadScenario(_scenario_definition.ToString(), _scenario_scripts[i].ToString());
            TDSceneManager.instance.indicator.position = positions[i];
            _scenarioPlayer.PlayScenario();
            while (_scenarioPlayer.status != TDScenarioPlayer.Status.Finished)
            {
                yield return 0;
            }
        }// for (int i = 0; i < _scenario_scripts.Length; i++)
    }

    /// <summary>
    /// シーン開始時に呼び出し
    /// </summary>
    IEnumerator OnStartScene(TDSceneEvent ev)
    {

        // A missing or wrongly typed event payload gives null here and falls to the None branch.
        BootParam parameter = ev.data as BootParam;
        _slideLabel.text = string.Empty;
        bool isClean = false;
        if (parameter != null)
        {
            _nextScene = parameter.nextScene;
            isClean = parameter.isClean;
        }
        else
        {
            _nextScene = TDSceneId.None;
        }

        if (isClean)
        {
            _slideLabel.text = "遊戲資料刷新中。建議您在網路順暢的環境中下載。若使用Wi-fi環境，將需要大約15分鐘";
        }
        else
        {
            _slideLabel.text = "遊戲資料下載。建議您在網路順暢的環境中下載。初次下載需花費10分鐘。";
        }


        // Hidden until the first-visit branch turns it on again.
        _scenarioPlayer.gameObject.SetActiveRecursively(false);

        // リストファイル取得
        string url = TDSystemSetting.path_assetbundles + AssetBundleLoader.dllistname +
            "?" + System.DateTime.Now.ToString("yyMMddHHmmss");

        // The current time in the query string changes the URL every second, so each fetch gets a
        // fresh response rather than a cached one.
        WWW www = new WWW(url);
        yield return www;

        // On a failed list fetch the whole asset pass is skipped; the sprite-studio fetch below
        // still runs.
        if (www.error == null)
        {
            // current is the list from the last completed run, new is the list just downloaded,
            // and old is the baseline the update is compared against.
            string currentListPath = TDFileUtility.cachePath + "/downloadList.dl";
            string newListPath = TDFileUtility.cachePath + "/downloadList_new.dl";
            string oldListPath = TDFileUtility.cachePath + "/downloadList_old.dl";
            // A clean run unloads all bundles, clears the engine cache and the loader's
            // dictionaries, then deletes all three lists so no baseline from a previous run
            // remains.
            if (isClean)
            {
                Debug.Log("アセットをクリーンして再ダウンロード");
                TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.LeftBottom, IndicatorProgressType.Percentage,true,false);
                TDSceneManager.instance.indicator.progress = 0.1f;
                AsyncOperation op = AssetBundleLoader.instance.UnloadAssets();
                while (!op.isDone)
                {
                    // Maps the unload progress (0 to 1) into the 0.1 to 0.2 band of the bar; for
                    // example, op.progress 0.5 gives 0.1 + 0.05 = 0.15.
                    TDSceneManager.instance.indicator.progress = 0.1f + op.progress / 10;
                    yield return 0;
                }
                TDSceneManager.instance.indicator.progress = 0.2f;
                yield return 0;
                Caching.CleanCache();
                TDSceneManager.instance.indicator.progress = 0.5f;
                yield return 0;
                AssetBundleLoader.instance.assets.Clear();
                AssetBundleLoader.instance.autoUnload.Clear();
                TDSceneManager.instance.indicator.progress = 0.7f;
                yield return 0;
                //クリーンで最初からやり直し
                if (System.IO.File.Exists(currentListPath))
                {
                    System.IO.File.Delete(currentListPath);
                }
                if (System.IO.File.Exists(newListPath))
                {
                    System.IO.File.Delete(newListPath);
                }
                if (System.IO.File.Exists(oldListPath))
                {
                    System.IO.File.Delete(oldListPath);
                }
                TDSceneManager.instance.indicator.progress = 1.0f;
                yield return TDSceneManager.instance.indicator.WaitForProgressComplete(0.1f);
                TDSceneManager.instance.indicator.HideIndicator();
            }
            else
            {
                Debug.Log("アセットをクリーンせずにダウンロード");
                // If old is absent, the last completed list becomes the baseline. If old still
                // exists, an earlier run stopped before its cleanup, so that old list (already
                // updated per asset) stays as the baseline and current is dropped. Either way
                // current is gone, which lets the final copy succeed without overwriting.
                if (System.IO.File.Exists(newListPath))
                {
                    System.IO.File.Delete(newListPath);
                }
                if (!System.IO.File.Exists(oldListPath))
                {
                    if (System.IO.File.Exists(currentListPath))
                    {
                        System.IO.File.Copy(currentListPath, oldListPath);
                        System.IO.File.Delete(currentListPath);
                    }
                }
                else if (System.IO.File.Exists(currentListPath))
                {
                    //old ファイルが存在しているとき
                    System.IO.File.Delete(currentListPath);
                }
            }
            var bytes = www.bytes;
            // Written before the DownloadList objects below read it from newListPath.
            TDFileUtility.SaveCacheFile("downloadList_new.dl", bytes);

            // The baseline list is updated and saved after each asset, so an interrupted run
            // restarts with the finished assets already recorded.
            var oldList = new DownloadList(oldListPath);
            var newList = new DownloadList(newListPath);
            var abl = AssetBundleLoader.instance;
            abl.dlList = newList;

            // ロード対象の取得
            int targetDlNo = -1;
            // Level and grade stay 1 unless the tutorial is finished.
            int level = 1;
            int grade = 1;
            TDUserData ud = TDDataManager.instance.userData;

            // Download set choice: userId 0 gives set 0; an unfinished tutorial gives 1, 2, 5 or 7
            // by affiliation; a finished tutorial gives 3, 4, 6 or 8 and also uses the user's
            // level and grade. An affiliation not listed leaves -1.
            if (ud.userId == 0)
            {
                targetDlNo = 0;
            }
            else if (ud.tutorialStep < TDTutorialStep.Finished)
            {
                switch ((TDAffiliationCode)ud.affiliation)
                {
                    case TDAffiliationCode.Ferarudo:
                        targetDlNo = 1;
                        break;
                    case TDAffiliationCode.Randim:
                        targetDlNo = 2;
                        break;
                    case TDAffiliationCode.Gritennia:
                        targetDlNo = 5;
                        break;
                    case TDAffiliationCode.Murakumo:
                        targetDlNo = 7;
                        break;
                }
            }
            else
            {
                switch ((TDAffiliationCode)ud.affiliation)
                {
                    case TDAffiliationCode.Ferarudo:
                        targetDlNo = 3;
                        break;
                    case TDAffiliationCode.Randim:
                        targetDlNo = 4;
                        break;
                    case TDAffiliationCode.Gritennia:
                        targetDlNo = 6;
                        break;
                    case TDAffiliationCode.Murakumo:
                        targetDlNo = 8;
                        break;
                }

                level = ud.level;
                grade = ud.gradeId;
            }

            var assets = DownloadList.GetNeedUpdateAssets(newList, oldList, targetDlNo, level, grade);
            Debug.Log("Asset:" + assets.Count + "件のファイルが更新されています");

            if (assets.Count > 0)
            {
                // 件数取得
                int loadCount = 0;

                // When this returns true the scenario plays; the loading scene receives the
                // negated value.
                bool isPlayScenario = TDPlayerPrefKey.SetOpenSceneFlag(TDSceneId.S002_AssetLoad);
                LoadingBootParam bootParam = new LoadingBootParam(LoadingTarget.AssetLoad, isPlayScenario == false);
                yield return TDSceneManager.instance.AddScene(TDSceneId.S011_Loading, bootParam);
                var lScene = TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>(TDSceneId.S011_Loading);
                yield return lScene.WaitForShow();


                if (isPlayScenario)
                {
                    // 初回起動の場合はアセット、未起動を追加し、キャッシャーして再生する
                    abl.LoadAsset(TDAssetName.GetCharacterAtlas(1), null, null, null, null, false, true);
                    abl.LoadAsset(TDAssetName.GetCharacterAtlas(2), null, null, null, null, false, true);
                    abl.LoadAsset(TDAssetName.GetCharacterAtlas(10), null, null, null, null, false, true);
                    abl.LoadAsset(TDAssetName.GetCharacterAtlas(14), null, null, null, null, false, true);


                    _scenarioPlayer.gameObject.SetActive(true);
                    // The scenario runs as its own coroutine while this coroutine keeps loading
                    // assets.
                    StartCoroutine(CoPlayScenario());
                }

                TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.LeftBottom, IndicatorProgressType.Count, true, true);
                TDSceneManager.instance.BlockControl(false);
                // The indicator counts in assets, so progress is the number of assets loaded so
                // far.
                TDSceneManager.instance.indicator.finishProgress = assets.Count;
                // Counts down to the next unload. With a capacity of 10 and 25 assets, unloads
                // happen after the 10th and 20th assets, and the final block handles the last 5.
                // With exactly 20 assets, the counter resets to 10 and no extra unload runs.
                int releaseCount = _maxLoadCapacity;
                foreach (var info in assets)
                {

                    // Each asset finishes loading before it is recorded in the baseline, so a
                    // recorded asset was fully loaded.
                    yield return abl.LoadAsset(info.assetName, null, null, null, null, true, true);
                    oldList.UpdateAssetInfo(info);

                    loadCount++;
                    TDSceneManager.instance.indicator.progress = loadCount;
                    if (--releaseCount <= 0)
                    {
                        TDSoundManager.Instance.UnloadVoice();
                        releaseCount = _maxLoadCapacity;
                        var op = abl.UnloadAssets();
                        while (!op.isDone)
                        {
                            yield return 0;
                        }
                    }

                    oldList.SaveAssetInfos();
                }

                // Releases whatever was loaded since the last periodic unload.
                if (releaseCount < _maxLoadCapacity)
                {
                    TDSoundManager.Instance.UnloadVoice();
                    var op = abl.UnloadAssets();
                    while (!op.isDone)
                    {
                        yield return 0;
                    }
                }
                TDSceneManager.instance.indicator.progress = assets.Count;
                yield return TDSceneManager.instance.indicator.WaitForProgressComplete(0.1f);
                // The download can finish before the scenario does; the scene waits here until
                // playback ends.
                while (isPlayScenario && _scenarioPlayer.status != TDScenarioPlayer.Status.Finished)
                {
                    yield return 0;
                }
                // PlayerPrefs are saved only when this second call returns true.
                if (TDPlayerPrefKey.SetOpenSceneFlag(TDSceneId.S002_AssetLoad))
                {
                    PlayerPrefs.Save();
                }

                TDSceneManager.instance.indicator.HideIndicator();
            }
            // Promotes the downloaded list to current and removes the old baseline. This marks the
            // update complete, so the next run starts from current again.
            if (System.IO.File.Exists(newListPath))
            {
                System.IO.File.Copy(newListPath, currentListPath);
                System.IO.File.Delete(newListPath);
            }
            if (System.IO.File.Exists(oldListPath))
            {
                System.IO.File.Delete(oldListPath);
            }
        }
        else
        {
            Debug.LogWarning(www.error + "[" + www.url + "]");
        }


        //spritestudioのリスト取得
        url = TDSystemSetting.path_download + "unit/" + TDUnitManager.sslistname +
        "?" + System.DateTime.Now.ToString("yyMMddHHmmss");

        // Second download: the sprite-studio list is cached to disk and handed to the unit
        // manager. A failure only logs a warning.
        www = new WWW(url);
        yield return www;

        if (www.error == null)
        {
            var bytes = www.bytes;
            string ssPath = TDFileUtility.cachePath + "/spriteStudio.csv";
            TDFileUtility.SaveCacheFile("spriteStudio.csv", bytes);
            var ssList = new SpriteStudioList(ssPath);
            TDUnitManager.instance.ssList = ssList;
        }
        else
        {
            Debug.LogWarning("SSListFileNotFound:" + url + ":" + www.error);
        }


        TDSceneManager.instance.indicator.HideIndicator();

        // None comes from a missing BootParam; in that case both the loading scene and this scene
        // are removed.
        if (_nextScene != TDSceneId.None)
        {
            TDSceneManager.instance.ChangeScene(_nextScene, null);
        }
        else
        {
            TDSceneManager.instance.RemoveScene(TDSceneId.S011_Loading);
            TDSceneManager.instance.RemoveScene(TDSceneId.S002_AssetLoad);
        }

        // Runs after the scene change or removal has been requested.
        if (parameter != null && parameter.onCompleteLoad != null)
        {
            parameter.onCompleteLoad.Invoke(parameter.handlerParameter);
        }
    }
}
