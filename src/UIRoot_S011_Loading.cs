/// <summary>
/// スタートアップ_UIシーン
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * @class LoadingBootParam
 * @brief ロード開始パラメーター
 * @date 2012/2/17
 */
public class LoadingBootParam
{
    /// <summary>
    /// Defaults are overwritten by the constructor; OnStartScene treats a null param like
    /// isShowNaviCharacter true.
    /// </summary>
    public LoadingTarget target = LoadingTarget.Other;
    public bool isShowNaviCharacter = true;

    public LoadingBootParam(LoadingTarget target,bool isShowNaviCharacter)
    {
        this.target = target;
        this.isShowNaviCharacter = isShowNaviCharacter;
    }
}

/**
 * @class UIRoot_S011_Loading
 * @brief ローディングカットイン
 * @date 2012/2/17
 * @remark ローディングの画面でのナビのアニメーションやボイス再生を担う
 */
public class UIRoot_S011_Loading : MonoBehaviour
{
    [SerializeField]
    private NaviCharacter _naviCharacter;
    private string _currentVoice = null;
    [SerializeField]
    private UILabel _loadingLabel;
    [SerializeField]
    private UISprite _fadeSprite;
    /// <summary>
    /// Becomes true once the navigator has finished showing, or at once when no navigator is shown;
    /// OnAwakeScene resets it.
    /// </summary>
    public bool isShowFinished {
        get;
        private set;
    }
    /// <summary>
    /// The returned Coroutine lets a caller yield until isShowFinished.
    /// </summary>
    public Coroutine WaitForShow() {
        return StartCoroutine(CoWaitForShow());
    }
    private IEnumerator CoWaitForShow() {
        while (!this.isShowFinished) {
            yield return 0;
        }
    }
    public Coroutine WaitForInput() {
        this._loadingLabel.text = "Touch Screen";
        return StartCoroutine(CoWaitForInput());
    }
    /// <summary>
    /// Ends on the first frame mouse button 0 is held, so a button already held finishes it at
    /// once.
    /// </summary>
    private IEnumerator CoWaitForInput() {
        while (!Input.GetMouseButton(0)) {
            yield return 0;
        }
    }
    /// <summary>
    /// Shows the touch prompt only when input can skip the voice.
    /// </summary>
    public Coroutine WaitForVoice(float timeout=15.0f, bool isWaitingInput=true) {
        if (isWaitingInput) {
            _loadingLabel.text = "Touch Screen";
        }
        return StartCoroutine(CoWaitForVoice(timeout, isWaitingInput));
    }
    /// <summary>
    /// Waits while the navigator is talking, leaving early on a click when isWaitingInput is set or
    /// when timeout seconds have passed; a negative timeout waits without limit. Started at time 3
    /// with the default 15, it breaks on the first frame after time 18. The voice and balloon are
    /// stopped either way.
    /// </summary>
    private IEnumerator CoWaitForVoice(float timeout, bool isWaitingInput) {
        float currentTime = Time.time;
        while (_naviCharacter.isTalking) {
            bool skip = isWaitingInput && Input.GetMouseButton(0);
            if (skip || (timeout >= 0.0f && currentTime + timeout < Time.time)) {
                Debug.Log(skip ? "ボイス再生スキップ" : "ボイス再生終了のタイムアウト");
                break;
            }
            yield return 0;
        }
        _naviCharacter.StopVoice();
        _naviCharacter.HideBalloon(true);
    }
    public Coroutine WaitForFade(bool fadeOut, float duration=0.5f) {
        return StartCoroutine(CoWaitForFade(fadeOut, duration));
    }
    /// <summary>
    /// The start alpha is set explicitly so the fade begins from the opposite end whatever alpha
    /// the sprite had, and one more frame passes after the tween component disables itself.
    /// </summary>
    private IEnumerator CoWaitForFade(bool fadeOut, float duration) {
        _fadeSprite.alpha = fadeOut ? 0 : 1;
        TweenAlpha tw= TweenAlpha.Begin (_fadeSprite.gameObject, duration, fadeOut ? 1 : 0);
        while (tw.enabled) {
            yield return 0;
        }
        yield return 0;
    }
    void OnAwakeScene() {
        _fadeSprite.alpha = 0;
        _naviCharacter.HideBalloon(false);
        isShowFinished = false;
    }
    /// <summary>
    /// Shows the navigator only when the user already has an affiliation and the param is absent or
    /// asks for it; the affiliation picks the character, with TDCharacterNo.Line for unknown codes.
    /// In every other case the navigator is hidden at RightOut and isShowFinished is set
    /// immediately.
    /// </summary>
    void OnStartScene(TDSceneEvent ev) {
        LoadingBootParam param = ev.data != null ?  ev.data as LoadingBootParam : null;
        if (TDDataManager.instance.userData.affiliation != (int)TDAffiliationCode.None) {
            if (param == null || param.isShowNaviCharacter) {
                int affiliation = TDDataManager.instance.userData.affiliation;
                switch ((TDAffiliationCode)affiliation) {
                    case TDAffiliationCode.Ferarudo:
                        _naviCharacter.characterNo = (int)TDCharacterNo.Line;
                        break;
                    case TDAffiliationCode.Randim:
                        _naviCharacter.characterNo = (int)TDCharacterNo.Shull;
                        break;
                    case TDAffiliationCode.Gritennia:
                        _naviCharacter.characterNo = (int)TDCharacterNo.Eris;
                        break;
                    case TDAffiliationCode.Murakumo:
                        _naviCharacter.characterNo = (int)TDCharacterNo.Sakuya;
                        break;
                    default:
                        _naviCharacter.characterNo = (int)TDCharacterNo.Line;
                        break;
                }
                _naviCharacter.characterPattern = 1;
                _naviCharacter.HideBalloon(false);
                _naviCharacter.HideCharacter(NaviCharacter.Position.RightOut, false);
                _naviCharacter.ShowCharacter(NaviCharacter.Position.Right);
                
                // If ShowCharacter started a move, OnShowFinished waits for the character's event;
                // otherwise it runs now.
                if (_naviCharacter.isMoving) {
                    _naviCharacter.onShowFinished += OnShowFinished;
                } else {
                    OnShowFinished(_naviCharacter);
                }

            } else {
                isShowFinished = true;
				 _naviCharacter.HideCharacter(NaviCharacter.Position.RightOut, false);
            }
        } else {
            isShowFinished = true;
            _naviCharacter.HideCharacter(NaviCharacter.Position.RightOut, false);
        }
        // The label is only touched when a param is given; Quest gets a loading message and every
        // other target an empty text.
        if (param != null && this._loadingLabel != null) {
            switch (param.target) {
                case LoadingTarget.Quest:
				    _loadingLabel.text = "召喚戰的加載需要些許時間。";
                    break;
                case LoadingTarget.Shop:
                case LoadingTarget.Other:
                default:
                    _loadingLabel.text = string.Empty;
                    break;
            }
        }
    }
    /// <summary>
    /// Unsubscribes first so one show triggers this once, then plays one random voice and enables
    /// touch on the navigator, which OnDown handles and OnRemoveScene undoes.
    /// </summary>
    void OnShowFinished(NaviCharacter naviCharacter) {
        _naviCharacter.onShowFinished -= OnShowFinished;
        isShowFinished = true;
        List<int> voiceList = new List<int>();
        TDAffiliationCode affiliation = (TDAffiliationCode)TDDataManager.instance.userData.affiliation;
        int gradeId = TDDataManager.instance.userData.gradeId;
        // ランク依存外および親密度なしの場合
        voiceList.Add(11201);
        voiceList.Add(11202);
        voiceList.Add(11203);
        voiceList.Add(11204);
        voiceList.Add(11205);
        voiceList.Add(11206);
        voiceList.Add(11207);
        voiceList.Add(11208);
        voiceList.Add(11209);
        voiceList.Add(11210);
        voiceList.Add(11211);
        voiceList.Add(11212);
        voiceList.Add(11213);
        voiceList.Add(11214);
        voiceList.Add(11215);
        voiceList.Add(11216);
        voiceList.Add(11217);
        voiceList.Add(11218);
        voiceList.Add(11219);
        voiceList.Add(11220);
        voiceList.Add(11221);
        voiceList.Add(11222);
        voiceList.Add(11223);
        voiceList.Add(11224);
        voiceList.Add(11225);
        voiceList.Add(11226);
        voiceList.Add(11227);
        voiceList.Add(11228);
        voiceList.Add(11229);
        voiceList.Add(11230);
        // Random.Range with int bounds excludes the maximum, so any of the 30 entries can be
        // chosen.
        _naviCharacter.PlayVoice(voiceList[UnityEngine.Random.Range(0, voiceList.Count)]);
        CommonTouch ct = _naviCharacter.GetComponent<CommonTouch>();
        ct.enabled = true;
        ct.onDownEvent += OnDown;
        _naviCharacter.collider.enabled = true;
        
    }

