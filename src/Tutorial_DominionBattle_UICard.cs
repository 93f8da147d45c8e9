/*
 * A draggable UI card that sits in a scrollable list grid and can be dropped onto an ally grid
 * cell. CommonTouch down, drag and up events record the finger's world position and the ally cell
 * under it. Every frame, Update moves the card toward the finger. Once the card is pulled above
 * half a cell height it leaves the list for dragMovePanel, and on release outside the list it is
 * registered to the recorded cell through the formation manager. Formation events then hide the
 * card and switch off its touch when it is registered. When it is unregistered, the card comes
 * back at the stage card's screen position and settles back into the list.
 */
using System;
using UnityEngine;

public class Tutorial_DominionBattle_UICard : MonoBehaviour
{
    #region events
    /// <summary>
    /// Raised with this card's data when a drag lifts the card out of the list grid, and when a
    /// drag ends by drop or cancel.
    /// </summary>
    public Action<TDCardData> dragCardStartEvent;
    public Action<TDCardData> dragCardEndEvent;
    #endregion

    #region inspector serialize
    [SerializeField] private UITexture _texture_Front;
    [SerializeField] private UITexture _texture_Back;
    [SerializeField] private UISprite _sprite_Frame;
    #endregion

    #region private members
    [SerializeField] private Tutorial_DominionBattle_Player _player;
    private Tutorial_DominionBattle_FormationManager _formationManager;
    [SerializeField] private CommonTouch _commonTouch;

    private TweenAlphaChildren _tweenAlpha;

    /// <summary>
    /// World point from the UI camera, updated on touch down and each drag; Update steers the card
    /// toward it.
    /// </summary>
    private Vector3 _lastTouchPosition;
    private Transform _transform;

    private bool _isDragging;

    /// <summary>
    /// Ally grid cell under the finger, or -1 if none; DropCard registers only when it is 0 or
    /// more, then resets it to -1.
    /// </summary>
    private int _cellIndex;

    private Vector2 _lastDragPoint;
    #endregion

    public Tutorial_DominionBattle_CardListPanel draggableListPanel;

    public UIPanel dragMovePanel;

    public Tutorial_DominionBattle_CardGrid draggableGrid;

    public Vector2 lastDragPoint { get { return _lastDragPoint; } }

    #region properties

    /// <summary>
    /// The list panel scrolls through card touches only when the grid holds at least this many
    /// cards.
    /// </summary>
    private static int canSlideCount = 2;

    public TDCardData cardData { get; private set; }

    public bool autoReplaceX = true;
    public bool autoReplaceY = true;

    public bool autoReplace { set { autoReplaceX = value; autoReplaceY = value; } }

    #endregion

    private void Awake()
    {
        _transform = transform;
        _tweenAlpha = GetComponent<TweenAlphaChildren>();
    }

    public void InitializeResouce(TDCardData cardData, Tutorial_DominionBattle_Player player)
    {
        _player = player;
        this.cardData = cardData;
        _texture_Front.mainTexture = player.resource.loader.GetAsset<Texture2D>(TDAssetName.GetCardTexture(cardData.cardId, Card.CardSize.M));

        GetComponent<ReversibleBillboard>().viewCamera = Camera.main;
    }

    /// <summary>
    /// Touch handlers are attached here, removed on registration and added again on unregistration.
    /// Each add must stay paired with a remove, or a handler would fire twice.
    /// </summary>
    public void InitializeBattleFormation(Tutorial_DominionBattle_FormationManager formationManager)
    {
        _formationManager = formationManager;
        _formationManager.onRegistedFormationEvent += OnRegistedFormation;
        _formationManager.onUnregistedFormationEvent += OnUnregistedFormation;

        _commonTouch.viewCamera = UICamera.mainCamera;
        _commonTouch.enabled = true;
        _commonTouch.onDownEvent += OnTouchDown;
        _commonTouch.onUpEvent += OnTouchUp;
        _commonTouch.onDragEvent += OnTouchDrag;
    }

    private void OnDropDominionCardFinished()
    {
        DropCard();
        if (dragCardEndEvent != null)
        {
            dragCardEndEvent(cardData);
        }
    }

    private void OnDropDominionCardCancel()
    {
        if (dragCardEndEvent != null)
        {
            dragCardEndEvent(cardData);
        }
    }

    private void DropCard()
    {
        if (_cellIndex >= 0)
        {
            _formationManager.SetCardToGrid(cardData, _cellIndex);

            _cellIndex = -1;
        }
    }

