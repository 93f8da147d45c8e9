/*
 * Shows the user's deck cost, card holder, vm, orb, friend-point and event-point values inside a
 * UITable. The visibility properties only raise repositionNow when their value changes. Update
 * then applies every visibility flag to its group and asks the table to lay out again, and
 * LateUpdate pushes the current user data into the labels of the groups that are visible. Because
 * the component runs in edit mode, ticking repositionNow in the inspector applies visibility
 * changes once.
 */
using UnityEngine;

[RequireComponent(typeof(UITable))]
[ExecuteInEditMode()]
public class UserHolderParams : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake; Update uses it without a null check.
    /// </summary>
    private UITable _rootTable;
    /// <summary>
    /// Fetched lazily in LateUpdate once the data manager exists.
    /// </summary>
    private TDUserData _userData;

    [SerializeField()]
    private GameObject _deckCostGroup;
    [SerializeField()]
    private UILabel _deckCostLabel;
    [SerializeField()]
    private GameObject _cardHolderGroup;
    [SerializeField()]
    private UILabel _cardHolderLabel;
    [SerializeField()]
    private GameObject _vmGroup;
    [SerializeField()]
    private UILabel _vmLabel;
    [SerializeField()]
    private GameObject _orbGroup;
    [SerializeField()]
    private UILabel _orbLabel;
    [SerializeField()]
    private GameObject _friendPointGroup;
    [SerializeField()]
    private UILabel _friendPointLabel;
    [SerializeField()]
    private GameObject _eventPointGroup;
    [SerializeField()]
    private UILabel _eventPointLabel;

    /// <summary>
    /// インスペクタからの変更を一度取るため
    /// </summary>
    [SerializeField()]
    public bool repositionNow = false;

    [SerializeField()]
    private bool _deckCostVisible = true;
    /// <summary>
    /// Setting the same value again does not trigger a relayout.
    /// </summary>
    public bool deckCostVisible
    {
        set
        {
            if (_deckCostVisible != value)
            {
                repositionNow = true;
            }
            _deckCostVisible = value;
        }
        get
        {
            return _deckCostVisible;
        }
    }

    [SerializeField()]
    private bool _cardHolderVisible = true;
    public bool cardHolderVisible
    {
        set
        {
            if (_cardHolderVisible != value)
            {
                repositionNow = true;
            }
            _cardHolderVisible = value;
        }
        get
        {
            return _cardHolderVisible;
        }
    }

    [SerializeField()]
    private bool _vmVisible = true;
    public bool vmVisible
    {
        set
        {
            if (_vmVisible != value)
            {
                repositionNow = true;
            }
            _vmVisible = value;
        }
        get
        {
            return _vmVisible;
        }
    }

    [SerializeField()]
    private bool _orbVisible = true;
    public bool orbVisible
    {
        set
        {
            if (_orbVisible != value)
            {
                repositionNow = true;
            }
            _orbVisible = value;
        }
        get
        {
            return _orbVisible;
        }
    }

    [SerializeField()]
    private bool _friendPointVisible = true;
    public bool friendPointVisible
    {
        set
        {
            if (_friendPointVisible != value)
            {
                repositionNow = true;
            }
            _friendPointVisible = value;
        }
        get
        {
            return _friendPointVisible;
        }
    }

    [SerializeField()]
    private bool _eventPointVisible = true;
    public bool eventPointVisible
    {
        set
        {
            if (_eventPointVisible != value)
            {
                repositionNow = true;
            }
            _eventPointVisible = value;
        }
        get
        {
            return _eventPointVisible;
        }
    }

    /// <summary>
    /// Turns off the per-frame label refresh only; visibility handling is unaffected.
    /// </summary>
    [SerializeField()]
    private bool _autoUpdate = true;
    public bool autoUpdate
    {
        set
        {
            _autoUpdate = value;
        }
        get
        {
            return _autoUpdate;
        }
    }

    void Awake()
    {
        _rootTable = GetComponent<UITable>();
    }

    /// <summary>
    /// Writes "current/max", for example 12 and 30 give "12/30".
    /// </summary>
    public void SetDeckCost(int current, int max)
    {
        if (_deckCostLabel != null)
            _deckCostLabel.text = string.Format("{0}/{1}", current, max);
    }

    public Color deckCostColor
    {
        set
        {
            if (_deckCostLabel != null)
                _deckCostLabel.color = value;
        }
    }

    public void SetCardHolder(int current, int max)
    {
        if (_cardHolderLabel != null)
            _cardHolderLabel.text = string.Format("{0}/{1}", current, max);
    }

    public Color cardHolderColor
    {
        set
        {
            if (_cardHolderLabel != null)
                _cardHolderLabel.color = value;
        }
    }

    /// <summary>
    /// Write-only; it sets the label text and keeps no value.
    /// </summary>
    public int vm
    {
        set
        {
            if (_vmLabel != null)
                _vmLabel.text = value.ToString();
        }
    }

    public Color vmColor
    {
        set
        {
            if (_vmLabel != null)
                _vmLabel.color = value;
        }
    }

    public int orb
    {
        set
        {
            if (_orbLabel != null)
                _orbLabel.text = value.ToString();
        }
    }

    public Color friendPointColor
    {
        set
        {
            if (_friendPointLabel != null)
                _friendPointLabel.color = value;
        }
    }

    public int friendPoint
    {
        set
        {
            if (_friendPointLabel != null)
                _friendPointLabel.text = value.ToString();
        }
    }

    public Color eventPointColor
    {
        set
        {
            if (_eventPointLabel != null)
                _eventPointLabel.color = value;
        }
    }

    public int eventPoint
    {
        set
        {
            if (_eventPointLabel != null)
                _eventPointLabel.text = value.ToString();
        }
    }

    /// <summary>
    /// Scene start and re-enabling both force the visibility flags to be applied again.
    /// </summary>
    void OnStartScene()
    {
        repositionNow = true;
    }

    void OnEnable()
    {
        repositionNow = true;
    }

    void Update()
    {
        // Visibility is applied only when flagged, so groups switched on or off directly elsewhere
        // keep that state until the next flag.
        if (repositionNow)
        {
            if (_deckCostGroup != null)
                _deckCostGroup.SetActiveRecursively(_deckCostVisible);
            if (_cardHolderGroup != null)
                _cardHolderGroup.SetActiveRecursively(_cardHolderVisible);
            if (_vmGroup != null)
                _vmGroup.SetActiveRecursively(_vmVisible);
            if (_orbGroup != null)
                _orbGroup.SetActiveRecursively(_orbVisible);
            if (_friendPointGroup != null)
                _friendPointGroup.SetActiveRecursively(_friendPointVisible);
            if (_eventPointGroup != null)
                _eventPointGroup.SetActiveRecursively(_eventPointVisible);
            // The table lays out its children again, closing the gaps left by hidden groups.
            _rootTable.repositionNow = true;
            this.repositionNow = false;
        }
    }

    void LateUpdate()
    {
        // With auto-update off, labels keep whatever the setters last wrote.
        if (!_autoUpdate)
        {
            return;
        }

        // Checks the singleton first, since in edit mode or early frames it may not exist yet.
        if (_userData == null && TDDataManager.instance != null)
        {
            _userData = TDDataManager.instance.userData;
        }

        if (_userData == null)
        {
            return;
        }

        // Hidden groups are not refreshed, so their labels hold stale values until they are shown
        // again.
        if (_deckCostVisible)
        {
            SetDeckCost(_userData.currentDeckCost, _userData.deckCost);
        }
        if (_cardHolderVisible)
        {
            // Cards held against storage capacity, for example 45 cards with 50 slots gives
            // "45/50".
            SetCardHolder(_userData.cardData.Count, _userData.storageCnt);
        }
        if (_vmVisible)
        {
            this.vm = _userData.vm;
        }
        if (_orbVisible)
        {
            this.orb = _userData.orbCnt;
        }
        if (_friendPointVisible)
        {
            this.friendPoint = _userData.friendPt;
        }
        if (_eventPointVisible)
        {
            this.eventPoint = _userData.eventPt;
        }
    }
}