    /// <summary>
    /// Undoes the touch setup from OnShowFinished and drops a still-pending show subscription, then
    /// stops any voice.
    /// </summary>
    void OnRemoveScene() {
        CommonTouch ct = _naviCharacter.GetComponent<CommonTouch>();
        ct.enabled = false;
        ct.onDownEvent -= OnDown;
        _naviCharacter.collider.enabled = false;
        _naviCharacter.onShowFinished -= OnShowFinished;
        TDSoundManager.Instance.StopVoice();
    }
    /// <summary>
    /// Ignores taps while a voice is loading, being spoken or playing. The grade's class picks an
    /// id range with an exclusive top: A and S give 10201 to 10210, B 10301 to 10312, C 10401 to
    /// 10413, None and D 10501 to 10513. Any other class leaves voiceId 0 and nothing plays.
    /// </summary>
    void OnDown(CommonTouchEvent ev) {
        CommonTouch ct = _naviCharacter.GetComponent<CommonTouch>();
        if (_naviCharacter.isLoadingVoice
            || _naviCharacter.isTalking
            || TDSoundManager.Instance.IsPlayingVoice()) {
            return;
        }
        int voiceId = 0;
        TDGrade.ClassId classId = TDGrade.GetClassId(TDDataManager.instance.userData.gradeId);
        switch (classId) {
            case TDGrade.ClassId.A:
            case TDGrade.ClassId.S:
                voiceId = UnityEngine.Random.Range(10201, 10211);
                break;
            case TDGrade.ClassId.B:
                voiceId = UnityEngine.Random.Range(10301, 10313);
                break;
            case TDGrade.ClassId.C:
                voiceId = UnityEngine.Random.Range(10401, 10414);
                break;
            case TDGrade.ClassId.None:
            case TDGrade.ClassId.D:
                voiceId = UnityEngine.Random.Range(10501, 10514);
                break;
        }

        if (voiceId != 0) {
            _naviCharacter.PlayVoice(voiceId);
        }
    }
}