    private void OnRegistedFormation(TDCardData cardData)
    {
        if (this.cardData.seqId != cardData.seqId)
            return;

        // The duration scales with the current alpha: alpha 1 gives 0.2 s and alpha 0.5 gives 0.1
        // s.
        _tweenAlpha.from = _tweenAlpha.alpha;
        _tweenAlpha.to = 0;
        _tweenAlpha.duration = 0.2f * (_tweenAlpha.from - _tweenAlpha.to);
        _tweenAlpha.Reset();
        _tweenAlpha.Play(true);

        // A registered card is moved out of the list grid, so the list layout no longer includes
        // it.
        if (_transform.parent == draggableGrid.transform)
            ChangeParent(dragMovePanel.transform);

        draggableGrid.RemoveTarget(this);
        _commonTouch.enabled = false;
        _commonTouch.onDownEvent -= OnTouchDown;
        _commonTouch.onUpEvent -= OnTouchUp;
        _commonTouch.onDragEvent -= OnTouchDrag;

        // A disabled component gets no Update calls, and OnTouchDown and OnTouchUp skip list
        // scrolling while it is disabled.
        this.enabled = false;
    }

    private void CheckParent()
    {
        _sprite_Frame.CheckParent();
        _texture_Back.CheckParent();
        _texture_Front.CheckParent();
    }

    private void OnUnregistedFormation(TDCardData cardData)
    {
        if (this.cardData.seqId != cardData.seqId)
            return;

        Tutorial_DominionBattle_Unit unit = Tutorial_DominionBattle_Resource.GetUnit(cardData.seqId, _player.resource.allyUnits);
        Tutorial_DominionBattle_StageCard stageCard = unit.stageCard;

        // The UI card is placed at the stage card's screen point, so it appears to come back from
        // the stage.
        Vector3 stagePoint = _player.stageCamera.WorldToScreenPoint(stageCard.transform.position);

        // The card is not yet back in the grid here, so an empty grid means the list is recentred
        // with no cards; Update reinserts this card later.
        if (draggableGrid.targets.Length == 0)
            draggableListPanel.Recenter();

        if (_transform.parent == draggableGrid.transform)
        {
            // The depth is the z distance from the main camera to the parent's plane, so the
            // converted point lies on that plane; local z is zeroed afterwards.
            Vector3 world = Camera.mainCamera.ScreenToWorldPoint(
                new Vector3(stagePoint.x, stagePoint.y, draggableGrid.transform.position.z - Camera.mainCamera.transform.position.z));

            transform.position = world;
        }
        else
        {
            Vector3 world = Camera.mainCamera.ScreenToWorldPoint(
                new Vector3(stagePoint.x, stagePoint.y, dragMovePanel.transform.position.z - Camera.mainCamera.transform.position.z));

            transform.position = world;
        }

        Vector3 localPosition = transform.localPosition;
        localPosition.z = 0f;
        transform.localPosition = localPosition;

        _tweenAlpha.from = _tweenAlpha.alpha;
        _tweenAlpha.to = 1f;
        // The duration is 0.2 times the remaining alpha: starting from 0 gives 0.2 s, and from 0.5
        // gives 0.1 s.
        _tweenAlpha.duration = 0.2f * (_tweenAlpha.to - _tweenAlpha.from);
        _tweenAlpha.Reset();
        _tweenAlpha.Play(true);

        _commonTouch.enabled = true;
        _commonTouch.onDownEvent += OnTouchDown;
        _commonTouch.onUpEvent += OnTouchUp;
        _commonTouch.onDragEvent += OnTouchDrag;

        this.enabled = true;
    }

    /// <summary>
    /// Reparents the card to the drag panel and simulates a touch down, so a drag can start from
    /// outside this card's own touch.
    /// </summary>
    public void StartDragCard(int fingerId, Vector2 toushPoint)
    {
        ChangeParent(dragMovePanel.transform);

        _commonTouch.ForceTouchDown(fingerId - 1, toushPoint);
        // These are set after ForceTouchDown so that a down handler it triggers cannot clear the
        // drag flag.
        _cellIndex = -1;
        _isDragging = true;
    }

    #region change draggable panel

    /// <summary>
    /// The textures are removed from the old panel before the parent changes; CheckParent then lets
    /// the widgets attach to the new parent's panel.
    /// </summary>
    private void ChangeParent(Transform parent)
    {
        if (_transform.parent == parent)
            return;

        if (_transform.parent == draggableGrid.transform)
        {
            draggableListPanel.panel.RemoveWidget(_texture_Front);
            draggableListPanel.panel.RemoveWidget(_texture_Back);
        }
        else if (_transform.parent == dragMovePanel.transform)
        {
            dragMovePanel.RemoveWidget(_texture_Front);
            dragMovePanel.RemoveWidget(_texture_Back);
        }

        _transform.parent = parent;
        Vector3 localPosition = transform.localPosition;
        localPosition.z = 0f;
        _transform.localPosition = localPosition;

        CheckParent();
    }

    #endregion

