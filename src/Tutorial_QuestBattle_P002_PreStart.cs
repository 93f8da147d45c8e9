/*
 * Runs the pre-battle sequence of a tutorial quest battle, from setting up player data through
 * dealing the opening hand, and then hands control back to the quest UI root. OnUpdateMainPhase
 * starts the prestart coroutine once the application is initialized. That coroutine loops over
 * PrestartPhase values, raising onStartPhase and onFinishPhase around each one and waiting while
 * updateLocker is locked. NextPhase moves strictly from one phase to the next. The phases share
 * state through fields: the camera positions are written by CoFadeCamera and read by CoMoveCamera,
 * and _bgmLoadFinished is set by the OnLoadedBGM callback. Reward drops for each tutorial step
 * come from CreateRewardItemInfo and are attached to drop-item slots of monster events.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TowerDefense.Common;
using Utility;
using TowerDefense.Distributions;

public class Tutorial_QuestBattle_P002_PreStart : Tutorial_QuestBattle_P000_Base
{
    /// <summary>
    /// WaitStart has no case in prestart, so it only raises the start and finish events before
    /// NextPhase moves on to End.
    /// </summary>
    public enum PrestartPhase
    {
        None,
        InitializeData,
        ShowMenu,
        FadeCamera,
        MoveCamera,
        ShowCondition,
        UpdateStatus,
        DealCard,
        WaitStart,
        End
    }
    
    #region Prefab変数
    [SerializeField] private Shader _cardShader;
    #endregion
    
    private bool _prestart = false;
    private PrestartPhase _psPhase = PrestartPhase.None;
    /// <summary>
    /// Reset before the BGM bundle is requested and set by OnLoadedBGM, whether or not the asset
    /// loaded, so the wait in InitializeData can end.
    /// </summary>
    private bool _bgmLoadFinished;
    /// <summary>
    /// Raised for every phase, including WaitStart, with the phase value current at that moment;
    /// handlers receive the phase before NextPhase advances it.
    /// </summary>
    public event Action<PrestartPhase> onStartPhase;
    public event Action<PrestartPhase> onFinishPhase;
    
    [SerializeField]
    private S201_ConditionWindow _conditionWindow = null;
    
    [SerializeField]
    private S201_BattleCondition _battleCond;
    
    [SerializeField]
    private UISprite _colorPanel = null;
    
    /// <summary>
    /// Written by CoFadeCamera: the camera position before the leftward shift and the position
    /// after it. CoMoveCamera slides between them, so it must run after CoFadeCamera.
    /// </summary>
    private Vector3 cameraDefaultPosition;
    private Vector3 cameraMovedPosition;
    
    /// <summary>
    /// Distance the camera is moved left in CoFadeCamera before sliding back to its original spot.
    /// </summary>
    private static float cameraLeftShift = 200f;
    
    protected override void OnStartMainPhase ()
    {
        _s201_Quest = gameObject.GetComponent<UIRoot_S4030_Tutorial_QuestBattle>();
    }
    
    /// <summary>
    /// Runs every frame to refresh the status text; the _prestart flag ensures the coroutine is
    /// started only once, on the first frame the application is initialized.
    /// </summary>
    protected override void OnUpdateMainPhase ()
    {
        _s201_Quest.loadingStatus = _s201_Quest.phase.ToString() +
            ":" + _psPhase.ToString();
        
        if (_prestart) {
            return;
        }
        
        if (TDApplication.isInitialized) {
            _prestart = true;
            _psPhase = PrestartPhase.InitializeData;
            StartCoroutine (prestart());
        }
    }
    
    /// <summary>
    /// Builds the reward list for the current tutorial step. Each entry targets a drop group by
    /// groupId and carries vm, a cardId, or both. Any other step returns null.
    /// </summary>
    private ProtocolStruct.QuestGetItemInfo[] CreateRewardItemInfo ()
    {
        ProtocolStruct.QuestGetItemInfo[] groupItems = null;
        
        switch (TDDataManager.instance.userData.tutorialStep) {
            case TDTutorialStep.T02_QuestBattle_01: {
                
                // GetCard is asked for ids 11 to 15 here; later steps each use one of the same
                // ids.
                var	card1 = TDDataManager.instance.userData.GetCard(11);
                var	card2 = TDDataManager.instance.userData.GetCard(12);
                var	card3 = TDDataManager.instance.userData.GetCard(13);
                var	card4 = TDDataManager.instance.userData.GetCard(14);
                var card5 = TDDataManager.instance.userData.GetCard(15);
                
                // A missing card falls back to cardId 1, so every entry still has a card id.
                groupItems = new ProtocolStruct.QuestGetItemInfo[] {
                    new ProtocolStruct.QuestGetItemInfo { groupId = 1, vm = 1000, cardId = (card1==null)?1:card1.cardId,	},
                    new ProtocolStruct.QuestGetItemInfo { groupId = 2, vm = 1000, cardId = (card2==null)?1:card2.cardId,	},
                    new ProtocolStruct.QuestGetItemInfo { groupId = 3, vm = 1000, cardId = (card3==null)?1:card3.cardId,	},
                    new ProtocolStruct.QuestGetItemInfo { groupId = 4, vm = 1000, cardId = (card4==null)?1:card4.cardId,	},
                    new ProtocolStruct.QuestGetItemInfo { groupId = 5, vm = 1000, cardId = (card5==null)?1:card5.cardId,	},
                };
                
            }	break;
            
            case TDTutorialStep.T03_QuestBattle_02: {

                var	card1 = TDDataManager.instance.userData.GetCard(12);
                
                groupItems = new ProtocolStruct.QuestGetItemInfo[] {
                    new ProtocolStruct.QuestGetItemInfo { groupId = 1, cardId = (card1==null)?1:card1.cardId	},
                    new ProtocolStruct.QuestGetItemInfo { groupId = 2, vm=400 },
                };
            }	break;
                
            case TDTutorialStep.T04_QuestBattle_03: {
                
                var	card1 = TDDataManager.instance.userData.GetCard(13);
                
                groupItems = new ProtocolStruct.QuestGetItemInfo[] {
                    new ProtocolStruct.QuestGetItemInfo { groupId = 1, vm=500 },
                    new ProtocolStruct.QuestGetItemInfo { groupId = 2, vm=500 },
                    new ProtocolStruct.QuestGetItemInfo { groupId = 3, cardId  = (card1==null)?1:card1.cardId },
                };
            }   break;
                
            case TDTutorialStep.T05_QuestBattle_04: {
                
                var	card1 = TDDataManager.instance.userData.GetCard(14);
                
                groupItems = new ProtocolStruct.QuestGetItemInfo[] {
                    new ProtocolStruct.QuestGetItemInfo { groupId = 1, vm=500 },
                    new ProtocolStruct.QuestGetItemInfo { groupId = 2, vm=500 },
                    new ProtocolStruct.QuestGetItemInfo { groupId = 3, cardId  = (card1==null)?1:card1.cardId },
                    new ProtocolStruct.QuestGetItemInfo { groupId = 4, vm=500 },
                };
            }   break;
                
            case TDTutorialStep.T07_QuestBattle_05: {
                
                var	card1 = TDDataManager.instance.userData.GetCard(15);
                
                groupItems = new ProtocolStruct.QuestGetItemInfo[] {
                    new ProtocolStruct.QuestGetItemInfo { groupId = 1, vm=500 },
                    new ProtocolStruct.QuestGetItemInfo { groupId = 2, vm=500 },
                    new ProtocolStruct.QuestGetItemInfo { groupId = 3, vm=500 },
                    new ProtocolStruct.QuestGetItemInfo { groupId = 4, vm=500 },
                    new ProtocolStruct.QuestGetItemInfo { groupId = 5, cardId  = (card1==null)?1:card1.cardId },
                };
            }   break;
                
            default:
                break;
        }
        
        return groupItems;
    }
    

    /// <summary>
    /// Every phase repeats the same pattern: start event, lock wait, phase work, finish event, lock
    /// wait, advance. UpdatePhase runs only once End is reached.
    /// </summary>
    private IEnumerator prestart ()
    {
        while (_psPhase != PrestartPhase.End) {
            if (null != onStartPhase) {
                onStartPhase(_psPhase);//フェーズ開始
            }

            #region 更新とToggle
            
            // No phase work begins while updateLocker is locked; the same wait repeats after the
            // finish event, before advancing.
            while (updateLocker.isLocked) {
                yield return 0;//ロックされてます。本来はPrefabAPIのロードチェックは必要なさそう。
            }
            
            switch (_psPhase) {
                case PrestartPhase.InitializeData: {
                    _colorPanel.gameObject.SetActiveRecursively(true);
                    // ユーザーステータスの初期化
                    TDQuestManager qm = TDQuestManager.instance;
                    S201_QuestUserData data = qm.userData;
                    // The quest deck is rebuilt from the saved user data and guest info before
                    // life and mana are set, since both depend on the maximums it produces.
                    data.InitializeDeck (TDDataManager.instance.userData,TDQuestManager.instance.guestInfo, true);
                    data.life = data.lifeMax;
                    // Starting mana is manaMax scaled by startupManaRate, which the load-asset
                    // phase set to 1, so the battle begins at full mana.
                    data.mana = data.manaMax * qm.startupManaRate;
                    
                    // Maps a drop group to the PopMonster and PopBoss event details in it, in
                    // event-list order. Bosses also count toward totalEnemyCount, while Minion
                    // events only raise minionCount.
                    var groups = new Dictionary<int, List<S201_AreaEvenDetail_DropItemBase>> ();
                    foreach (S201_AreaEventData e in TDQuestManager.instance.eventList) {
                        switch (e.type) {
                            case AreaEventType.PopMonster:
                            case AreaEventType.PopBoss: // モンスターの出現
                                if (e.type == AreaEventType.PopBoss) {
                                    qm.totalBossCount++;
                                }
                                qm.totalEnemyCount++;
                                var ed = e.detail as S201_AreaEvenDetail_DropItemBase;
                                if (!groups.ContainsKey (ed.group)) {
                                    groups.Add (ed.group, new List <S201_AreaEvenDetail_DropItemBase>());
                                }
                                groups[ed.group].Add (ed);
                                break;
                            case AreaEventType.Minion: // ミニオンの出現
                                qm.minionCount++;
                                break;
                        } // switch
                    } // foreach
                    Debug.Log ("GroupsCount:" + groups.Count);
                    // Each reward item fills the first slot in its group that has no drop item
                    // yet. For example, in step T03 the card goes to the first free slot of group
                    // 1 and the vm 400 reward to group 2. An item whose group has no events, or no
                    // free slot, is dropped.
                    var items = CreateRewardItemInfo ();
                    if (items != null) {
                        foreach (var item in items) {
                            if (groups.ContainsKey (item.groupId)) {
                                var	list = groups[item.groupId];
                                S201_AreaEvenDetail_DropItemBase slot = null;
                                for (int j = 0; j < list.Count; ++j) {
                                    if (list[j].dropItem == null) {
                                        slot = list[j];
                                        break;
                                    }
                                }
                                if (slot != null) {
                                    slot.dropItem = new S201_DropItemData (item);
                                }
                            }
                        }
                    }
                    
                    CardContainer container = Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer;
                    
                    // The hand size is capped at drawCardLimit, the same count that CoDealCard
                    // later draws.
                    container.maxCount = qm.drawCardLimit;
                    
                    // BGM再生
                    TDSoundManager sound = TDSoundManager.Instance;
                    string BGMName = TDSoundManager.GetBGMFileName (qm.bgmName);
                    var abl = AssetBundleLoader.instance;
                    _bgmLoadFinished = false;
                    // The BGM name is passed as the extra data argument, and OnLoadedBGM reads it
                    // back to register the clip.
                    abl.LoadAsset
                        (BGMName, new AssetBundleLoader.LoadAssetHandler(OnLoadedBGM),null,null,BGMName);
                    // Waiting stops as soon as the callback has fired or the sound manager already
                    // holds this BGM. Playback then starts either way.
                    while (!_bgmLoadFinished && !sound.ExistBGM (BGMName)) {
                        yield return 0;
                    }
                    sound.PlayBGM (BGMName,true, 3.0f);

                }	break;
                
                // Shows the top and bottom menus with a one-second position tween, hides the win
                // target, and waits one second so the tween can finish.
                case PrestartPhase.ShowMenu: {
                    _s201_Quest.topMenu.SetActiveRecursively(true);
					Tutorial_QuestBattle_UIRoot_Quest.instance._winTarget.SetActiveRecursively(false);
                    _s201_Quest.bottomMenu.SetActiveRecursively(true);
                    TweenPosition t = _s201_Quest.topMenu.GetComponent<TweenPosition>();
                    TweenPosition b = _s201_Quest.bottomMenu.GetComponent<TweenPosition>();

                    EnableTween(t,1);
                    EnableTween(b,1);
                    
                    yield return new WaitForSeconds(1f);
                }break;
                
                case PrestartPhase.FadeCamera: {
                    // 勝利条件の表示
                    _battleCond.UpdateWinCond();
                    _battleCond.gameObject.SetActiveRecursively(true);
                    
                    var durTime = 1.0f;
                    yield return StartCoroutine(CoFadeCamera(durTime));
                }break;

                case PrestartPhase.MoveCamera: {
                    var durTime = 0.5f;
                    yield return StartCoroutine(CoMoveCamera(durTime));
                }break;
                
                // The window fades in, then the phase waits on CoWaitForKey before fading the
                // window out over 0.2 seconds.
                case PrestartPhase.ShowCondition: {
                    var durTime = 0.5f;
                    yield return StartCoroutine(CoShowCondition(durTime));
                    yield return StartCoroutine(CoWaitForKey());
                    var wdurTime = 0.2f;
                    yield return StartCoroutine(_conditionWindow.CoFadeout(wdurTime));
                }break;
                
                case PrestartPhase.UpdateStatus: {
                    var durTime = 0.5f;
                    yield return StartCoroutine(CoUpdateStatus(durTime));
                }break;

                case PrestartPhase.DealCard: {
                    var durTime = 0.5f;
                    yield return StartCoroutine(CoDealCard(durTime));
                }break;
                

                default: break;
                
            }//switch
            #endregion
            
            // Raised after the phase work finishes, with _psPhase still holding the phase just
            // completed.
            if (null != onFinishPhase)
            {
                onFinishPhase(_psPhase);//フェーズ終了
            }
            while(updateLocker.isLocked){
                yield return 0;//ロックされてます。本来はPrefabAPIのロードチェックは必要なさそう。
            }
            NextPhase();            
        }//while
        // Reached only when NextPhase has moved _psPhase to End.
        _s201_Quest.UpdatePhase();
    }

    /// <summary>
    /// Registers the loaded clip under the name given as data. It expects data to be the BGM name
    /// that prestart passes as the last LoadAsset argument. A null asset or a non-AudioClip asset
    /// only ends the wait.
    /// </summary>
    public void OnLoadedBGM (UnityEngine.Object asset, object data = null)
    {
        _bgmLoadFinished = true;
        if (asset != null)
        {
            var	sm = TDSoundManager.Instance;
            var clip = asset as AudioClip;
            var bgmName = data as string;
            if (clip != null) {
                sm.SetBGM (bgmName, clip);
            }
        }
    }

    /// <summary>
    /// Restarts the tween from its beginning with the given duration and ease-in-out, playing
    /// forward.
    /// </summary>
    public void EnableTween ( UITweener tween, float duration)
    {
        tween.enabled = true;
        tween.duration = duration;
        tween.method = UITweener.Method.EaseInOut;
        tween.Reset();
        tween.Play(true);
    }

    /// <summary>
    /// Shifts the camera left, activates it, then fades the full-screen black panel from opaque to
    /// clear over duration seconds.
    /// </summary>
    private IEnumerator CoFadeCamera (float duration)
    {
        Camera camera = TDQuestManager.instance.QuestCamera;
        cameraDefaultPosition = camera.transform.position;
        // Translate uses the camera's local axes, so the shift follows its facing; the world
        // positions before and after are recorded to undo it later.
        camera.transform.Translate (cameraLeftShift * -1, 0, 0);
        cameraMovedPosition = camera.transform.position;
        TDQuestManager.instance.CameraActive (); 
        
        _colorPanel.color = Color.black;
        _colorPanel.alpha = 1f;
        
		var	currentTime = 0f;
		while (currentTime < duration) {
			currentTime += Time.deltaTime;
			// With a one-second duration, the alpha is 0.75 after 0.25 seconds. Clamping keeps it
			// at 0 once the elapsed time passes duration.
			var	t = Mathf.Clamp01 (currentTime / duration);
            var n = 1 - t;
			_colorPanel.alpha = n;
			yield return 0;
		}
        
        // フェードアウト終了であれば非表示にする
        _colorPanel.alpha = 0f;
        // The panel is deactivated while clear, and its alpha is put back to 1 one frame later so
        // it is opaque the next time it is shown.
        _colorPanel.gameObject.SetActiveRecursively (false);
        yield return 0;
        _colorPanel.alpha = 1f;
    }
    
    /// <summary>
    /// After a half-second pause, slides only the camera's x from the shifted position back to the
    /// recorded original, then waits 0.2 seconds.
    /// </summary>
    private IEnumerator CoMoveCamera (float duration)
    {
        Camera camera = TDQuestManager.instance.QuestCamera;
        yield return new WaitForSeconds(0.5f);
		var	currentTime = 0f;
		while (currentTime < duration) {
			currentTime += Time.deltaTime;
			var	t = Mathf.Clamp01 (currentTime / duration);
            // At t = 0.5 the camera's x is halfway between the shifted and original positions,
            // while y and z stay at the shifted values. The assignment after the loop snaps
            // exactly to the original position.
            camera.transform.position = cameraMovedPosition + new Vector3((cameraDefaultPosition.x-cameraMovedPosition.x) * t,0,0);
			yield return 0;
		}
        camera.transform.position = cameraDefaultPosition;
        yield return new WaitForSeconds(0.2f);
    }
    
    /// <summary>
    /// The texts come from maps keyed by the current tutorial step, and the win condition uses the
    /// first end-info entry. Each map must have an entry for the step.
    /// </summary>
    private IEnumerator CoShowCondition (float duration)
    {
        _conditionWindow.SetLabel (
            TDTutorialUtility.areaNameMap[TDDataManager.instance.userData.tutorialStep],
            "勝利條件：" + TDTutorialUtility.endInfoMap[TDDataManager.instance.userData.tutorialStep][0].text,
            "限制條件：無",
            string.Empty);
        UITweener[] tweens = _conditionWindow.gameObject.GetComponents<UITweener>();
        foreach (var tween in tweens) {
            tween.duration = duration;
            tween.enabled = true;
        }
        // The fade-in is started but not awaited; the method instead waits duration seconds, the
        // same time given to the window's tweens.
        StartCoroutine(_conditionWindow.CoFadein (0.5f));
        _conditionWindow.gameObject.SetActiveRecursively (true);
        yield return new WaitForSeconds(duration);
    }
    
    /// <summary>
    /// The duration argument is not used; the status slider always runs for 2 seconds.
    /// </summary>
    private IEnumerator CoUpdateStatus (float duration)
    {
        yield return StartCoroutine(
            Tutorial_QuestBattle_UIRoot_Quest.instance.StartUpSliderToSetStatus (
                TDQuestManager.instance.userData,
                2f));
    }
    
    /// <summary>
    /// Draws drawCardLimit cards and creates them below the hand with touch disabled. It waits
    /// until every card's load completes, then raises the cards one after another. Touch is enabled
    /// only after all of them have arrived.
    /// </summary>
    private IEnumerator CoDealCard (float duration)
    {
        CardContainer container = Tutorial_QuestBattle_UIRoot_Quest.instance.cardContainer;
        var	cards = new List<Card> ();
        
        // 手札最大枚数のカードを要求する
        TDQuestManager qm = TDQuestManager.instance;
        var	qud = TDQuestManager.instance.userData;
        for (int i = 0; i < qm.drawCardLimit; i++) {
            // カードデータを取得
            var	ud = qud.drawCard ();

            // カードの作成と生成
            var go = TDCardManager.instance.AddCard (
                    ud.cardData.cardId,
                    container.gameObject,
                    new Vector2 (96, 117), Card.CardSize.M);
            Card card = go.GetComponent<Card>();
            card.unitData = ud;
            // 一旦右側に配置しておく
            go.transform.localPosition = new Vector3(-217.5f + (qm.drawCardLimit - 1) * 109,-140,0);
            card.reciever = _s201_Quest.gameObject;
            card.viewCamera = TDApplication.instance.uiCamera;
            // 登録する
            container.AttachCard (card);
            
            // とりあえず使えなくしておく
            card.touchEnabled = false;
            
            cards.Add (card);
        }
        
        // Cards are checked in order; each loop blocks until that card reports isLoadComplete, so
        // the animation below starts only when all are loaded.
        int	count = 0;
        foreach (var card in cards) {
            while (!card.isLoadComplete) {
                yield return 0;
            }
            ++count;
        }
        foreach (var card in cards) {
            card.textureSprite.renderer.material.shader = _cardShader;
            float t = 0;
            float progress = 0;
            
            
            var startPosition = card.gameObject.transform.localPosition;
            
            // The start position keeps the card's current local x and z but uses y = 0, so each
            // card rises to the baseline of the hand.
            startPosition.y = 0;
            
            while (t < duration) {
                t += Time.deltaTime;
                progress = Mathf.Clamp01(t / duration);
                
                // An ease-out cubic: at progress 0.5 the value is 1 - 0.125 = 0.875, giving y =
                // -122.5, and it reaches 0 at the end.
                var currentValue = 1 - progress * progress * progress;
                
                card.gameObject.transform.localPosition = startPosition +
                    new Vector3 (0,-140 * currentValue,0);
                yield return 0;
            }
            // Each card becomes draggable as soon as its own rise finishes, while touch stays off.
            card.dragable = true;
        }
        yield return 0;
        // カードのドラッグを可能にする
        foreach (var c in cards) {
            // Touch is enabled for all dealt cards together, one frame after the last card
            // finishes moving.
            c.touchEnabled = true;    
        }
    }
    
    /// <summary>
    /// A linear chain from InitializeData to End. None and End have no case, so calling it in
    /// either state leaves the phase unchanged.
    /// </summary>
    private void NextPhase ()
    {
        switch (_psPhase) {
            case PrestartPhase.InitializeData: {
                _psPhase = PrestartPhase.ShowMenu;
            }   break;
            case PrestartPhase.ShowMenu: {
                _psPhase = PrestartPhase.FadeCamera;
            }   break;
            case PrestartPhase.FadeCamera: {
                _psPhase = PrestartPhase.MoveCamera;
            }   break;
            case PrestartPhase.MoveCamera: {
                _psPhase = PrestartPhase.ShowCondition;
            }   break;
            case PrestartPhase.ShowCondition: {
                _psPhase = PrestartPhase.UpdateStatus;
            }   break;
            case PrestartPhase.UpdateStatus: {
                _psPhase = PrestartPhase.DealCard;
            }   break;
            case PrestartPhase.DealCard: {
                _psPhase = PrestartPhase.WaitStart;
            }   break;
            case PrestartPhase.WaitStart: {
                _psPhase = PrestartPhase.End;           
            }  break;
        }
    }
}
