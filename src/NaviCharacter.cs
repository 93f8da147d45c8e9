/*
 * Drives one on-screen guide character built on NGUI sprites. It loads a character atlas through a
 * MultipleAssetLoader, slides the character between preset positions with a TweenPosition,
 * cross-fades sprite changes, and plays voice clips with matching balloon text. Setting
 * characterNo starts an asynchronous atlas load; its callback assigns the sprite and then
 * re-applies the current position, so ShowCharacter may be called before the load finishes.
 * Positions come from a table built in Awake, keyed by character number and then by pattern, with
 * character 1 as the fallback. Voices play singly or as a queue that advances on tap or when a
 * clip ends, and sound callbacks are matched against _voiceName so that callbacks for superseded
 * clips are ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NaviCharacter : MonoBehaviour
{

    /// <summary>
    /// When true, Awake registers this instance as the static main; OnDestroy clears main only if
    /// it still points at this instance.
    /// </summary>
    [SerializeField] private bool _isMain;
    /// <summary>
    /// _sprite_Main shows the current image. _sprite_Sub holds the previous image during a
    /// cross-fade in ChangeSprite, and alpha code touches it only once it has an atlas.
    /// </summary>
    [SerializeField] private UISprite _sprite_Main;
    [SerializeField] private UISprite _sprite_Sub;
    [SerializeField] private NaviCharacterBalloon _balloon;
    [SerializeField] private GameObject _balloonOffset;
    /// <summary>
    /// Changes only when an atlas load completes, because OnLoadComplete copies it from
    /// _loadCharacterNo. It selects the sprite name, the voice keys and the row of
    /// characterPositions.
    /// </summary>
    [SerializeField] private int _characterNo;
    /// <summary>
    /// Second key into the position table and part of the texture name; defaults to 1.
    /// </summary>
    [SerializeField] private int _characterPattern = 1;

    /// <summary>
    /// Number of the atlas last requested. LoadCharacter ignores a request equal to it, so while it
    /// is still 0, setting characterNo to 0 loads nothing.
    /// </summary>
    private int _loadCharacterNo;

    /// <summary>
    /// Set by ShowCharacter and not cleared in this class; HideCharacter does nothing until it is
    /// true.
    /// </summary>
    private bool _isShowCharacter;

    private MultipleAssetLoader _loader;

    /// <summary>
    /// Key of the voice this character currently owns, or null; OnVoiceStart and OnVoiceEnd act on
    /// state only when their key equals it.
    /// </summary>
    private string _voiceName;

    public delegate void CallBack(NaviCharacter naviCharacter);

    /// <summary>
    /// Raised from OnShowComplete after a show move ends, or at once when no sprite is loaded.
    /// </summary>
    public event CallBack onShowFinished;

    public static NaviCharacter main { get; private set; }

    public Position position { get; private set; }

    public bool isMoving;
    public bool isTalking;

    public bool isLoadingImage { get; private set; }

    public bool isLoadingVoice;

    /// <summary>
    /// Queue of voice numbers still to play. Null means no queued sequence, which is what
    /// isTalkingReservedVoide reports, and StepVoice pops from the front.
    /// </summary>
    private List<int> _voiceReserves;
    /// <summary>
    /// When true, OnVoiceEnd advances the queue by itself instead of waiting for a tap.
    /// </summary>
    private bool _autoStepVoice;

    public bool isTalkingReservedVoide
    {
        get { return _voiceReserves != null; }
    }

    /// <summary>
    /// Filled in Awake; lookups for a character number not in it fall back to key 1.
    /// </summary>
    public Dictionary<int, CharacterPositions> characterPositions = new Dictionary<int, CharacterPositions>();

    /// <summary>
    /// Enables the tap-to-advance check in OnGUI; Awake sets it true.
    /// </summary>
    public bool isStepVoiceToTap { get; set; }

    /// <summary>
    /// Write-only: assigns the given value as the balloon anchor's local position.
    /// </summary>
    public Vector3 balloonOffset
    {
        set
        {
            var pos = _balloonOffset.transform.localPosition;
            pos = value;
            _balloonOffset.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// For None, table lookups return Vector3.zero, and the move code keeps the transform where it
    /// is instead of using a preset.
    /// </summary>
    public enum Position
    {
        None,
        Top,
        TopOut,
        Bottom,
        LeftOut,
        Left,
        Center,
        RightOut,
        Right,
        BottomOut,
    }

    /// <summary>
    /// Holds one preset point per Position for a single character pattern.
    /// </summary>
    public class CharacterPosition
    {
        private Vector3 Top;
        private Vector3 TopOut;
        private Vector3 Bottom;
        private Vector3 LeftOut;
        private Vector3 Left;
        private Vector3 Center;
        private Vector3 RightOut;
        private Vector3 Right;
        private Vector3 BottomOut;

        /// <summary>
        /// Only five points are distinct: Top, TopOut, Bottom and BottomOut all take the center
        /// value, so moving to any of them lands on Center.
        /// </summary>
        public CharacterPosition(Vector3 leftOut, Vector3 left, Vector3 center, Vector3 right, Vector3 rightOut)
        {
            LeftOut = leftOut;
            Left = left;
            Top = TopOut = Bottom = BottomOut = Center = center;
            Right = right;
            RightOut = rightOut;
        }

        /// <summary>
        /// Returns Vector3.zero for Position.None or any value outside the switch.
        /// </summary>
        public Vector3 GetPosition(Position pos)
        {
            switch (pos)
            {
                case Position.Top:
                    return Top;
                case Position.TopOut:
                    return TopOut;
                case Position.Bottom:
                    return Bottom;
                case Position.LeftOut:
                    return LeftOut;
                case Position.Left:
                    return Left;
                case Position.Center:
                    return Center;
                case Position.RightOut:
                    return RightOut;
                case Position.Right:
                    return Right;
                case Position.BottomOut:
                    return BottomOut;
            }

            return Vector3.zero;
        }
    }

    /// <summary>
    /// Maps a pattern number to its CharacterPosition for one character.
    /// </summary>
    public class CharacterPositions
    {
        public Dictionary<int, CharacterPosition> positions = new Dictionary<int, CharacterPosition>();

        /// <summary>
        /// A missing pattern yields Vector3.zero instead of throwing. For example, character 9 has
        /// only pattern 1, so asking for pattern 2 resolves to zero.
        /// </summary>
        public Vector3 GetPosition(int pattarn, Position pos)
        {
            if (positions.ContainsKey(pattarn))
            {
                return positions[pattarn].GetPosition(pos);
            }

            return Vector3.zero;
        }
    }

    /// <summary>
    /// Resets display and movement state, hides both sprites until an atlas is loaded, and builds
    /// the position table.
    /// </summary>
    private void Awake()
    {
        isStepVoiceToTap = true;
        _sprite_Main.enabled = false;
        _sprite_Sub.enabled = false;
        position = Position.None;
        isMoving = false;
        isTalking = false;
        _loader = GetComponent<MultipleAssetLoader>();
        isLoadingImage = false;

        if (_isMain)
        {
            main = this;
        }

        //CUI対応
        this.GetComponent<CommonTouch>().targetCollider = collider;

        //キャラクターの座標をセット
        CharacterPositions chara1 = new CharacterPositions();
        // Each entry lists LeftOut, Left, Center, Right and RightOut in that order. Within an
        // entry, y is shared and z is -100, so only x differs. Characters 1 to 10, 14 and 18 are
        // present, each with its own number of patterns.
        chara1.positions.Add(1,
            new CharacterPosition(new Vector3(-694, -290, -100), new Vector3(-355, -290, -100), new Vector3(35, -290, -100),
                new Vector3(355, -290, -100), new Vector3(755, -290, -100)));
        chara1.positions.Add(2,
            new CharacterPosition(new Vector3(-671, -290, -100), new Vector3(-332, -290, -100), new Vector3(12, -290, -100),
                new Vector3(332, -290, -100), new Vector3(671, -290, -100)));
        chara1.positions.Add(3,
            new CharacterPosition(new Vector3(-694, -290, -100), new Vector3(-321, -290, -100), new Vector3(1, -290, -100),
                new Vector3(321, -290, -100), new Vector3(663, -290, -100)));
        chara1.positions.Add(4,
            new CharacterPosition(new Vector3(-732, -291, -100), new Vector3(-393, -291, -100), new Vector3(73, -291, -100),
                new Vector3(393, -291, -100), new Vector3(732, -291, -100)));
        // Dictionary.Add throws on a duplicate key, so each character number, and each pattern
        // within a character, must appear once. Key 1 also serves as the fallback row.
        characterPositions.Add(1, chara1);

        CharacterPositions chara2 = new CharacterPositions();
        chara2.positions.Add(1,
            new CharacterPosition(new Vector3(-699, -298, -100), new Vector3(-336, -298, -100), new Vector3(16, -298, -100),
                new Vector3(336, -298, -100), new Vector3(755, -298, -100)));
        chara2.positions.Add(2,
            new CharacterPosition(new Vector3(-738, -301, -100), new Vector3(-287, -301, -100), new Vector3(-33, -301, -100),
                new Vector3(287, -301, -100), new Vector3(738, -301, -100)));
        chara2.positions.Add(3,
            new CharacterPosition(new Vector3(-698, -298, -100), new Vector3(-334, -298, -100), new Vector3(14, -298, -100),
                new Vector3(334, -298, -100), new Vector3(698, -298, -100)));
        chara2.positions.Add(4,
            new CharacterPosition(new Vector3(-735, -300, -100), new Vector3(-208, -300, -100), new Vector3(-113, -300, -100),
                new Vector3(208, -300, -100), new Vector3(735, -300, -100)));
        characterPositions.Add(2, chara2);

        CharacterPositions chara3 = new CharacterPositions();
        chara3.positions.Add(1,
            new CharacterPosition(new Vector3(-683, -249, -100), new Vector3(-386, -249, -100), new Vector3(66, -249, -100),
                new Vector3(386, -249, -100), new Vector3(683, -249, -100)));
        chara3.positions.Add(2,
            new CharacterPosition(new Vector3(-725, -234, -100), new Vector3(-339, -234, -100), new Vector3(19, -234, -100),
                new Vector3(339, -234, -100), new Vector3(725, -234, -100)));
        characterPositions.Add(3, chara3);

        CharacterPositions chara4 = new CharacterPositions();
        chara4.positions.Add(1,
            new CharacterPosition(new Vector3(-697, -370, -100), new Vector3(-333, -370, -100), new Vector3(13, -370, -100),
                new Vector3(333, -370, -100), new Vector3(697, -370, -100)));
        chara4.positions.Add(2,
            new CharacterPosition(new Vector3(-697, -370, -100), new Vector3(-333, -370, -100), new Vector3(13, -370, -100),
                new Vector3(333, -370, -100), new Vector3(697, -370, -100)));
        characterPositions.Add(4, chara4);

        CharacterPositions chara5 = new CharacterPositions();
        chara5.positions.Add(1,
            new CharacterPosition(new Vector3(-712, -457, -100), new Vector3(-360, -457, -100), new Vector3(40, -457, -100),
                new Vector3(360, -457, -100), new Vector3(712, -457, -100)));
        chara5.positions.Add(2,
            new CharacterPosition(new Vector3(-712, -456, -100), new Vector3(-360, -456, -100), new Vector3(40, -456, -100),
                new Vector3(360, -456, -100), new Vector3(712, -456, -100)));
        characterPositions.Add(5, chara5);

        CharacterPositions chara6 = new CharacterPositions();
        chara6.positions.Add(1,
            new CharacterPosition(new Vector3(-629, -500, -100), new Vector3(-334, -500, -100), new Vector3(14, -500, -100),
                new Vector3(334, -500, -100), new Vector3(629, -500, -100)));
        chara6.positions.Add(2,
            new CharacterPosition(new Vector3(-765, -501, -100), new Vector3(-326, -501, -100), new Vector3(6, -501, -100),
                new Vector3(326, -501, -100), new Vector3(765, -501, -100)));
        characterPositions.Add(6, chara6);

        CharacterPositions chara7 = new CharacterPositions();
        chara7.positions.Add(1,
            new CharacterPosition(new Vector3(-670, -400, -100), new Vector3(-301, -400, -100), new Vector3(-20, -400, -100),
                new Vector3(301, -400, -100), new Vector3(670, -400, -100)));
        chara7.positions.Add(2,
            new CharacterPosition(new Vector3(-652, -400, -100), new Vector3(-319, -400, -100), new Vector3(-1, -400, -100),
                new Vector3(319, -400, -100), new Vector3(652, -400, -100)));
        characterPositions.Add(7, chara7);

        CharacterPositions chara8 = new CharacterPositions();
        chara8.positions.Add(1,
            new CharacterPosition(new Vector3(-685, -401, -100), new Vector3(-387, -401, -100), new Vector3(67, -401, -100),
                new Vector3(387, -401, -100), new Vector3(685, -401, -100)));
        chara8.positions.Add(2,
            new CharacterPosition(new Vector3(-723, -353, -100), new Vector3(-347, -353, -100), new Vector3(27, -353, -100),
                new Vector3(347, -353, -100), new Vector3(723, -353, -100)));
        characterPositions.Add(8, chara8);

        CharacterPositions chara9 = new CharacterPositions();
        chara9.positions.Add(1,
            new CharacterPosition(new Vector3(-677, -233, -100), new Vector3(-335, -233, -100), new Vector3(15, -233, -100),
                new Vector3(335, -233, -100), new Vector3(677, -233, -100)));
        characterPositions.Add(9, chara9);

        CharacterPositions chara10 = new CharacterPositions();
        chara10.positions.Add(1,
            new CharacterPosition(new Vector3(-694, -282, -100), new Vector3(-355, -282, -100), new Vector3(35, -282, -100),
                new Vector3(310, -282, -100), new Vector3(755, -282, -100)));
        chara10.positions.Add(2,
            new CharacterPosition(new Vector3(-671, -282, -100), new Vector3(-332, -282, -100), new Vector3(12, -282, -100),
                new Vector3(310, -282, -100), new Vector3(671, -282, -100)));
        chara10.positions.Add(3,
            new CharacterPosition(new Vector3(-694, -282, -100), new Vector3(-321, -282, -100), new Vector3(1, -282, -100),
                new Vector3(310, -282, -100), new Vector3(663, -282, -100)));
        chara10.positions.Add(4,
            new CharacterPosition(new Vector3(-732, -282, -100), new Vector3(-393, -282, -100), new Vector3(10, -282, -100),
                new Vector3(310, -282, -100), new Vector3(732, -282, -100)));
        characterPositions.Add(10, chara10);

        CharacterPositions chara14 = new CharacterPositions();
        chara14.positions.Add(1,
            new CharacterPosition(new Vector3(-699, -298, -100), new Vector3(-336, -298, -100), new Vector3(16, -298, -100),
                new Vector3(336, -298, -100), new Vector3(755, -298, -100)));
        chara14.positions.Add(2,
            new CharacterPosition(new Vector3(-738, -301, -100), new Vector3(-287, -301, -100), new Vector3(-33, -301, -100),
                new Vector3(287, -301, -100), new Vector3(738, -301, -100)));
        chara14.positions.Add(3,
            new CharacterPosition(new Vector3(-698, -298, -100), new Vector3(-334, -298, -100), new Vector3(14, -298, -100),
                new Vector3(334, -298, -100), new Vector3(698, -298, -100)));
        chara14.positions.Add(4,
            new CharacterPosition(new Vector3(-735, -300, -100), new Vector3(-208, -300, -100), new Vector3(55, -300, -100),
                new Vector3(208, -300, -100), new Vector3(735, -300, -100)));
        characterPositions.Add(14, chara14);

        CharacterPositions chara18 = new CharacterPositions();
        chara18.positions.Add(1,
            new CharacterPosition(new Vector3(-694, -340, -100), new Vector3(-279, -340, -100), new Vector3(35, -340, -100),
                new Vector3(279, -340, -100), new Vector3(755, -340, -100)));
        characterPositions.Add(18, chara18);
    }

    /// <summary>
    /// The identity check stops an instance that is no longer main from clearing a newer main.
    /// </summary>
    private void OnDestroy()
    {
        if (main == this)
        {
            main = null;
        }
    }

    /// <summary>
    /// Reading returns the loaded number; writing starts an asynchronous load, and the getter keeps
    /// the old value until OnLoadComplete.
    /// </summary>
    public int characterNo
    {
        get { return _characterNo; }
        set { LoadCharacter(value); }
    }

    /// <summary>
    /// An unchanged value is ignored. While a load is pending, only the field changes and
    /// OnLoadComplete uses it when it builds the sprite name; otherwise the sprite cross-fades to
    /// the new pattern within the current atlas.
    /// </summary>
    public int characterPattern
    {
        get { return _characterPattern; }
        set
        {
            if (_characterPattern != value)
            {
                _characterPattern = value;

                if (!_loader.isDone)
                {
                    //ロード完了していない場合はロード完了時に表示が切り替わるように調整
                    return;
                }

                ChangeSprite(_sprite_Main.atlas, _characterNo, _characterPattern);
            }
        }
    }

    //スプライトの変更（トランジション付き）
    private void ChangeSprite(UIAtlas atlas, int characterNo, int characterPattern)
    {
        //アトラスチェック
        if (atlas == null)
        {
            return;
        }

        //セットするテクスチャ名を取得
        string textureName = TDAssetName.GetCharacterTexture(characterNo, characterPattern);

        //同じテクスチャならば何もしない
        if (atlas == _sprite_Main.atlas && _sprite_Main.spriteName == textureName)
        {
            return;
        }

        // Both branches fall through to the fade code below.
        if (_sprite_Main.atlas == null)
        {
            //何も表示されていない場合はトランジションなし

            _sprite_Main.atlas = atlas;

            _sprite_Main.gameObject.SetActive(true);
            // Scale takes the sprite's inner width and height, and y moves down by half the
            // height; for example, a height of 600 gives y = -300.
            _sprite_Main.transform.localScale = new Vector3(_sprite_Main.sprite.inner.width, _sprite_Main.sprite.inner.height, 1);
            _sprite_Main.transform.localPosition = new Vector3(0, _sprite_Main.sprite.inner.height / 2 * -1, 0);
            _sprite_Main.alpha = 1.0f; //常に不透明にしておく
        }
        else
        {
            //何かかが表示されている場合はトランジションあり

            _sprite_Sub.atlas = _sprite_Main.atlas;
            // Sub copies the old image and is placed using the old sprite's height before Main is
            // switched; swapping these steps would give Sub the new image instead.
            _sprite_Sub.spriteName = _sprite_Main.spriteName;
            _sprite_Sub.transform.localPosition = new Vector3(0, _sprite_Main.sprite.inner.height / 2 * -1, 0);
            _sprite_Sub.MakePixelPerfect();

            _sprite_Main.atlas = atlas;
            _sprite_Main.spriteName = textureName;
            _sprite_Main.transform.localPosition = new Vector3(0, _sprite_Main.sprite.inner.height / 2 * -1, 0);
            _sprite_Main.MakePixelPerfect();
        }

        //トランジション
        float duration = 0.2f;
        // Each 0.2 s fade runs only if that sprite's object carries a TweenAlpha. Sub is faded
        // only once it has an atlas, which stays set after the first swap.
        TweenAlpha tweenMain = _sprite_Main.gameObject.GetComponent<TweenAlpha>();
        TweenAlpha tweenSub = _sprite_Sub.atlas != null ? _sprite_Sub.gameObject.GetComponent<TweenAlpha>() : null;

        if (tweenSub != null)
        {
            _sprite_Sub.gameObject.SetActive(true);

            // Sub starts from Main's current alpha so the outgoing image does not jump, then fades
            // to 0 while Main fades from 0 to 1.
            _sprite_Sub.alpha = _sprite_Main.alpha;
            tweenSub.from = _sprite_Sub.alpha;
            tweenSub.to = 0;
            tweenSub.delay = 0;
            tweenSub.duration = duration;
            tweenSub.Reset();
            tweenSub.Play(true);
        }

        if (tweenMain != null)
        {
            _sprite_Main.gameObject.SetActive(true);

            _sprite_Main.alpha = 0;
            tweenMain.Reset();
            tweenMain.from = 0;
            tweenMain.to = 1;
            tweenMain.delay = 0;
            tweenMain.duration = duration;
            tweenMain.Play(true);
        }
    }

    /// <summary>
    /// Fades Main, and Sub if it has an atlas, from each sprite's current alpha to the target over
    /// the given duration; a sprite without a TweenAlpha component is skipped.
    /// </summary>
    public void TweenAlpha(float duration, float to)
    {

        TweenAlpha tweenMain = _sprite_Main.gameObject.GetComponent<TweenAlpha>();
        TweenAlpha tweenSub = _sprite_Sub.atlas != null ? _sprite_Sub.gameObject.GetComponent<TweenAlpha>() : null;

        if (tweenMain != null)
        {
            tweenMain.from = _sprite_Main.alpha;
            tweenMain.to = to;
            tweenMain.delay = 0;
            tweenMain.duration = duration;
            tweenMain.Play(true);
            tweenMain.Reset();
        }

        if (tweenSub != null)
        {
            tweenSub.from = _sprite_Sub.alpha;
            tweenSub.to = to;
            tweenSub.delay = 0;
            tweenSub.duration = duration;
            tweenSub.Play(true);
            tweenSub.Reset();
        }
    }


    /// <summary>
    /// The getter prefers Main's alpha, reads Sub only when Main is null and Sub has an atlas, and
    /// otherwise returns 0. The setter writes to each sprite that qualifies.
    /// </summary>
    public float alpha
    {
        get
        {
            if (_sprite_Main != null)
            {
                return _sprite_Main.alpha;
            }
            else if (_sprite_Sub != null && _sprite_Sub.atlas != null)
            {
                return _sprite_Sub.alpha;
            }

            return 0;
        }

        set
        {
            if (_sprite_Main != null)
            {
                _sprite_Main.alpha = value;
            }

            if (_sprite_Sub != null && _sprite_Sub.atlas != null)
            {
                _sprite_Sub.alpha = value;
            }
        }
    }

    //いずれかの位置にキャラクターを表示する
    public void ShowCharacter(Position to = Position.Right)
    {
        // Asking for the current position does nothing: there is no move and no onShowFinished.
        if (to == position)
        {
            return;
        }

        // isMoving stays true until OnShowComplete. The target is stored first so a later
        // ReloadCharacterPosition, such as the one OnLoadComplete makes, can still apply it.
        isMoving = true;
        _isShowCharacter = true;
        position = to;

        ReloadCharacterPosition();
    }

    //指定した位置から別の位置に移動してキャラクターを表示する
    public void ShowCharacter(Position from, Position to)
    {
        // Snaps the transform to the start preset before delegating; with from set to None it
        // starts where it is. If from equals to, the inner call returns at once, so nothing moves
        // and onShowFinished is not raised.
        Vector3 fromPos = transform.localPosition;

        if (from != Position.None)
        {
            if (characterPositions.ContainsKey(_characterNo))
            {
                fromPos = characterPositions[_characterNo].GetPosition(_characterPattern, from);
            }
            else
            {
                fromPos = characterPositions[1].GetPosition(_characterPattern, from);
            }
        }

        transform.localPosition = fromPos;
        position = from;

        ShowCharacter(to);
    }

    public void ShowBalloon(string text)
    {
        // Clearing the key makes callbacks from an earlier voice stop matching, so they neither
        // replace this text nor reset isTalking.
        _voiceName = null;
        int direction = 0;

        switch (position)
        {
            case Position.Right:
                direction = 1;
                break;
            case Position.Left:
                direction = -1;
                break;
        }

        var pos = _balloon.gameObject.transform.localPosition;
        // Right gives direction 1 and x = -60, and Left gives -1 and x = 60; every other position
        // gives 0 and x = 0.
        pos.x = -60 * direction;
        _balloon.gameObject.transform.localPosition = pos;

        _balloon.ShowBalloon(text, direction);
    }

    /// <summary>
    /// Looks up the localized line for the voice key without playing any sound; isTalking is set
    /// only when a line is found.
    /// </summary>
    public void ShowBalloon(int voiceNo)
    {
        //テキスト表示
        string voiceKey = TDAssetName.GetSoundVoice((TDCharacterNo)_characterNo, voiceNo);

        string displayText;
        if (Localization.instance.TryGet(voiceKey, out displayText))
        {
            ShowBalloon(displayText);
            isTalking = true;
        }
    }

    /// <summary>
    /// Plays one voice and drops any queue, so later taps or clip ends have nothing to step to.
    /// </summary>
    public void PlayVoice(int voiceNo, TDSoundManager.SoundHandler onVoiceStart = null, TDSoundManager.SoundHandler onVoiceEnd = null)
    {
        _voiceReserves = null;
        PlayStepVoice(voiceNo, onVoiceStart, onVoiceEnd);
    }

    /// <summary>
    /// Marks the voice as loading until OnVoiceStart and records its key as current. It passes the
    /// key and both caller handlers as one object array, which OnVoiceStart and OnVoiceEnd unpack
    /// by index 0, 1 and 2.
    /// </summary>
    private void PlayStepVoice(int voiceNo, TDSoundManager.SoundHandler onVoiceStart = null, TDSoundManager.SoundHandler onVoiceEnd = null)
    {
        isLoadingVoice = true;

        //ボイス再生
        CommonDebug.Log("PlayVoice:" + voiceNo);
        _voiceName = TDAssetName.GetSoundVoice((TDCharacterNo)_characterNo, voiceNo);
        isTalking = true;
        TDSoundManager.Instance.PlayVoice(_voiceName, OnVoiceStart, OnVoiceEnd, new object[] { _voiceName, onVoiceStart, onVoiceEnd });
    }

    /// <summary>
    /// Copies the numbers into a fresh queue and plays the first; for example, {3, 5} plays 3 now
    /// and leaves [5] queued. Queued clips play without caller handlers.
    /// </summary>
    public void PlayVoice(IEnumerable<int> voiceNo, bool autoStepVoice = false)
    {
        _autoStepVoice = autoStepVoice;
        _voiceReserves = new List<int>();
        _voiceReserves.AddRange(voiceNo);
        StepVoice();
    }

    /// <summary>
    /// Does nothing without a queue. Once the queue is empty, the next step drops it and stops the
    /// last clip by key, so with {3, 5} the step taken after 5 has begun ends the sequence.
    /// </summary>
    private void StepVoice()
    {
        if (_voiceReserves != null)
        {
            if (_voiceReserves.Count > 0)
            {
                int reserve = _voiceReserves[0];
                _voiceReserves.RemoveAt(0);
                PlayStepVoice(reserve);
            }
            else
            {
                _voiceReserves = null;

                if (_voiceName != null)
                {
                    // Any exception from stopping is swallowed so that _voiceName is still cleared
                    // afterwards.
                    try
                    {
                        TDSoundManager.Instance.StopVoice(_voiceName);
                    }
                    catch (System.Exception)
                    {
                    }

                    _voiceName = null;
                }
            }
        }
    }

    /// <summary>
    /// Drops the queue, stops voices through the sound manager's parameterless StopVoice, and
    /// forgets the current key so that pending callbacks are ignored.
    /// </summary>
    public void StopVoice()
    {
        if (_voiceReserves != null)
        {
            _voiceReserves.Clear();
            _voiceReserves = null;
        }

        TDSoundManager.Instance.StopVoice();
        _voiceName = null;
    }

    public void OnGUI()
    {
        // A tap steps forward only after the current clip has started. isLoadingVoice is cleared
        // in OnVoiceStart, with or without a localized line.
        if (isStepVoiceToTap && isLoadingVoice == false && Event.current.isMouse && Input.GetMouseButton(0))
        {
            // isTalking is cleared on every qualifying tap, even when there is no queue to
            // advance.
            isTalking = false;
            StepVoice();
        }
    }

    /// <summary>
    /// Text is shown only when the callback's key is still _voiceName, but the caller's start
    /// handler is invoked in every case, with null data.
    /// </summary>
    public void OnVoiceStart(AudioClip audioClip, object data)
    {
        object[] dataList = data as object[];
        string voiceKey = dataList[0] as string;
        TDSoundManager.SoundHandler onVoiceStart = dataList[1] as TDSoundManager.SoundHandler;

        if (_voiceName == voiceKey)
        {
            // TryGet reuses voiceKey as its out argument, so after a successful lookup voiceKey
            // holds the display text rather than the key.
            isLoadingVoice = false;
            if (Localization.instance.TryGet(voiceKey, out voiceKey))
            {
                int direction = 0;

                switch (position)
                {
                    case Position.Right:
                        direction = 1;
                        break;
                    case Position.Left:
                        direction = -1;
                        break;
                }

                // A destroyed balloon raises MissingReferenceException, which is logged as a
                // warning instead of escaping the callback.
                try
                {
                    var pos = _balloon.gameObject.transform.localPosition;
                    pos.x = -60 * direction;
                    _balloon.gameObject.transform.localPosition = pos;
                    _balloon.ShowBalloon(voiceKey, direction);
                }
                catch (MissingReferenceException ex)
                {
                    CommonDebug.LogWarning(ex.Message);
                }
            }
        }

        if (onVoiceStart != null)
        {
            onVoiceStart(audioClip, null);
        }
    }

    /// <summary>
    /// The caller's end handler runs first, whatever the key. State is reset, and the queue
    /// auto-advanced, only for the current voice.
    /// </summary>
    public void OnVoiceEnd(AudioClip audioClip, object data)
    {
        object[] dataList = data as object[];
        string voiceKey = dataList[0] as string;
        TDSoundManager.SoundHandler onVoiceEnd = dataList[2] as TDSoundManager.SoundHandler;

        if (onVoiceEnd != null)
        {
            onVoiceEnd(audioClip, null);
        }

        if (_voiceName == voiceKey)
        {
            _voiceName = null;
            isTalking = false;

            if (_autoStepVoice)
            {
                StepVoice();
            }
        }
    }

    /// <summary>
    /// Drops the queue, stops the current clip by its key, then hides the balloon; _voiceName
    /// itself is not cleared here.
    /// </summary>
    public void HideBalloon(bool isAnimation = true)
    {
        _voiceReserves = null;

        if (_voiceName != null)
        {
            TDSoundManager.Instance.StopVoice(_voiceName);
        }

        _balloon.HideBalloon(isAnimation);
    }

    /// <summary>
    /// Returns early while the loader still counts loads. With a sprite, it tweens to the preset
    /// for position (or to the current spot for None) and enables both sprites; without one, it
    /// reports completion at once without moving.
    /// </summary>
    private void ReloadCharacterPosition()
    {
        if (_loader.loadCount > 0)
        {
            return;
        }

        Vector3 pos = transform.localPosition;

        if (_sprite_Main.sprite != null)
        {
            _sprite_Main.enabled = true;
            _sprite_Sub.enabled = true;

            float width = _sprite_Main.sprite.inner.width;
            float height = _sprite_Main.sprite.inner.height;

            if (position != Position.None)
            {
                if (characterPositions.ContainsKey(_characterNo))
                {
                    pos = characterPositions[_characterNo].GetPosition(_characterPattern, position);
                }
                else
                {
                    pos = characterPositions[1].GetPosition(_characterPattern, position);
                }
            }

            var anime = GetComponent<TweenPosition>();

            anime.from = transform.localPosition;
            anime.to = pos;

            _sprite_Main.gameObject.SetActive(true);

            anime.delay = 0;
            // Duration scales with horizontal distance at 1.2 s per 960 units. For character 1
            // pattern 1, Left (x -355) to Right (x 355) is 710 units, so 1.2 * 710 / 960 is about
            // 0.89 s, and zero distance gives zero duration.
            anime.duration = 1.2f * (Mathf.Abs(anime.from.x - anime.to.x) / 960);

            // Reassigned on each call, which replaces any hide handler that HideCharacter set on
            // the same tween.
            anime.onFinished = OnShowComplete;
            anime.Reset();
            anime.Play(true);

            this.gameObject.SetActive(true);
        }
        else
        {
            OnShowComplete(null);
        }
    }

    /// <summary>
    /// Ends the move state set by ShowCharacter or HideCharacter and notifies listeners with this
    /// instance.
    /// </summary>
    private void OnShowComplete(UITweener tweener)
    {
        isMoving = false;

        if (onShowFinished != null)
        {
            if (onShowFinished != null)
            {
                onShowFinished(this);
            }
        }
    }

    public void HideCharacter(Position to = Position.None, bool isAnimation = true)
    {
        // Does nothing before the first ShowCharacter.
        if (!_isShowCharacter)
        {
            return;
        }

        // With no target, Center and Right exit right and Left exits left. From any other
        // position, the target stays None: the character keeps its place, but position becomes
        // None.
        if (to == Position.None)
        {
            switch (position)
            {
                case Position.Center:
                case Position.Right:
                    to = Position.RightOut;
                    break;
                case Position.Left:
                    to = Position.LeftOut;
                    break;
            }
        }

        Vector3 pos = transform.localPosition;

        if (to != Position.None)
        {
            if (characterPositions.ContainsKey(_characterNo))
            {
                pos = characterPositions[_characterNo].GetPosition(_characterPattern, to);
            }
            else
            {
                pos = characterPositions[1].GetPosition(_characterPattern, to);
            }
        }

        position = to;

        if (isAnimation)
        {
            isMoving = true;
            var anime = GetComponent<TweenPosition>();

            anime.from = transform.localPosition;
            anime.to = pos;

            anime.delay = 0;
            // Unlike showing, there is no 1.2 factor, so the speed is 1 s per 960 units; for
            // example, Right (x 355) to RightOut (x 755) is 400 units, about 0.42 s.
            anime.duration = Mathf.Abs(anime.from.x - anime.to.x) / 960;
            anime.Reset();

            anime.onFinished = OnCharacterHideFinished;
            anime.Play(true);
        }
        else
        {
            // Without animation the transform jumps and the sprites stay enabled, since
            // OnCharacterHideFinished runs only from the tween.
            transform.localPosition = pos;
            isMoving = false;
        }
    }

    /// <summary>
    /// Hides both sprites after the slide-out; the GameObject stays active.
    /// </summary>
    private void OnCharacterHideFinished(UITweener tweener)
    {
        isMoving = false;
        _sprite_Main.enabled = false;
        _sprite_Sub.enabled = false;
    }

    private void LoadCharacter(int characterNo)
    {
        // Compares against the last requested number, not the loaded one, so repeating a pending
        // request is dropped.
        if (_loadCharacterNo == characterNo)
        {
            Debug.Log("キャラクターアトラスのロードキャンセル:" + characterNo);
            return;
        }

        Debug.Log("キャラクターアトラスのロード開始:" + characterNo);

        isLoadingImage = true;
        _loadCharacterNo = characterNo;

        // Input stays blocked until OnLoadComplete unblocks it, and the loader is limited to one
        // load at a time.
        TDSceneManager.instance.BlockControl(true);
        _loader.LoadReserve(TDAssetName.GetCharacterAtlas(characterNo), typeof(UIAtlas), OnLoadComplete,
                  MultipleAssetLoader.ReserveMode.Release_Manual, null);
        _loader.maxLoadCount = 1;
        _loader.RunReservations();
    }

    private void OnLoadComplete(Object atlasObj)
    {
        Debug.Log("キャラクターアトラスのロード完了：" + atlasObj);

        // The number is committed even when the atlas is null; in that case the previous sprite
        // stays in place.
        _characterNo = _loadCharacterNo;

        if (atlasObj != null)
        {
            UIAtlas itemAtlas = atlasObj as UIAtlas;

            _sprite_Main.atlas = itemAtlas;
            _sprite_Main.spriteName = TDAssetName.GetCharacterTexture(_characterNo, _characterPattern);
            _sprite_Main.MakePixelPerfect();
            _sprite_Main.gameObject.SetActive(true);
            _sprite_Main.transform.localPosition = new Vector3(0, _sprite_Main.sprite.inner.height / 2 * -1, 0);
        }

        // Re-applies the stored position now that a sprite exists, and raises onShowFinished
        // through that path.
        ReloadCharacterPosition();
        // Cleared only after positioning, so isLoadingImage stays true while
        // ReloadCharacterPosition runs.
        isLoadingImage = false;
        ((BoxCollider)collider).extents = _sprite_Main.transform.localScale / 2;
        TDSceneManager.instance.BlockControl(false);
    }
}
