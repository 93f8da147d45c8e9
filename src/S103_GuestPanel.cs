/*
 * Shows one guest entry in a list. Once info is set, the next Update fills nickname, level and
 * grade and loads the leader card texture; a later Update copies this panel's layer onto the card
 * and its texture sprite once that sprite exists. Reset lets both steps run again for new info,
 * and a tap forwards info to the root.
 */
using UnityEngine;

public class S103_GuestPanel : MonoBehaviour
{
    private UIRoot _root;

    public UIRoot root
    {
        get
        {
            return _root;
        }
        set
        {
            _root = value;
        }
    }

    // ゲストの情報
    private ProtocolStruct.OtherPlayerInfo _info;
    public ProtocolStruct.OtherPlayerInfo info
    {
        get
        {
            return _info;
        }
        set
        {
            _info = value;
        }
    }

    [SerializeField]
    private UIButton _button;
    [SerializeField]
    private Card _card;
    [SerializeField]
    private UILabel _labelNickName;
    [SerializeField]
    private UILabel _labelRank;
    [SerializeField]
    private UILabel _labelLevel;

    private bool _setTextureLayer = false;
    private bool _initialized = false;

    public Card card
    {
        get
        {
            return _card;
        }
    }

    public bool setTextureLayer
    {
        get
        {
            return _setTextureLayer;
        }
    }

    private void Awake()
    {
        _root = null;
    }

    private void Start()
    {
    }

    private void Update()
    {
        // Runs once per Reset; the texture is loaded only for a leader card with a positive id.
        if (!_initialized && _info != null)
        {
            if (_info.leaderCard != null && _info.leaderCard.cardId > 0)
            {
                Debug.Log("Load Guest LeaderCard");
                _card.LoadTexture(_info.leaderCard.cardId, Card.CardSize.S);
            }
            _labelNickName.text = _info.nickname;
            _labelLevel.text = string.Empty + _info.level;
            // Only the first two characters of the grade wording are shown.
            _labelRank.text = string.Empty + TDWording.GetGrade(_info.gradeId).Substring(0, 2);
            _button.defaultColor = Color.white;
            _button.enabled = true;

            _initialized = true;
        }

        // Waits until the card's texture sprite exists, then copies the layer once so card and
        // panel share it.
        if (_initialized && !_setTextureLayer && _info.leaderCard != null && _info.leaderCard.cardId > 0 && _card.textureSprite != null)
        {
            _card.gameObject.layer = gameObject.layer;
            _card.textureSprite.gameObject.layer = gameObject.layer;
            _setTextureLayer = true;
        }
    }

    public void Reset()
    {
        _initialized = false;
        _setTextureLayer = false;
    }

    public void OnTapItem()
    {
        if (_root != null)
        {
            _root.SendMessage("OnTapItem", info);
        }
    }
}