    void Update()
    {
        if (_isDragging)
        {
            Vector3 touchPoint = draggableGrid.transform.InverseTransformPoint(_lastTouchPosition);

            // Example: with cellHeight 100, a finger more than 50 above the grid's origin pulls
            // the card out of the list.
            if (draggableGrid.ContainsTarget(this) && touchPoint.y > draggableGrid.cellHeight / 2)
            {
                draggableListPanel.UpdateLastPos(_lastTouchPosition);
                if (dragCardStartEvent != null)
                {
                    dragCardStartEvent(cardData);
                }
                draggableGrid.RemoveTarget(this);
                ChangeParent(dragMovePanel.transform);
                draggableListPanel.Recenter();
            }

            Vector3 target;

            if (draggableGrid.ContainsTarget(this))
            {
                target = draggableGrid.transform.InverseTransformPoint(_lastTouchPosition);
                target.z = 0;

                // While in the grid, the target is clamped at y 0, so the card cannot be dragged
                // below its row.
                if (target.y < 0)
                {
                    target.y = 0;
                }
            }
            else
            {
                target = dragMovePanel.transform.InverseTransformPoint(_lastTouchPosition);
                target.z = 0;
            }

            float distance = Vector3.Distance(transform.localPosition, target);

            Vector3 toVector = (target - transform.localPosition).normalized;

            // Each frame the card covers 20 × distance × deltaTime: at 60 fps that is a third of
            // the gap. The clamp stops an overshoot once deltaTime passes 0.05.
            float delta = 20 * distance * Time.deltaTime;

            if (delta > distance)
            {
                delta = distance;
            }

            transform.localPosition += delta * toVector;
        }
        else
        {
            if (_transform.parent == draggableGrid.transform)
            {
                float temp = transform.localPosition.y;

                Vector3 localPosition = transform.localPosition;
                // y shrinks by 5 % a frame toward the row: 100, then 95, then 90.25.
                localPosition.y += -0.05f * localPosition.y;
                transform.localPosition = localPosition;
            }
            else
            {
                // Outside the grid, the card drifts toward the grid's y 0 and rejoins the list
                // once within half a cell height.
                Vector3 touchPoint = draggableGrid.transform.InverseTransformPoint(transform.position);

                Vector3 localPosition = transform.localPosition;
                localPosition.y += -0.05f * touchPoint.y;
                transform.localPosition = localPosition;

                if (touchPoint.y <= draggableGrid.cellHeight / 2)
                {
                    draggableGrid.InsertTarget(this);
                    ChangeParent(draggableGrid.transform);
                }
            }
        }
    }

    private void OnTouchDown(CommonTouchEvent ev)
    {
        // The press goes to the list panel so that touching a card can also scroll the list.
        if (enabled && draggableListPanel != null && draggableGrid != null && draggableGrid.targets.Length >= canSlideCount)
        {
            draggableListPanel.Press(true, ev.fingerId, ev.rayCastHit.point);
        }
        _lastTouchPosition = UICamera.mainCamera.ScreenToWorldPoint(ev.touchPoint);
        _isDragging = false;
    }

    private void OnTouchUp(CommonTouchEvent ev)
    {
        if (enabled && draggableListPanel != null && draggableGrid != null && draggableGrid.targets.Length >= canSlideCount)
        {
            draggableListPanel.Press(false, ev.fingerId, ev.rayCastHit.point);
        }

        if (_isDragging)
        {
            autoReplaceX = true;

            // Released outside the list, the card is dropped onto the recorded cell; released
            // inside, the drag is cancelled. Both paths raise dragCardEndEvent.
            if (!draggableGrid.ContainsTarget(this))
            {
                OnDropDominionCardFinished();
            }
            else
            {
                OnDropDominionCardCancel();
            }
        }

        _isDragging = false;
    }

    private void OnTouchDrag(CommonTouchEvent ev)
    {
        _isDragging = true;
        autoReplaceX = false;

        Vector3 touchPoint = ev.touchPoint;
        Vector3 mouseWorld = UICamera.mainCamera.ScreenToWorldPoint(touchPoint);
        Vector3 delta = mouseWorld - _lastTouchPosition;
        _lastTouchPosition = mouseWorld;

        // The list scrolls only while the card is still in it.
        if (draggableGrid.ContainsTarget(this) && draggableGrid != null && draggableGrid.targets.Length >= canSlideCount)
        {
            draggableListPanel.Drag(delta, _lastTouchPosition, ev.fingerId);
        }

        _lastDragPoint = ev.touchPoint;

        // If the touch is not over an ally cell, the index returns to -1, so a release there
        // registers nothing.
        if (!_formationManager.player.allyGrid.TryScreenToCellIndex(ev.touchPoint, ref _cellIndex))
            _cellIndex = -1;
    }
}
