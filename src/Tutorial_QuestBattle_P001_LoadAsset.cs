/*
 * Loads the assets for a tutorial quest battle under a loading scene and a progress indicator,
 * then hands control back to the quest UI root. OnUpdateMainPhase starts the LoadAsset coroutine
 * once the application is initialized. LoadAsset steps through AssetLoadPhase states until End.
 * NextPhase is the only place that advances the phase and sets the indicator progress. It is
 * called from the coroutine itself, from LoadTutorialAreaScript, and from the OnLoadComplete
 * callback of the stage-background bundle load. After End, the loading scene waits for its voice
 * and fade, is removed, and UpdatePhase moves the quest to its next phase.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using TowerDefense.Common;
using TowerDefense.Distributions;
using Utility;

public class Tutorial_QuestBattle_P001_LoadAsset : Tutorial_QuestBattle_P000_Base
{
    /// <summary>
    /// Phases are visited strictly in declared order, because each NextPhase case names exactly one
    /// successor; adding a phase means adding both a LoadAsset case and a NextPhase case.
    /// </summary>
    enum AssetLoadPhase
    {
        None,
        CheckDatas,
        LoadAreaScript,
        LoadStageBackground,
        LoadUnit,
        LoadEffect,
        LoadLeaderCard,
        End
    }
    
    /// <summary>
    /// Set once the loading coroutine has been started, so later frames only refresh the status
    /// text and never start a second coroutine.
    /// </summary>
    private bool _loadAsset = false;
    private AssetLoadPhase _alPhase = AssetLoadPhase.None;
    
    #region Prefab変数
    [SerializeField] private S201_LeaderSkillEffect leaderEffect;
    /// <summary>
    /// Indexed 0 to 4 by LoadTutorialAreaScript, one entry per tutorial quest battle step, so it
    /// needs at least five entries for those steps.
    /// </summary>
    [SerializeField] private TextAsset[] _areaScripts;
    #endregion
    
    protected override void OnStartMainPhase ()
    {
        _s201_Quest = gameObject.GetComponent<UIRoot_S4030_Tutorial_QuestBattle>();
    }
    
    /// <summary>
    /// Runs every frame: the status string is always rewritten, but loading begins only on the
    /// first frame where TDApplication.isInitialized is true, with pause and speed-up disabled
    /// beforehand.
    /// </summary>
    protected override void OnUpdateMainPhase ()
    {
        // The result is the quest phase and load phase joined by a colon, for example
        // "SomePhase:LoadUnit".
        _s201_Quest.loadingStatus = _s201_Quest.phase.ToString() +
            ":" +  _alPhase.ToString();
        
        if (_loadAsset) {
            return;
        }
        
        if (TDApplication.isInitialized) {
            var ui = Tutorial_QuestBattle_UIRoot_Quest.instance;
            ui.pauseButton.isEnabled = false;
            ui.speedUpButton.isEnabled = false;
            
            _loadAsset = true;
            _alPhase = AssetLoadPhase.CheckDatas;
            StartCoroutine(LoadAsset ());
        }
    }
    
    /// <summary>
    /// The loading scene and indicator are shown first, and input is unblocked before the phase
    /// loop runs.
    /// </summary>
    private IEnumerator LoadAsset ()
    {
        yield return TDSceneManager.instance.HideCustomBackground (true);
        
        yield return TDSceneManager.instance.AddScene (TDSceneId.S011_Loading, 
            new LoadingBootParam (LoadingTarget.Quest, true));
        
        yield return TDSceneManager.instance.indicator.ShowIndicator
            (Indicator.Mode.Loading, IndicatorPosition.LeftBottom,
            IndicatorProgressType.Percentage, true, false);
        
        // タッチをブロックを解除してロードする
        TDSceneManager.instance.BlockControl (false);
        
        var abl     = AssetBundleLoader.instance;
        var qm      = TDQuestManager.instance;
        var um      = TDUnitManager.instance;
        var em      = TDEffectManager.instance;
        var userData = TDDataManager.instance.userData;
        
        // Every case advances _alPhase through NextPhase, either directly or through a callback; a
        // case that does not advance it is simply run again on the next pass.
        while (_alPhase != AssetLoadPhase.End) {
            switch (_alPhase) {
            case AssetLoadPhase.CheckDatas: {
                // An empty deck aborts the whole load: the scene switches to the title and the
                // coroutine ends without reaching UpdatePhase.
                if (userData.deckData.Count == 0) {
                    Debug.Log ("デッキにカードが一枚も含まれていません");
                    TDSceneManager.instance.ChangeScene (TDSceneId.S100_Title, null);
                    yield break;
                }
                NextPhase();
            }
            break;
            case AssetLoadPhase.LoadAreaScript: {
                // These rates are set before the area script loads; PreStart later uses
                // startupManaRate to scale the starting mana, so 1f means starting at full mana.
                qm.startupManaRate = 1f;
                qm.manaRecovoryRate = 0.01f;
				LoadTutorialAreaScript ();
            }
                break;
            case AssetLoadPhase.LoadStageBackground: {
                string fieldName = qm.fieldName;
                // This case never calls NextPhase itself; the phase moves on only when
                // OnLoadComplete runs for this bundle.
                yield return abl.LoadAsset 
                    (fieldName, new AssetBundleLoader.LoadAssetHandler(OnLoadComplete));
            }
            break;
            case AssetLoadPhase.LoadUnit: {
                yield return StartCoroutine (qm.CoLoadUnit ());
                NextPhase ();
            }
            break;
            case AssetLoadPhase.LoadEffect: {
                yield return StartCoroutine (qm.CoLoadEffect ());
                yield return TDQuestManager.instance.LoadRangedAtlas ();
                NextPhase ();
            }
            break;
            case AssetLoadPhase.LoadLeaderCard: {
                var leaderCard = leaderEffect.leaderCard;
                // The texture request is followed by polling isLoadComplete each frame, so the
                // phase does not finish until the card image is ready.
                yield return leaderCard.LoadTexture(userData.leaderCard.cardId,Card.CardSize.L,false);
                while (!leaderCard.isLoadComplete) {
                    yield return false;
                }
                
                leaderCard.transform.parent.gameObject.SetActiveRecursively (false);
                var leaderSkill = SkillMap.GetSkill(userData.leaderCard.leaderSkillId);
				// Each character of the skill name gets its own label placed 50 units apart from x
				// = 60, so a three-character name sits at 60, 110 and 160.
				var x = 60.0f;
                if( null != leaderSkill) {
                    string sName = leaderSkill.skillName;
                    for(int index=0; index<sName.Length; index++) {
                        GameObject nameObj = 
                            TDGameObjectUtility.CreateObjectFromPrefab 
                                (leaderEffect.leaderSkillNamePrefab, 
                                 leaderEffect.leaderSkillNameParent);
                            
                        UILabel label = nameObj.GetComponent<UILabel>();
                        
                        if( label) {
                            string text = sName.Substring(index,1);
                            label.text = text;
                            
                            // One frame passes after the label text is set and before it is
                            // positioned and deactivated.
                            yield return false;
                            
                            nameObj.transform.localPosition = new Vector3(x,0,0);
                            x += 50.0f;
                            
							TweenScale tw = nameObj.GetComponent<TweenScale>();
							nameObj.SetActiveRecursively(false);
							
							if( tw != null ) {
								// Only labels that carry a TweenScale are collected; they are left
								// inactive here for the leader skill effect to use.
								leaderEffect.leaderSkillNames.Add (tw);
							}
                        }
                    }
                }
                NextPhase();
            }
            break;
            }
        }
        // The last NextPhase leaves progress at 0.9, so it is set to 1 here and the indicator is
        // given time to reach it before hiding.
        TDSceneManager.instance.indicator.progress = 1f;
        yield return TDSceneManager.instance.indicator.WaitForProgressComplete(0.1f);
        TDSceneManager.instance.indicator.HideIndicator();
        
        // The loading scene is removed only after its voice (up to 15 seconds) and fade both
        // complete, and only then does the quest phase advance.
        yield return TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>
            (TDSceneId.S011_Loading).WaitForVoice(15.0f, true);
        
        yield return TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>
            (TDSceneId.S011_Loading).WaitForFade(true,0.50f);
        
        TDSceneManager.instance.RemoveScene (TDSceneId.S011_Loading);
        
        _s201_Quest.UpdatePhase();
    }
    /// <summary>
    /// Picks the area script that matches the current tutorial step. For any other step, area stays
    /// null and is passed on unchanged. NextPhase is then called whatever the result.
    /// </summary>
    private void LoadTutorialAreaScript()
    {
        TextAsset	area = null;
        switch(TDDataManager.instance.userData.tutorialStep) {
            case TDTutorialStep.T02_QuestBattle_01:
                area = _areaScripts[0];
                break;
            case TDTutorialStep.T03_QuestBattle_02:	
                area = _areaScripts[1];
                break;
            case TDTutorialStep.T04_QuestBattle_03:	
                area = _areaScripts[2];
                break;
            case TDTutorialStep.T05_QuestBattle_04:	
                area = _areaScripts[3];
                break;
            case TDTutorialStep.T07_QuestBattle_05:	
                area = _areaScripts[4];
                break;
        }
        TDQuestManager.instance.LoadAreaScript (area);
        NextPhase();
    }

    /// <summary>
    /// Handler for the stage-background bundle. It is wired only in LoadStageBackground, and it
    /// builds a stage only when _alPhase is still in that phase.
    /// </summary>
    private void OnLoadComplete (UnityEngine.Object ab, object data = null)
    {
        var qm = TDQuestManager.instance;
        Transform wall = null;
        Transform floor = null;
        
        // ロードしたアセットがない場合
        if (ab == null) {
            // A missing asset is logged, but loading continues to the next phase without a stage.
            Debug.LogError ("アセットのロードに失敗しています");
            NextPhase ();
            return;
        }
        
        switch (_alPhase) {
        case AssetLoadPhase.LoadStageBackground: {
            var prefab  = ab as GameObject;
            var stage   = TDGameObjectUtility.CreateObjectFromPrefab (prefab, _s201_Quest.stageRoot.transform);
            wall   = stage.transform.FindChild ("Wall");
            floor  = stage.transform.FindChild ("Floor");
            // The layout adjustments apply only if the prefab has both a "Wall" and a "Floor"
            // child; otherwise the stage is kept as instantiated.
            if (null != wall && null != floor)
            {
                stage.transform.localPosition = new Vector3(-115f,-55f, 22f);
                
                var wallScale   = wall.localScale;
                var wallPos     = wall.localPosition;
                
                wallScale.x = 1550f;
                wallScale.z = 160f;
                
                // With a width of 1550 this puts the wall at x = -775, moving it left by half its
                // scaled width.
                wallPos.x   = (wallScale.x / 2f) * -1f;
                
                wall.localScale     = wallScale;
                wall.localPosition  = wallPos;
                
                
                var floorScale  = floor.localScale;
                var floorPos    = floor.localPosition;
                
                floorScale.x = 1550f;

                floorPos.x = (floorScale.x / 2f) * -1f;
                
                // The floor is tilted 20 degrees about the left axis; the position shifts below
                // compensate for that tilt.
                floor.Rotate (Vector3.left * 20);
                
                
                // 20度の0.34906585ラジアンを計算要素として利用してポジションをシフトさせる
                floorPos.y -= Mathf.Sin(0.34906585f) * floorScale.z;
                // For example, if floorScale.z is 100, y drops by about 34.2 and z rises by about
                // 6.0.
                floorPos.z += (1 - Mathf.Cos(0.34906585f)) * floorScale.z;
                
                // Fixed extra offsets of 2 on y and 1 on z are added after the trigonometric
                // shift.
                floorPos.y += 2;
                floorPos.z += 1;
                
                floor.localScale    = floorScale;
                floor.localPosition = floorPos; 
            }
            

            }   break;
        default: break;
        }
        
        NextPhase ();
    }
    /// <summary>
    /// Advances one phase and sets the indicator to a cumulative fraction: 0.1, 0.2, 0.3, 0.55,
    /// 0.75, then 0.9 when entering End. Called in End or None, it does nothing.
    /// </summary>
    private void NextPhase ()
    {
        switch (_alPhase) {
        case AssetLoadPhase.CheckDatas: {
            TDSceneManager.instance.indicator.progress = 0.1f;
            _alPhase = AssetLoadPhase.LoadAreaScript; }
            break;
        case AssetLoadPhase.LoadAreaScript: {
            TDSceneManager.instance.indicator.progress = 0.2f;
            _alPhase = AssetLoadPhase.LoadStageBackground; }
            break;
        case AssetLoadPhase.LoadStageBackground: {
            TDSceneManager.instance.indicator.progress = 0.3f;
            _alPhase = AssetLoadPhase.LoadUnit; }
            break;
        case AssetLoadPhase.LoadUnit: {
            TDSceneManager.instance.indicator.progress = 0.55f;
            _alPhase = AssetLoadPhase.LoadEffect; }
            break;
        case AssetLoadPhase.LoadEffect: {
            TDSceneManager.instance.indicator.progress = 0.75f;
            _alPhase = AssetLoadPhase.LoadLeaderCard; }
            break;
        case AssetLoadPhase.LoadLeaderCard: {
            TDSceneManager.instance.indicator.progress = 0.90f;
            _alPhase = AssetLoadPhase.End; }
            break;
        }
    }
}
