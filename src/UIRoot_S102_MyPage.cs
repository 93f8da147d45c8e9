using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene component whose lifecycle methods (OnStartScene, OnRemoveScene) and tap handlers are
/// reached by name from the scene and UI systems, so renaming them without updating those callers
/// would silently disconnect them.
/// </summary>
public class UIRoot_S102_MyPage : MonoBehaviour
{
    [SerializeField]
    UILabel _label_Name;

    [SerializeField]
    UILabel _label_RestBattleTime;

    [SerializeField]
    UISprite _sprite_EnableBattle;

    [SerializeField]
    UITexture _texturePrefab;

    [SerializeField]
    GameObject _eventBanner;

    [SerializeField]
    GameObject _topEventBannerButton;

    [SerializeField]
    GameObject _viewName;

    [SerializeField]
    GameObject _viewBattle;

    /// <summary>
    /// Grid holding the notification icons; it is hidden at scene start and re-laid out with
    /// repositionNow once the icon visibility has been decided.
    /// </summary>
    [SerializeField]
    UIGrid _viewIcon;
    [SerializeField]
    S102_NotifyIcon _chatIcon;

    [SerializeField]
    S102_NotifyIcon _friendIcon;

    [SerializeField]
    S102_NotifyIcon _assistIcon;

    [SerializeField]
    S102_NotifyIcon _presentIcon;

    [SerializeField]
    S102_NotifyIcon _gmNoticeIcon;

    [SerializeField]
    S102_NotifyIcon _ralbenorIcon;

    [SerializeField]
    S102_NotifyIcon _raidIcon;
    [SerializeField]
    S102_NotifyIcon _reliefIcon;
    
    [SerializeField]
    S102_NotifyIcon _collaboIcon;

    [SerializeField]
    S102_NotifyIcon _ShoshinsyaMission;

    [SerializeField]
    S102_NotifyIcon _possessedItemsIcon;
    
    /// <summary>
    /// Main purchase dialog, shown for stamina and battle-time purchases; its disabled callback
    /// restores the banner strip and refreshes the countdown.
    /// </summary>
    [SerializeField]
    S105_PurchaseDialog _purchaseDialog;

    /// <summary>
    /// Secondary purchase dialog; unlike the main one it also reports when it opens, so the banner
    /// strip can be hidden while it is up.
    /// </summary>
    [SerializeField]
    S105_PurchaseDialog _purchaseDialogSub;

    [SerializeField]
    GameObject _dialogMask;

	[SerializeField]
    S124_Friend_Dialog _friendDialog;

    /// <summary>
    /// Copy of the top event's banner shown on its own button; it is not added to _textures, so it
    /// never joins the rotation.
    /// </summary>
    UITexture _topEventBanner;
    /// <summary>
    /// Banner currently visible in the rotating strip; it is also the banner that OnTapBanner acts
    /// on, and stays null when no banner was created.
    /// </summary>
    UITexture _currentBanner;
    /// <summary>
    /// Seconds the current banner has been shown; Update switches banners once it passes 5.5.
    /// </summary>
    float _bannerShowTime = 0;
    /// <summary>
    /// Fraction of a second accumulated toward the next countdown tick of _restBattleTime.
    /// </summary>
    float _battleShowTime = 0;
    /// <summary>
    /// Link of the top event; when non-empty, tapping the top banner opens it as a URL instead of
    /// changing scene.
    /// </summary>
    string _topEventLink = string.Empty;

    /// <summary>
    /// Seconds left until battle becomes available, clamped at 0; Update decrements it once per
    /// second and ReloadBattleRestTime shows it.
    /// </summary>
    int _restBattleTime = 0;

    /// <summary>
    /// Seconds since the last voice trigger or page refresh; Update calls OnTimer once it exceeds
    /// IdleTalkTime.
    /// </summary>
    float _idleTime = 0;

    /// <summary>
    /// Set to NaviCharacter.main in OnStartScene; OnRemoveScene dereferences it, so the scene must
    /// have started before it is removed.
    /// </summary>
    NaviCharacter _naviCharacter = null;

    /// <summary>
    /// Banners that take part in the rotation, in creation order; OnLoadTexture removes entries
    /// whose asset failed to load, and Update cycles through what remains.
    /// </summary>
    List<UITexture> _textures = new List<UITexture>();

    /// <summary>
    /// Idle seconds before the character speaks on its own: 180 seconds, three minutes without a
    /// voice trigger.
    /// </summary>
    static float IdleTalkTime = 180;

    /// <summary>
    /// Keeps the purchase dialog and the battle-ready sprite hidden whenever the component is
    /// enabled, before any data has been shown.
    /// </summary>
    void OnEnable()
    {
        _purchaseDialog.gameObject.SetActiveRecursively(false);
        _sprite_EnableBattle.gameObject.SetActiveRecursively(false);
    }
    /// <summary>
    /// Undoes the start-up state: clears the dialog types, unhooks the tap voice, silences the
    /// character, resets its balloon and hides every banner created for this visit.
    /// </summary>
    void OnRemoveScene()
    {
        // Resetting both dialog types to NONE keeps a pending purchase type from carrying over
        // into the next visit.
        _purchaseDialog.type = _purchaseDialogSub.type = PurchaseType.NONE;
        // Must run before the character is reused elsewhere; otherwise its taps would still call
        // OnDown on this screen.
        DetachTouchVoice(_naviCharacter);
        _naviCharacter.StopVoice();
        _naviCharacter.balloonOffset = Vector3.zero;
        _naviCharacter.HideBalloon(true);
        // Only deactivates the banners; the list itself is not cleared here.
        foreach (UITexture texture in _textures)
        {
            texture.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// シーン開始(共通)
    /// </summary>
    IEnumerator OnStartScene()
    {
        // Every dialog and the countdown label start hidden; they are shown later by tap handlers
        // or once the page data is ready.
        _purchaseDialog.gameObject.SetActiveRecursively(false);
        _purchaseDialogSub.gameObject.SetActiveRecursively(false);
		_friendDialog.gameObject.SetActiveRecursively(false);
		_friendDialog.nextDialog.gameObject.SetActiveRecursively(false);
        _label_RestBattleTime.gameObject.SetActiveRecursively(false);
        _dialogMask.SetActiveRecursively(false);

        // Hooks the dialogs back to this screen: closing either one restores the banner strip and
        // recomputes the countdown, and opening the secondary one hides the strip.
        _purchaseDialog.onDialogDisabled = OnPurchaseDialogDisabled;
        _purchaseDialogSub.onDialogEnabled = OnPurchaseDialogEnabled;
        _purchaseDialogSub.onDialogDisabled = OnPurchaseDialogDisabled;

        // The header and footer are shown before any waiting, so they appear at once even while
        // page data loads.
        TDSceneManager.instance.ShowHeader();
        TDSceneManager.instance.ShowFooter();

        // Takes the shared navigation character; the affiliation switch below places its speech
        // balloon.
        _naviCharacter = NaviCharacter.main;

        // Affiliation picks the balloon offset: Gritennia moves it to y = 10, and every other
        // code, including unknown ones, uses (-50, 50).
        switch ((TDAffiliationCode)TDDataManager.instance.userData.affiliation)
        {
            case TDAffiliationCode.Ferarudo:
                _naviCharacter.balloonOffset = new Vector3(-50.0f, 50.0f, 0.0f);
                break;
            
            case TDAffiliationCode.Randim:
                _naviCharacter.balloonOffset = new Vector3(-50.0f, 50.0f, 0.0f);
                break;

            case TDAffiliationCode.Gritennia:
                _naviCharacter.balloonOffset = new Vector3(-50.0f, 10.0f, 0.0f);
                break;

            case TDAffiliationCode.Murakumo:
                _naviCharacter.balloonOffset = new Vector3(-50.0f, 50.0f, 0.0f);
                break;

            default:
                _naviCharacter.balloonOffset = new Vector3(-50.0f, 50.0f, 0.0f);
                break;
        }

        // Clears any balloon or voice left by the previous screen before sliding the character in
        // on the right.
        NaviCharacter.main.HideBalloon(true);
        NaviCharacter.main.StopVoice();
        NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);

        // If the character is still animating in, the greeting waits for its onShowFinished event;
        // otherwise OnShowFinished runs immediately, so either way it runs once the character is
        // in place.
        if (_naviCharacter.isMoving)
        {
            _naviCharacter.onShowFinished += OnShowFinished;
        }
        else
        {
            OnShowFinished(_naviCharacter);
        }

        // The icon row stays hidden until the page data decides which icons to show.
        _viewIcon.gameObject.SetActiveRecursively(false);

        // Lets one frame pass before loading the custom background.
        yield return 0;

        // Waits until the background chosen for this user has been shown before deciding whether
        // to fetch data.
        yield return TDSceneManager.instance.ShowCustomBackground(TDDataManager.instance.userData.GetMypageBackgroundId());

        // Time since the page data was last loaded, kept in a static field so it survives scene
        // changes; 30 seconds or less reuses the cached data.
        TimeSpan ts = DateTime.Now - S101_RootInitializer._lastLoad_Time;

        if (ts.TotalSeconds > 30)
        {
            // Stamped before the request so the window starts right away, and stamped again after
            // the response so the 30 seconds count from when the data arrived.
            S101_RootInitializer._lastLoad_Time = DateTime.Now;

            // Sends the timestamps of all known maps so the response can include map data for
            // UpdateMapFiles.
            ProtocolService.GetMyPageInfo prt_myPageInfo = new ProtocolService.GetMyPageInfo();
            prt_myPageInfo.request.maps = TDDataManager.instance.getAllMapTimestamps();
            // The listener is registered before the request and names its handler by string;
            // OnReceiveMyPageInfo must keep that exact name.
            TDProtocolManager.AddProtocolListener(prt_myPageInfo.protocolId, gameObject, "OnReceiveMyPageInfo");
            // Waits for the request to complete while the centre indicator is shown.
            yield return TDProtocolManager.Request(prt_myPageInfo, IndicatorPosition.Center);

            S101_RootInitializer._lastLoad_Time = DateTime.Now;
        }
        else
        {
            // Cached path: rebuilds the display from stored data without contacting the server;
            // the coroutine is started by name.
            StartCoroutine("DispMyPageInfo");
        }

		yield break;
    }

    /// <summary>
    /// Completion handler of the asset-load scene started for login bonuses; it forwards the bonus
    /// dictionary built in OnReceiveMyPageInfo to the login-bonus scene.
    /// </summary>
    void OnCompleteLoadAsset(object parameter)
    {
        TDSceneManager.instance.ChangeScene(TDSceneId.S108_LoginBonus, parameter);
    }

    /// <summary>
    /// Runs once the character has finished appearing: it plays the greeting the first time in a
    /// session, attaches the tap voice and restarts the idle timer.
    /// </summary>
    void OnShowFinished(NaviCharacter naviCharacter)
    {
        // Unsubscribes itself so a later appearance of the character does not run this handler
        // again; harmless when it was called directly and never subscribed.
        _naviCharacter.onShowFinished -= OnShowFinished;

        // The greeting plays once per session; the flag is set after playing and is not reset
        // here.
        if (!TDDataManager.instance.isPlayedStartUpVoice)
        {
            // Candidate greeting voice ids; one is picked uniformly, so adding an id to several
            // branches raises its chance.
            List<int> start_vo = new List<int>();

            TDAffiliationCode code = (TDAffiliationCode)TDDataManager.instance.userData.affiliation;
            int gradeId = TDDataManager.instance.userData.gradeId;

            // Each affiliation adds a base set, one id for 12:00 to 17:59 at grade 5 or above, and
            // more at grades 13 and 17 and above; an affiliation outside these four adds nothing
            // here.
            switch (code)
            {
                case TDAffiliationCode.Ferarudo:
                    start_vo.Add(11431);
                    start_vo.Add(11515);
                    // The hour test uses the device clock, not the server date.
                    if (12 <= System.DateTime.Now.Hour
                      && System.DateTime.Now.Hour <= 17)
                    {
                        if (5 <= gradeId)
                        {
                            start_vo.Add(11609);
                        }
                    }
                    if (13 <= gradeId)
                    {
                        start_vo.Add(11008);
                    }
                    if (17 <= gradeId)
                    {
                        start_vo.Add(11001);
                        start_vo.Add(11005);
                    }
                    break;

                case TDAffiliationCode.Randim:
                    start_vo.Add(11435);
                    start_vo.Add(11515);
                    start_vo.Add(11605);
                    if (12 <= System.DateTime.Now.Hour
                      && System.DateTime.Now.Hour <= 17)
                    {
                        if (5 <= gradeId)
                        {
                            start_vo.Add(11609);
                        }
                    }
                    if (13 <= gradeId)
                    {
                        start_vo.Add(11003);
                    }
                    if (17 <= gradeId)
                    {
                        start_vo.Add(10807);
                        start_vo.Add(11408);

                    }
                    break;

                case TDAffiliationCode.Gritennia:
                    start_vo.Add(11801);
                    start_vo.Add(11609);
                    start_vo.Add(11803);
                    if (12 <= System.DateTime.Now.Hour
                      && System.DateTime.Now.Hour <= 17)
                    {
                        if (5 <= gradeId)
                        {
                            start_vo.Add(11436);
                        }
                    }
                    if (13 <= gradeId)
                    {
                        start_vo.Add(11435);
                    }
                    if (17 <= gradeId)
                    {
                        start_vo.Add(11419);
                        start_vo.Add(11809);
                    }
                    break;

                case TDAffiliationCode.Murakumo:
                    start_vo.Add(11801);
                    start_vo.Add(11609);
                    start_vo.Add(11803);
                    start_vo.Add(11805);
                    if (12 <= System.DateTime.Now.Hour
                      && System.DateTime.Now.Hour <= 17)
                    {
                        if (5 <= gradeId)
                        {
                            start_vo.Add(11436);
                        }
                    }
                    if (13 <= gradeId)
                    {
                        start_vo.Add(11435);
                        start_vo.Add(11906);
                    }
                    if (17 <= gradeId)
                    {
                        start_vo.Add(11804);
                        start_vo.Add(11809);
                    }
                    
                    break;
            }

            // Hour-based ids shared by all affiliations; ranges overlap at their edges, so at
            // 06:xx both the 4 to 6 and the 6 to 9 ids are added, and at 17:xx both the 10 to 17
            // and the 17 to 24 ids.
            if (4 <= System.DateTime.Now.Hour
              && System.DateTime.Now.Hour <= 6)
            {
                start_vo.Add(11611);
            }

            if (6 <= System.DateTime.Now.Hour
              && System.DateTime.Now.Hour <= 9)
            {
                start_vo.Add(11601);
            }

            if (10 <= System.DateTime.Now.Hour
              && System.DateTime.Now.Hour <= 17)
            {
                start_vo.Add(11602);
            }

            if (17 <= System.DateTime.Now.Hour
              && System.DateTime.Now.Hour <= 24)
            {
                start_vo.Add(11603);
            }

            // Example: Ferarudo at grade 13 at 14:00 gets its two base ids, the afternoon grade-5
            // id, the grade-13 id, the 10 to 17 id and this one, six candidates, each picked with
            // chance 1/6.
            if (8 <= System.DateTime.Now.Hour
              && System.DateTime.Now.Hour <= 17)
            {
                if (5 <= gradeId)
                {
                    start_vo.Add(11608);
                }
            }
			
			// Calendar ids for 25 December, 1 January and 14 February are added once each, giving
			// them the same weight as any other candidate.
			if(System.DateTime.Now.Month==12 && System.DateTime.Now.Day==25)
			{
                 start_vo.Add(11614);
            }
            if (System.DateTime.Now.Month == 1 && System.DateTime.Now.Day == 1)
            {
                start_vo.Add(11615);
            }

            if (System.DateTime.Now.Month == 2 && System.DateTime.Now.Day == 14)
            {
                start_vo.Add(11616);
            }
			
            // Random.Range with integers excludes the upper bound, so the index runs from 0 to
            // Count - 1.
            _naviCharacter.PlayVoice(start_vo[UnityEngine.Random.Range(0, start_vo.Count)]);
            TDDataManager.instance.isPlayedStartUpVoice = true;
        }
        // Tapping is enabled only after the character has finished appearing.
        AttachTouchVoice(naviCharacter);

        // Restarts the idle count so OnTimer waits a full IdleTalkTime after the greeting.
        _idleTime = 0;
    }

    /// <summary>
    /// Makes the character tappable: enables its CommonTouch, adds OnDown to its down event and
    /// turns on its collider so touches can hit it.
    /// </summary>
    void AttachTouchVoice(NaviCharacter naviCharacter)
    {
        CommonTouch touch = naviCharacter.GetComponent<CommonTouch>();
        touch.enabled = true;
        // Delegates stack, so calling this twice without DetachTouchVoice in between would make
        // one tap call OnDown twice.
        touch.onDownEvent += OnDown;
        naviCharacter.collider.enabled = true;
    }

    /// <summary>
    /// Reverses AttachTouchVoice step by step; removing OnDown when it was not added leaves the
    /// event unchanged.
    /// </summary>
    void DetachTouchVoice(NaviCharacter naviCharacter)
    {
        CommonTouch touch = naviCharacter.GetComponent<CommonTouch>();
        touch.enabled = false;
        touch.onDownEvent -= OnDown;
        naviCharacter.collider.enabled = false;
    }

    /// <summary>
    /// Idle voice, called from Update after IdleTalkTime seconds; it speaks only if the character
    /// is silent, and resets the idle timer either way so the next attempt is another 180 seconds
    /// away.
    /// </summary>
    void OnTimer()
    {
        // Skipping while talking avoids cutting off a voice already playing.
        if (!_naviCharacter.isTalking)
        {
            int randomID = 0;

            List<int> time_vo = new List<int>();
            TDAffiliationCode code = (TDAffiliationCode)TDDataManager.instance.userData.affiliation;
            int gradeId = TDDataManager.instance.userData.gradeId;

            // Each affiliation adds a base set, three more between 00:00 and 04:59, and grade
            // tiers that overlap: up to 4, 5 to 12, 9 to 12, 13 to 20 and 17 to 20.
            switch (code)
            {
                case TDAffiliationCode.Ferarudo:
                    time_vo.Add(11620);
                    time_vo.Add(11702);
                    time_vo.Add(11414);
                    time_vo.Add(11610);
                    if (0 <= System.DateTime.Now.Hour
                      && System.DateTime.Now.Hour <= 4)
                    {
                        time_vo.Add(11612);
                        time_vo.Add(11613);
                        time_vo.Add(11721);
                    }
                    // Example for Ferarudo: grade 10 at 15:00 gets 4 base ids, 5 from the 5 to 12
                    // tier and 4 from the 9 to 12 tier, 13 candidates; grade 2 gets 4 base plus 4,
                    // 8 candidates.
                    if (gradeId <= 4)
                    {
                        time_vo.Add(11415);
                        time_vo.Add(11423);
                        time_vo.Add(11510);
                        time_vo.Add(11509);
                    }
                    if (5 <= gradeId
                        && gradeId <= 12)
                    {
                        time_vo.Add(11429);
                        time_vo.Add(11701);
                        time_vo.Add(11713);
                        time_vo.Add(11723);
                        time_vo.Add(11726);
                    }
                    if (9 <= gradeId
                        && gradeId <= 12)
                    {
                        time_vo.Add(11413);
                        time_vo.Add(11430);
                        time_vo.Add(11714);
                        time_vo.Add(11720);
                    }
                    if (13 <= gradeId
                        && gradeId <= 20)
                    {
                        time_vo.Add(11504);
                        time_vo.Add(11715);
                        time_vo.Add(11728);
                    }
                    if (17 <= gradeId
                        && gradeId <= 20)
                    {
                        time_vo.Add(11405);
                        time_vo.Add(11408);
                        time_vo.Add(11411);
                    }
                    break;
                case TDAffiliationCode.Randim:
                    time_vo.Add(11620);
                    time_vo.Add(11702);
                    time_vo.Add(11421);
                    time_vo.Add(11610);
                    time_vo.Add(11701);
                    if (0 <= System.DateTime.Now.Hour
                      && System.DateTime.Now.Hour <= 4)
                    {
                        time_vo.Add(11612);
                        time_vo.Add(11613);
                        time_vo.Add(11721);
                    }
                    if (gradeId <= 4)
                    {
                        time_vo.Add(11427);
                        time_vo.Add(11504);
                        time_vo.Add(11510);
                        time_vo.Add(10503);
                    }
                    if (5 <= gradeId
                        && gradeId <= 12)
                    {
                        time_vo.Add(11404);
                        time_vo.Add(11713);
                        time_vo.Add(11723);
                        time_vo.Add(11726);
                    }
                    if (9 <= gradeId
                        && gradeId <= 12)
                    {
                        time_vo.Add(11417);
                        time_vo.Add(11430);
                        time_vo.Add(11714);
                        time_vo.Add(11720);

                    }
                    if (13 <= gradeId
                        && gradeId <= 20)
                    {
                        time_vo.Add(11410);
                        time_vo.Add(11416);
                        time_vo.Add(11728);
                    }
                    if (17 <= gradeId
                        && gradeId <= 20)
                    {
                        time_vo.Add(11407);
                        time_vo.Add(11409);
                        time_vo.Add(11412);
                    }
                    break;
                case TDAffiliationCode.Gritennia:
                    time_vo.Add(10307);
                    time_vo.Add(11702);
                    time_vo.Add(11431);
                    time_vo.Add(11605);
                    time_vo.Add(11810);
                    if (0 <= System.DateTime.Now.Hour
                      && System.DateTime.Now.Hour <= 4)
                    {
                        time_vo.Add(11612);
                        time_vo.Add(11613);
                        time_vo.Add(11721);
                    }
                    if (gradeId <= 4)
                    {
                        time_vo.Add(11406);
                        time_vo.Add(11423);
                        time_vo.Add(11510);
                        time_vo.Add(11808);
                    }
                    if (5 <= gradeId
                        && gradeId <= 12)
                    {
                        time_vo.Add(11414);
                        time_vo.Add(11415);
                        time_vo.Add(11504);
                        time_vo.Add(11723);
                    }
                    if (9 <= gradeId
                        && gradeId <= 12)
                    {
                        time_vo.Add(11726);
                        time_vo.Add(11430);
                        time_vo.Add(11714);
                        time_vo.Add(11720);
                    }
                    if (13 <= gradeId
                        && gradeId <= 20)
                    {
                        time_vo.Add(11409);
                        time_vo.Add(11413);
                        time_vo.Add(11728);
                    }
                    if (17 <= gradeId
                        && gradeId <= 20)
                    {
                        time_vo.Add(11408);
                        time_vo.Add(11412);
                        time_vo.Add(11715);
                    }
                    break;
                case TDAffiliationCode.Murakumo:
                    time_vo.Add(10307);
                    time_vo.Add(11702);
                    time_vo.Add(11431);
                    time_vo.Add(11605);
                    time_vo.Add(11810);
                    if (0 <= System.DateTime.Now.Hour
                      && System.DateTime.Now.Hour <= 4)
                    {
                        time_vo.Add(11612);
                        time_vo.Add(11613);
                        time_vo.Add(11721);
                    }
                    if (gradeId <= 4)
                    {
                        time_vo.Add(11406);
                        time_vo.Add(11423);
                        time_vo.Add(11510);
                        time_vo.Add(11808);
                    }
                    if (5 <= gradeId
                        && gradeId <= 12)
                    {
                        time_vo.Add(11414);
                        time_vo.Add(11415);
                        time_vo.Add(11504);
                        time_vo.Add(11723);
                    }
                    if (9 <= gradeId
                        && gradeId <= 12)
                    {
                        time_vo.Add(11726);
                        time_vo.Add(11802);
                        time_vo.Add(11430);
                        time_vo.Add(11714);
                        time_vo.Add(11720);
                    }
                    if (13 <= gradeId
                        && gradeId <= 20)
                    {
                        time_vo.Add(11409);
                        time_vo.Add(11716);
                        time_vo.Add(11728);
                    }
                    if (17 <= gradeId
                        && gradeId <= 20)
                    {
                        time_vo.Add(11408);
                        time_vo.Add(11413);
                        time_vo.Add(11715);
                    }
                    break;
            }

            // Uniform pick; an id listed twice in one branch would simply count twice.
            int randomIndex = UnityEngine.Random.Range(0, time_vo.Count);

            randomID = time_vo[randomIndex];

            if (randomID != 0)
            {
                _naviCharacter.PlayVoice(randomID);
            }
        }
        // Reset even when nothing was played, so a talking character is not retried every frame.
        _idleTime = 0;
    }

    /// <summary>
    /// Tap voice, called by the character's CommonTouch on touch down; it builds a weighted
    /// candidate list from affiliation, grade and calendar date and plays one.
    /// </summary>
    void OnDown(CommonTouchEvent ev)
    {
        CommonTouch touch = _naviCharacter.GetComponent<CommonTouch>();

        int randomID = 0;

        List<int> time_vo = new List<int>();
        TDAffiliationCode code = (TDAffiliationCode)TDDataManager.instance.userData.affiliation;
        int gradeId = TDDataManager.instance.userData.gradeId;

        // Grade tiers overlap: up to 2, up to 4, 3 to 6, 5 to 12, 9 to 14, 13 to 20 and 17 to 20,
        // so a player can match several tiers at once.
        switch (code)
        {
            case TDAffiliationCode.Ferarudo:
                time_vo.Add(11421);
                time_vo.Add(11424);
                time_vo.Add(11432);
                time_vo.Add(11433);
                time_vo.Add(10506);
                time_vo.Add(10601);
                time_vo.Add(10602);
                time_vo.Add(10603);
                // Example for Ferarudo at grade 1: 8 base ids, 4 from the up-to-2 tier and 6 from
                // the up-to-4 tier, 18 candidates.
                if (gradeId <= 2)
                {
                    time_vo.Add(10503);
                    time_vo.Add(10504);
                    time_vo.Add(10512);
                    time_vo.Add(10513);
                }
                if (gradeId <= 4)
                {
                    time_vo.Add(11417);
                    time_vo.Add(11418);
                    time_vo.Add(11420);
                    time_vo.Add(11422);
                    time_vo.Add(11502);
                    time_vo.Add(11621);
                }
                if (3 <= gradeId
                    && gradeId <= 6)
                {
                    time_vo.Add(10406);
                    time_vo.Add(10505);
                    time_vo.Add(10507);
                    time_vo.Add(10508);
                    time_vo.Add(10509);
                    time_vo.Add(10510);
                    time_vo.Add(10511);
                    time_vo.Add(11419);
                    time_vo.Add(11427);
                }
                if (5 <= gradeId
                    && gradeId <= 12)
                {
                    time_vo.Add(10412);
                    time_vo.Add(10413);
                    time_vo.Add(10305);
                    time_vo.Add(10404);
                    time_vo.Add(10405);
                    time_vo.Add(10411);
                    time_vo.Add(10408);
                    time_vo.Add(11434);
                    time_vo.Add(11438);
                }
                if (9 <= gradeId
                    && gradeId <= 14)
                {
                    time_vo.Add(10204);
                    time_vo.Add(10407);
                    time_vo.Add(10409);
                    time_vo.Add(10410);
                }
                if (13 <= gradeId
                    && gradeId <= 20)
                {
                    time_vo.Add(10202);
                    time_vo.Add(10203);
                    time_vo.Add(10205);
                    time_vo.Add(10207);
                    time_vo.Add(10209);
                    time_vo.Add(10210);
                    time_vo.Add(10301);
                    time_vo.Add(10302);
                    time_vo.Add(10303);
                    time_vo.Add(10308);
                    time_vo.Add(11716);
                }
                if (17 <= gradeId
                    && gradeId <= 20)
                {
                    time_vo.Add(10201);
                    time_vo.Add(10208);
                    time_vo.Add(10304);
                    time_vo.Add(10306);
                    time_vo.Add(10309);
                    time_vo.Add(10311);
                    time_vo.Add(11428);
                    time_vo.Add(11503);
                    time_vo.Add(11712);
                }
                break;
            case TDAffiliationCode.Randim:
                time_vo.Add(10210);
                time_vo.Add(10508);
                time_vo.Add(10601);
                time_vo.Add(11418);
                time_vo.Add(11419);
                time_vo.Add(11422);
                time_vo.Add(11424);
                time_vo.Add(11432);
                time_vo.Add(11503);
                if (gradeId <= 2)
                {
                    time_vo.Add(10502);
                    time_vo.Add(10504);
                    time_vo.Add(11406);
                    time_vo.Add(11423);
                }
                if (gradeId <= 4)
                {
                    time_vo.Add(11425);
                    time_vo.Add(11433);
                    time_vo.Add(11502);
                    time_vo.Add(11509);
                    time_vo.Add(11725);
                }
                if (3 <= gradeId
                    && gradeId <= 6)
                {
                    time_vo.Add(10404);
                    time_vo.Add(10411);
                    time_vo.Add(10505);
                    time_vo.Add(10506);
                    time_vo.Add(10507);
                    time_vo.Add(10509);
                    time_vo.Add(10510);
                    time_vo.Add(10511);
                    time_vo.Add(10512);
                    time_vo.Add(10513);
                }
                if (5 <= gradeId
                    && gradeId <= 12)
                {
                    time_vo.Add(10602);
                    time_vo.Add(11434);
                    time_vo.Add(11432);
                    time_vo.Add(11621);
                    time_vo.Add(10305);
                    time_vo.Add(10403);
                    time_vo.Add(10405);
                    time_vo.Add(11431);
                    time_vo.Add(11438);

                }
                if (9 <= gradeId
                    && gradeId <= 14)
                {
                    time_vo.Add(10406);
                    time_vo.Add(10407);
                    time_vo.Add(10408);
                    time_vo.Add(10409);
                    time_vo.Add(10410);
                    time_vo.Add(10412);
                }
                if (13 <= gradeId
                    && gradeId <= 20)
                {
                    time_vo.Add(10201);
                    time_vo.Add(10204);
                    time_vo.Add(10205);
                    time_vo.Add(10206);
                    time_vo.Add(10207);
                    time_vo.Add(10208);
                    time_vo.Add(10209);
                    time_vo.Add(10301);
                    time_vo.Add(10302);
                    time_vo.Add(10303);
                    time_vo.Add(10304);
                    time_vo.Add(10603);
                }
                if (17 <= gradeId
                    && gradeId <= 20)
                {
                    time_vo.Add(10202);
                    time_vo.Add(10203);
                    time_vo.Add(10306);
                    time_vo.Add(10307);
                    time_vo.Add(10308);
                    time_vo.Add(10309);
                    time_vo.Add(10310);
                    time_vo.Add(10311);
                    time_vo.Add(11403);
                    time_vo.Add(11405);
                    time_vo.Add(11428);
                    time_vo.Add(11712);
                }
                break;
            case TDAffiliationCode.Gritennia:
                time_vo.Add(10601);
                time_vo.Add(10602);
                time_vo.Add(10603);
                time_vo.Add(11432);
                time_vo.Add(11433);
                time_vo.Add(11434);
                time_vo.Add(11502);
                time_vo.Add(11807);
                time_vo.Add(11811);
                time_vo.Add(11813);
                if (gradeId <= 2)
                {
                    time_vo.Add(10403);
                    time_vo.Add(10404);
                    time_vo.Add(10410);
                    time_vo.Add(11402);
                }
                if (gradeId <= 4)
                {
                    time_vo.Add(11405);
                    time_vo.Add(11424);
                    time_vo.Add(11425);
                    time_vo.Add(11804);
                    time_vo.Add(11806);
                }
                if (3 <= gradeId
                    && gradeId <= 6)
                {
                    time_vo.Add(10406);
                    time_vo.Add(10413);
                    time_vo.Add(10505);
                    time_vo.Add(10507);
                    time_vo.Add(10513);
                    time_vo.Add(11417);
                    time_vo.Add(11427);
                    time_vo.Add(11718);
                    time_vo.Add(11805);
                }
                if (5 <= gradeId
                    && gradeId <= 12)
                {
                    time_vo.Add(10405);
                    time_vo.Add(11410);
                    time_vo.Add(11416);
                    time_vo.Add(11418);
                    time_vo.Add(11437);
                    time_vo.Add(11438);
                    time_vo.Add(11621);
                    time_vo.Add(11712);
                    time_vo.Add(11717);
                }
                if (9 <= gradeId
                    && gradeId <= 14)
                {
                    time_vo.Add(10302);
                    time_vo.Add(10304);
                    time_vo.Add(10306);
                    time_vo.Add(10408);
                    time_vo.Add(10411);
                    time_vo.Add(11812);
                }
                if (13 <= gradeId
                    && gradeId <= 20)
                {
                    time_vo.Add(10201);
                    time_vo.Add(10202);
                    time_vo.Add(10203);
                    time_vo.Add(10303);
                    time_vo.Add(10308);
                    time_vo.Add(10309);
                    time_vo.Add(10310);
                    time_vo.Add(10311);
                    time_vo.Add(10312);
                    time_vo.Add(11404);
                }
                if (17 <= gradeId
                    && gradeId <= 20)
                {
                    time_vo.Add(10204);
                    time_vo.Add(10205);
                    time_vo.Add(10206);
                    time_vo.Add(10207);
                    time_vo.Add(10208);
                    time_vo.Add(10209);
                    time_vo.Add(10210);
                    time_vo.Add(10301);
                    time_vo.Add(11403);
                    time_vo.Add(11411);
                }
                break;
            case TDAffiliationCode.Murakumo:
                time_vo.Add(11432);
                time_vo.Add(11433);
                time_vo.Add(11434);
                time_vo.Add(11502);
                time_vo.Add(10601);
                time_vo.Add(11419);
                time_vo.Add(10603);
                time_vo.Add(11412);
                time_vo.Add(11811);
                time_vo.Add(11813);
                
                if (gradeId <= 2)
                {
                    time_vo.Add(10403);
                    time_vo.Add(10404);
                    time_vo.Add(10410);
                    time_vo.Add(11402);
                }
                if (gradeId <= 4)
                {
                    time_vo.Add(11405);
                    time_vo.Add(11424);
                    time_vo.Add(11425);
                    time_vo.Add(11807);
                    time_vo.Add(11806);
                }
                if (3 <= gradeId
                    && gradeId <= 6)
                {
                    time_vo.Add(10406);
                    time_vo.Add(10413);
                    time_vo.Add(10505);
                    time_vo.Add(10507);
                    time_vo.Add(10513);
                    time_vo.Add(11417);
                    time_vo.Add(11427);
                    time_vo.Add(11718);
                    time_vo.Add(13000);
                    time_vo.Add(10602);
                }
                if (5 <= gradeId
                    && gradeId <= 12)
                {
                    time_vo.Add(10405);
                    time_vo.Add(11410);
                    time_vo.Add(11416);
                    time_vo.Add(11418);
                    time_vo.Add(11437);
                    time_vo.Add(11438);
                    time_vo.Add(11621);
                    time_vo.Add(11712);
                    time_vo.Add(11717);
                }
                if (9 <= gradeId
                    && gradeId <= 14)
                {
                    time_vo.Add(10302);
                    time_vo.Add(10304);
                    time_vo.Add(10306);
                    time_vo.Add(10408);
                    time_vo.Add(10411);
                    time_vo.Add(11812);
                }
                if (13 <= gradeId
                    && gradeId <= 20)
                {
                    time_vo.Add(10201);
                    time_vo.Add(10202);
                    time_vo.Add(10203);
                    time_vo.Add(10303);
                    time_vo.Add(10308);
                    time_vo.Add(10309);
                    time_vo.Add(10310);
                    time_vo.Add(10311);
                    time_vo.Add(10312);
                    time_vo.Add(11404);
                }
                if (17 <= gradeId
                    && gradeId <= 20)
                {
                    time_vo.Add(10204);
                    time_vo.Add(10205);
                    time_vo.Add(10206);
                    time_vo.Add(10207);
                    time_vo.Add(10208);
                    time_vo.Add(10209);
                    time_vo.Add(10210);
                    time_vo.Add(10301);
                    time_vo.Add(11403);
                    time_vo.Add(11411);
                    time_vo.Add(11407);
                }
                break;
        }

        // Holiday ids are added twice to double their weight; on 24 December a grade-1 Ferarudo
        // player has 20 candidates, so the holiday line has a 2 in 20 (10%) chance.
        if (System.DateTime.Now.Month == 12)
        {
            if (24 <= System.DateTime.Now.Day
              && System.DateTime.Now.Day <= 25)
            {
                time_vo.Add(11614);
                time_vo.Add(11614);
            }
        }
        // The New Year id applies from 1 to 3 January, a wider window than the greeting's single
        // day.
        if (System.DateTime.Now.Month == 1)
        {
            if (1 <= System.DateTime.Now.Day
              && System.DateTime.Now.Day <= 3)
            {
                time_vo.Add(11615);
                time_vo.Add(11615);
            }
        }
        if (System.DateTime.Now.Month == 2)
        {
            if (System.DateTime.Now.Day == 14)
            {
                time_vo.Add(11616);
                time_vo.Add(11616);
            }
        }

        // Index from 0 to Count - 1, since the integer overload excludes the upper bound.
        int randomIndex = UnityEngine.Random.Range(0, time_vo.Count);
        
        randomID = time_vo[randomIndex];

        if (randomID != 0)
        {
            _naviCharacter.PlayVoice(randomID);
        }

    }

    /// <summary>
    /// Handles the page-data response: it stores the data, redirects to the login-bonus flow when
    /// bonuses are due, otherwise updates the open counter and countdown and builds the banners and
    /// icons.
    /// </summary>
    IEnumerator OnReceiveMyPageInfo(CommonProtocolEvent prt_event)
    {
        // Removes this object's protocol listeners first, so the handler does not stay attached
        // for later responses.
        TDProtocolManager.RemoveProtocolListener(gameObject);

        ProtocolService.GetMyPageInfo prt_myPageInfo = prt_event.protocolService as ProtocolService.GetMyPageInfo;
        // Map files and the response are stored before the error check, so cached data is updated
        // even when the response carries an error message.
        TDDataManager.instance.UpdateMapFiles(prt_myPageInfo.response.maps);
        TDDataManager.instance.SetMyPageInfoResponse(prt_myPageInfo);

        // Login bonus, open counter and countdown are handled only without an error; banners and
        // icons below are built in both cases.
        if (prt_myPageInfo.errorMessage == null)
        {
            // A positive loginBonus leaves this screen: the character slides out, and after the
            // wait the asset-load scene runs and then opens the login-bonus scene.
            if (prt_myPageInfo.response.loginBonus > 0)
            {
                // Waits frame by frame until the character has stopped moving, so the scene change
                // does not interrupt its exit animation.
                NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
                while (NaviCharacter.main.isMoving)
                {
                    yield return 0;
                }

                // The chain login count is updated with the server's date rather than the device
                // clock.
                DateTime now = TDDataManager.instance.systemData.date;
                TDDataManager.instance.userData.UpdateChainLoginCount(now);

                // The bonus count is carried through the asset-load scene as handlerParameter and
                // reaches OnCompleteLoadAsset as its parameter.
                Dictionary<string, int> dict = new Dictionary<string, int>();
                dict.Add("numBonuses", prt_myPageInfo.response.loginBonus);

                UIRoot_S002_AssetLoad.BootParam para = new UIRoot_S002_AssetLoad.BootParam(TDSceneId.None);
                para.onCompleteLoad = OnCompleteLoadAsset;
                para.handlerParameter = dict;

                // Background, footer and header are removed before the scene change; yield break
                // then skips the rest of the display setup.
                yield return TDSceneManager.instance.HideCustomBackground(true);
                TDSceneManager.instance.HideFooter();
                TDSceneManager.instance.HideHeader();
                TDSceneManager.instance.ChangeScene(TDSceneId.S002_AssetLoad, para);
                yield break;
            }

            // Counts page openings in PlayerPrefs unless the data manager is pending. Example:
            // stored 3 becomes 4; a reviewed user is pinned to 11.
            if (!TDDataManager.instance.isPending)
            {
                int count = PlayerPrefs.GetInt(TDPlayerPrefKey.openMypageCount, 0) + 1;
                // For a reviewed user the intermediate write of 10 is immediately overwritten by
                // count, which is 11.
                if (TDDataManager.instance.userData.isReviewed)
                {
                    PlayerPrefs.SetInt(TDPlayerPrefKey.openMypageCount, 10);
                    count = 11;
                }
                PlayerPrefs.SetInt(TDPlayerPrefKey.openMypageCount, count);
                PlayerPrefs.Save();
            }

            // Seconds until battle: FILETIME values count 100-nanosecond units, so dividing their
            // difference by 10,000,000 gives seconds; a time already past is clamped to 0.
            _label_RestBattleTime.gameObject.SetActiveRecursively(true);
            _restBattleTime = (int)((TDDataManager.instance.userData.nextBtTime.ToFileTimeUtc() - TDDataManager.instance.systemData.currentSystemDate.ToFileTimeUtc()) / 10000000);
            if (_restBattleTime < 0)
                _restBattleTime = 0;
            ReloadBattleRestTime();
        }

        _idleTime = 0;
        _topEventBannerButton.SetActiveRecursively(false);

        // Each event gets a banner under the strip, loaded asynchronously from an asset bundle and
        // kept hidden until the rotation shows it.
        List<TDEventData> eventList = TDDataManager.instance.eventData;
        foreach (TDEventData ed in eventList)
        {
            int id = ed.id;
            GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(_texturePrefab.gameObject, _eventBanner.transform);
            UITexture texture = obj.GetComponent<UITexture>();
            // D5 pads the id to five digits, e.g. event 12 becomes banner_00012; OnTapBanner
            // parses this name back to the id.
            string name = string.Format("banner_{0:D5}", ed.id);
            // The UITexture goes in as the callback data, and OnLoadTexture casts it back to know
            // which banner to fill.
            AssetBundleLoader.instance.LoadAsset(name, OnLoadTexture, null, null, texture, true, true);
            texture.name = name;
            // The component is disabled so a loaded banner stays invisible until Update or the
            // code below makes it current.
            texture.enabled = false;
            _textures.Add(texture);

            // Banners whose prefab has a position tween get the same 0.5-second ease-in-out used
            // when they slide in.
            TweenPositionX tween = obj.GetComponent<TweenPositionX>();
            if (tween != null)
            {
                tween.method = UITweener.Method.EaseInOut;
                tween.duration = 0.5f;
            }

            // The top event gets a second banner on its own button; the button stays hidden unless
            // some event matches topEventId.
            if (id == TDDataManager.instance.topEventId)
            {
                GameObject obj2 = TDGameObjectUtility.CreateObjectFromPrefab(_texturePrefab.gameObject, _topEventBannerButton.transform);
                _topEventBanner = obj2.GetComponent<UITexture>();
                AssetBundleLoader.instance.LoadAsset(name, OnLoadTexture, null, null, _topEventBanner, true, true);
                _topEventBanner.name = name;
                _topEventLink = ed.link;
                _topEventBannerButton.SetActiveRecursively(true);
            }
        }

        // When bribetor is 0 and the connection is not Pending, an extra banner named ralbenor
        // joins the rotation and its icon is shown; otherwise the icon is hidden and no banner is
        // added.
        if (TDDataManager.instance.userData.bribetor == 0)
        {
            if (TDSystemSetting.instance.connect == Domein.Pending)
            {
                _ralbenorIcon.gameObject.SetActiveRecursively(false);
            }
            else
            {
                GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(_texturePrefab.gameObject, _eventBanner.transform);
                UITexture texture = obj.GetComponent<UITexture>();
                string name = "banner_ralbenor";
                AssetBundleLoader.instance.LoadAsset(name, OnLoadTexture, null, null, texture, true, true);
                // The object name ralbenor, not the asset name, is what OnTapBanner checks to open
                // the chain scene.
                texture.name = "ralbenor";
                texture.enabled = false;
                _textures.Add(texture);
                _ralbenorIcon.gameObject.SetActiveRecursively(true);

                TweenPositionX tween = obj.GetComponent<TweenPositionX>();
                if (tween != null)
                {
                    tween.method = UITweener.Method.EaseInOut;
                    tween.duration = 0.5f;
                }
            }
        }
        else
        {
            _ralbenorIcon.gameObject.SetActiveRecursively(false);
        }

        // The first banner in the list starts the rotation, placed at x = 1.1 and tweened to 0
        // over 0.5 seconds; with no banners _currentBanner stays as it was.
        if (_textures.Count > 0)
        {
            _currentBanner = _textures[0];
        }
        if (_currentBanner != null)
        {
            _currentBanner.transform.localPosition = new Vector3(1.1f, 0);
            _currentBanner.enabled = true;
            TweenPositionX.Begin(_currentBanner.gameObject, 0.5f, 0, UITweener.Method.EaseInOut);
        }
        _bannerShowTime = 0;

        if (TDSystemSetting.instance.connect != Domein.Pending)
        {
            _chatIcon.gameObject.SetActiveRecursively(true);
        }
        else
        {
            _chatIcon.gameObject.SetActiveRecursively(false);
        }
        _chatIcon.gameObject.SetActiveRecursively(false);

        // The notice icon is optional in the scene, hence the null check.
        if (_gmNoticeIcon != null)
        {
            _gmNoticeIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numInfomation > 0);
        }

        // Friend and present icons show their count and appear only when the count is above 0.
        _friendIcon.num = TDDataManager.instance.friendReq;
        _friendIcon.gameObject.SetActiveRecursively(TDDataManager.instance.friendReq > 0);
        _assistIcon.gameObject.SetActiveRecursively(TDDataManager.instance.CheckAssistEnabled());
        _presentIcon.num = TDDataManager.instance.numPresent;
        _presentIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numPresent > 0);
        // Raid and relief counts share one icon: 2 raids and 1 relief show a single icon with 3.
        _raidIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numRaid > 0 || TDDataManager.instance.numRelief > 0);
        _raidIcon.num = TDDataManager.instance.numRaid + TDDataManager.instance.numRelief;
        _collaboIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numCollabo > 0);
        _collaboIcon.num = TDDataManager.instance.numCollabo;
        _possessedItemsIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numPossessItem > 0);
        TDDataManager.instance.userData.ruru = TDDataManager.instance.userData.ruru;

        // The mission icon appears only when numMission is exactly 1; 0 or 2 hide it.
        if (TDDataManager.instance.numMission == 1)
        {
            _ShoshinsyaMission.gameObject.SetActiveRecursively(true);
        }
        else
        {
            _ShoshinsyaMission.gameObject.SetActiveRecursively(false);
        }

        // Shows the icon row and asks the grid to lay out its children again, since the
        // activations above change which ones are visible.
        _viewIcon.gameObject.SetActive(true);
        _viewIcon.repositionNow = true;

        // Shows the grade text for gradeId, a space, then the nickname.
        _label_Name.text = TDWording.GetGrade(TDDataManager.instance.userData.gradeId) + " " + TDDataManager.instance.userData.nickname;

        // Waits for the app-serial status update, whose result is delivered by name to
        // OnReceiveUpdateAppserialStatus on this object.
        yield return StartCoroutine(TDDataManager.instance.UpdateAppserialStatus(gameObject, "OnReceiveUpdateAppserialStatus"));
    }

    /// <summary>
    /// Cached path started from OnStartScene: builds the same countdown, banners and icons as
    /// OnReceiveMyPageInfo from stored data, without the login-bonus check or the open counter.
    /// </summary>
    IEnumerator DispMyPageInfo()
    {
        // Seconds until battle from stored times, by the same FILETIME conversion; a past time is
        // clamped to 0.
        _label_RestBattleTime.gameObject.SetActiveRecursively(true);
        _restBattleTime = (int)((TDDataManager.instance.userData.nextBtTime.ToFileTimeUtc() - TDDataManager.instance.systemData.currentSystemDate.ToFileTimeUtc()) / 10000000);
        if (_restBattleTime < 0)
            _restBattleTime = 0;
        ReloadBattleRestTime();

        // Restarts the idle count; the top banner button stays hidden unless an event matches
        // topEventId.
        _idleTime = 0;
        _topEventBannerButton.SetActiveRecursively(false);

        // Same banner construction as the network path: one hidden, rotating banner per event,
        // plus a copy on the top button for the top event.
        List<TDEventData> eventList = TDDataManager.instance.eventData;
        foreach (TDEventData ed in eventList)
        {
            int id = ed.id;
            GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(_texturePrefab.gameObject, _eventBanner.transform);
            UITexture texture = obj.GetComponent<UITexture>();
            string name = string.Format("banner_{0:D5}", ed.id);
            AssetBundleLoader.instance.LoadAsset(name, OnLoadTexture, null, null, texture, true, true);
            texture.name = name;
            texture.enabled = false;
            _textures.Add(texture);

            TweenPositionX tween = obj.GetComponent<TweenPositionX>();
            if (tween != null)
            {
                tween.method = UITweener.Method.EaseInOut;
                tween.duration = 0.5f;
            }

            if (id == TDDataManager.instance.topEventId)
            {
                GameObject obj2 = TDGameObjectUtility.CreateObjectFromPrefab(_texturePrefab.gameObject, _topEventBannerButton.transform);
                _topEventBanner = obj2.GetComponent<UITexture>();
                AssetBundleLoader.instance.LoadAsset(name, OnLoadTexture, null, null, _topEventBanner, true, true);
                _topEventBanner.name = name;
                _topEventLink = ed.link;
                _topEventBannerButton.SetActiveRecursively(true);
            }
        }

        // Extra ralbenor banner under the same conditions as the network path.
        if (TDDataManager.instance.userData.bribetor == 0)
        {
            if (TDSystemSetting.instance.connect == Domein.Pending)
            {
                _ralbenorIcon.gameObject.SetActiveRecursively(false);
            }
            else
            {
                GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(_texturePrefab.gameObject, _eventBanner.transform);
                UITexture texture = obj.GetComponent<UITexture>();
                string name = "banner_ralbenor";
                AssetBundleLoader.instance.LoadAsset(name, OnLoadTexture, null, null, texture, true, true);
                texture.name = "ralbenor";
                texture.enabled = false;
                _textures.Add(texture);
                _ralbenorIcon.gameObject.SetActiveRecursively(true);

                TweenPositionX tween = obj.GetComponent<TweenPositionX>();
                if (tween != null)
                {
                    tween.method = UITweener.Method.EaseInOut;
                    tween.duration = 0.5f;
                }
            }
        }
        else
        {
            _ralbenorIcon.gameObject.SetActiveRecursively(false);
        }

        // Starts the rotation at the first banner created, sliding it in from x = 1.1.
        if (_textures.Count > 0)
        {
            _currentBanner = _textures[0];
        }
        if (_currentBanner != null)
        {
            _currentBanner.transform.localPosition = new Vector3(1.1f, 0);
            _currentBanner.enabled = true;
            TweenPositionX.Begin(_currentBanner.gameObject, 0.5f, 0, UITweener.Method.EaseInOut);
        }
        _bannerShowTime = 0;

        if (TDSystemSetting.instance.connect != Domein.Pending)
        {
            _chatIcon.gameObject.SetActiveRecursively(true);
        }
        else
        {
            _chatIcon.gameObject.SetActiveRecursively(false);
        }
        _chatIcon.gameObject.SetActiveRecursively(false);

        // Icon visibility and counts follow the same rules as the network path, using the cached
        // counts.
        if (_gmNoticeIcon != null)
        {
            _gmNoticeIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numInfomation > 0);
        }

        _friendIcon.num = TDDataManager.instance.friendReq;
        _friendIcon.gameObject.SetActiveRecursively(TDDataManager.instance.friendReq > 0);
        _assistIcon.gameObject.SetActiveRecursively(TDDataManager.instance.CheckAssistEnabled());
        _presentIcon.num = TDDataManager.instance.numPresent;
        _presentIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numPresent > 0);
        _raidIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numRaid > 0 || TDDataManager.instance.numRelief > 0);
        _raidIcon.num = TDDataManager.instance.numRaid + TDDataManager.instance.numRelief;
        _collaboIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numCollabo > 0);
        _collaboIcon.num = TDDataManager.instance.numCollabo;
        _possessedItemsIcon.gameObject.SetActiveRecursively(TDDataManager.instance.numPossessItem > 0);
        TDDataManager.instance.userData.ruru = TDDataManager.instance.userData.ruru;

        if (TDDataManager.instance.numMission == 1)
        {
            _ShoshinsyaMission.gameObject.SetActiveRecursively(true);
        }
        else
        {
            _ShoshinsyaMission.gameObject.SetActiveRecursively(false);
        }

        // Lays out the icon grid again after the visibility changes above.
        _viewIcon.gameObject.SetActive(true);
        _viewIcon.repositionNow = true;

        _label_Name.text = TDWording.GetGrade(TDDataManager.instance.userData.gradeId) + " " + TDDataManager.instance.userData.nickname;

        // Waits for the app-serial status update, reported to OnReceiveUpdateAppserialStatus.
        yield return StartCoroutine(TDDataManager.instance.UpdateAppserialStatus(gameObject, "OnReceiveUpdateAppserialStatus"));
    }

    /// <summary>
    /// Sends the user's registration id to the server; the response goes to
    /// OnReceiveUpdateNotifySetting, registered by name before the request is sent.
    /// </summary>
    void UpdateNotifySetting()
    {
        ProtocolService.UpdateNotifySetting prt_notify = new ProtocolService.UpdateNotifySetting();
        prt_notify.request.registId = TDDataManager.instance.userData.registrationId;
        TDProtocolManager.AddProtocolListener(ProtocolId.UpdateNotifySetting, gameObject, "OnReceiveUpdateNotifySetting");
        TDProtocolManager.Request(prt_notify, IndicatorPosition.Center);
    }

    /// <summary>
    /// Removes only this one listener, leaving any other listeners on this object in place.
    /// </summary>
    void OnReceiveUpdateNotifySetting(CommonProtocolEvent prt_event)
    {
        TDProtocolManager.RemoveProtocolListener(ProtocolId.UpdateNotifySetting, gameObject, "OnReceiveUpdateNotifySetting");
    }

    /// <summary>
    /// Receivers named by UpdateAppserialStatus; both overloads exist so the name resolves with or
    /// without an event argument.
    /// </summary>
    void OnReceiveUpdateAppserialStatus()
    {
    }

    void OnReceiveUpdateAppserialStatus(CommonProtocolEvent prt_event)
    {
    }

    /// <summary>
    /// Asset-bundle callback for banner textures; data is the UITexture that the load was started
    /// for.
    /// </summary>
    public void OnLoadTexture(UnityEngine.Object ab, object data)
    {
        UITexture uiTexture = data as UITexture;
        // On success the texture is assigned and the object activated, but the UITexture component
        // keeps its enabled state, so a rotation banner still stays invisible until it becomes
        // current.
        if (ab != null)
        {
            Texture texture = ab as Texture;
            // An asset that is not a Texture is only logged; the cast gives null, which is then
            // assigned as the main texture.
            if (texture == null)
            {
                Debug.Log("texture is Null");
            }
            if (uiTexture != null)
            {
                uiTexture.mainTexture = texture;
            }
            uiTexture.gameObject.SetActiveRecursively(true);
        }
        else
        {
            Debug.Log("Load Texture Error");
            if (uiTexture != null)
            {
                uiTexture.gameObject.SetActiveRecursively(false);
                _textures.Remove(uiTexture);
            }
        }
    }

    /// <summary>
    /// Opens the scene for the current banner: ralbenor or twitter go to the chain scene with that
    /// name, any other banner is treated as an event banner.
    /// </summary>
    public void OnTapBanner()
    {
        if (_currentBanner.name == "twitter" || _currentBanner.name == "ralbenor")
        {
            TDSceneManager.instance.ChangeScene(TDSceneId.S110_Chain, _currentBanner.name);
        }
        else
        {
            // Example: banner_00012 becomes 00012 after the replace, which parses to event id 12
            // and is passed as eventId to the new-arrival scene.
            string bannerName = _currentBanner.name;
            int eventId = int.Parse(bannerName.Replace("banner_", string.Empty));
            Debug.Log(eventId);

            Dictionary<string, int> param = new Dictionary<string, int>();
            param["eventId"] = eventId;
            TDSceneManager.instance.ChangeScene(TDSceneId.S102_NewArrival, param);
        }
    }

    /// <summary>
    /// Top banner tap: opens the event link in the browser when there is one, otherwise reuses
    /// OnTapBanner by making the top banner current.
    /// </summary>
    public void OnTapTopBanner()
    {
        if (_topEventLink != string.Empty)
        {
            Application.OpenURL(_topEventLink);
        }
        else
        {
            // The top banner is not in _textures, so if the rotation advances from it, IndexOf
            // returns -1 and (-1 + 1) % Count resumes at index 0.
            _currentBanner = _topEventBanner;
            OnTapBanner();
        }
    }

    /// <summary>
    /// Per-frame driver for banner rotation, the battle countdown and the idle voice.
    /// </summary>
    void Update()
    {
        // Rotates only when there are banners and one is current.
        if (_textures != null)
        {
            if (_textures.Count > 0)
            {
                if (_currentBanner != null)
                {
                    _bannerShowTime += Time.deltaTime;
                    if (_bannerShowTime > 5.5f)
                    {
                        _currentBanner.enabled = false;
                        // Every 5.5 seconds the next banner in the list becomes current, wrapping
                        // around; with 3 banners, index 2 moves to (2 + 1) % 3 = 0, which slides
                        // in from x = 1.1.
                        _currentBanner = _textures[(_textures.IndexOf(_currentBanner) + 1) % _textures.Count];
                        _currentBanner.transform.localPosition = new Vector3(1.1f, 0);
                        _currentBanner.enabled = true;

                        TweenPositionX.Begin(_currentBanner.gameObject, 0.5f, 0, UITweener.Method.EaseInOut);
                        _bannerShowTime = 0;
                    }
                }
            }
        }
        // One tick per second of accumulated frame time; the timer resets to 0 rather than
        // subtracting, so leftover frame time is dropped and a tick never comes sooner than one
        // second.
        if (_restBattleTime > 0)
        {
            _battleShowTime += Time.deltaTime;
            if (_battleShowTime > 1.0f)
            {
                // At 0 the countdown stops, and ReloadBattleRestTime swaps the label for the
                // battle-ready sprite.
                _restBattleTime--;
                _battleShowTime = 0;

                ReloadBattleRestTime();
            }
        }

        // Runs on every frame; OnTimer resets _idleTime, so the idle voice is attempted at most
        // once per 180 seconds.
        _idleTime += Time.deltaTime;
        if (_idleTime > IdleTalkTime)
        {
            OnTimer();
        }
    }

    /// <summary>
    /// Shows the countdown while seconds remain, otherwise the battle-ready sprite.
    /// </summary>
    private void ReloadBattleRestTime()
    {
        _viewBattle.SetActiveRecursively(true);
        if (_restBattleTime > 0)
        {
            _label_RestBattleTime.gameObject.SetActiveRecursively(true);
            // Formats seconds as hours, minutes and seconds, e.g. 3725 gives 1, 2 and 5, shown as
            // 01:02:05; 100 hours or more shows three hour digits.
            _label_RestBattleTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", _restBattleTime / 3600, (_restBattleTime % 3600) / 60, (_restBattleTime % 3600) % 60);
            _sprite_EnableBattle.gameObject.SetActiveRecursively(false);
        }
        else
        {
            _label_RestBattleTime.gameObject.SetActiveRecursively(false);
            _sprite_EnableBattle.gameObject.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Opens the stamina purchase only when action points are below their maximum; at full points
    /// the tap does nothing.
    /// </summary>
    void OnShowStaminaPurchase()
    {
        if (TDDataManager.instance.userData.actPt < TDDataManager.instance.userData.maxActPt)
        {
            // Hides the banner strip before the dialog opens; OnPurchaseDialogDisabled shows it
            // again.
            _eventBanner.SetActiveRecursively(false);
            _purchaseDialog.type = PurchaseType.STAMINA_HEAL;
            // The slide animation runs in reverse to open the dialog, with EnableThenPlay
            // activating it first and DisableAfterForward hiding it once the animation later plays
            // forward.
            TDActiveAnimation.Play(_purchaseDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
        }
    }

    /// <summary>
    /// With no time left the battle tap goes straight to the battle menu scene; otherwise it offers
    /// a purchase that clears the waiting time.
    /// </summary>
    void OnShowBattlePurchase()
    {
        if(_restBattleTime <= 0 )
        {
            TDSceneManager.instance.ChangeScene(TDSceneId.S107_Dominion_001_Menu, null);
        }else{
            _eventBanner.SetActiveRecursively(false);
            _purchaseDialog.type = PurchaseType.BATTLE_TIME_CLEAR;
            TDActiveAnimation.Play(_purchaseDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
        }
    }

    /// <summary>
    /// Called when either purchase dialog closes: restores the banner strip and recomputes the
    /// countdown from stored times, since a purchase may have changed nextBtTime.
    /// </summary>
    void OnPurchaseDialogDisabled(S105_PurchaseDialog dialog)
    {
        _eventBanner.SetActiveRecursively(true);

        // Same FILETIME-to-seconds conversion as elsewhere, clamped at 0.
        _restBattleTime = (int)((TDDataManager.instance.userData.nextBtTime.ToFileTimeUtc() - TDDataManager.instance.systemData.currentSystemDate.ToFileTimeUtc()) / 10000000);
        if (_restBattleTime < 0)
            _restBattleTime = 0;
        ReloadBattleRestTime();
    }

    /// <summary>
    /// Registered only on the secondary dialog; hides the banner strip while it is open.
    /// </summary>
    void OnPurchaseDialogEnabled(S105_PurchaseDialog dialog)
    {
        _eventBanner.SetActiveRecursively(false);
    }

	/// <summary>
	/// Opens the friend dialog in assist mode, playing its animation forward and hiding it after
	/// the animation later plays in reverse.
	/// </summary>
	void OnAssistIcon()
	{
        _friendDialog.type = S124_Friend_FuncType.ASSIST;
        TDActiveAnimation.Play(_friendDialog.GetComponent<Animation>(), "S124_Dialog_Anim", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterReverse);
	}
    /// <summary>
    /// Result handler of the review suggestion; on YES it sends an OpenReview request whose
    /// response goes to OnResponseOpenReview by name.
    /// </summary>
    void OnCloseSuggestReview(Dialog result)
    {
        if (result == Dialog.YES)
        {
            ProtocolService.OpenReview prt_open = new ProtocolService.OpenReview();
            TDProtocolManager.AddProtocolListener(prt_open.protocolId, gameObject, "OnResponseOpenReview");
            TDProtocolManager.Request(prt_open, IndicatorPosition.Center);
        }
    }

    /// <summary>
    /// Handles the OpenReview result: success marks the user as reviewed, pins the open counter to
    /// 11 and opens the platform's review URL.
    /// </summary>
    void OnResponseOpenReview(CommonProtocolEvent ev)
    {
        ProtocolService.OpenReview request = ev.data as ProtocolService.OpenReview;
        // The response is read from ev.data as an OpenReview object.
        if (request.resultCode == ProtocolResultCode.None)
        {
            TDDataManager.instance.userData.isReviewed = true;
            PlayerPrefs.SetInt(TDPlayerPrefKey.openMypageCount, 11);
            PlayerPrefs.Save();

            // The review URL is chosen by the platform setting.
            Application.OpenURL(ApplicationMap.GetDlUrl((int)TDSystemSetting.instance.platform).REVIEWurl);
        }
        else if (request.response.status == 5201
          || request.response.status == 5202)
        {
            // Statuses 5201 and 5202 also mark the user as reviewed and pin the counter, but open
            // no URL.
            TDDataManager.instance.userData.isReviewed = true;
            PlayerPrefs.SetInt(TDPlayerPrefKey.openMypageCount, 11);
            PlayerPrefs.Save();
        }
    }
}
