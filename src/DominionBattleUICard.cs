/*
 * A draggable card in the footer list that the player drags onto the stage grid to place a unit.
 * After InitializeResouce and InitializeBattleFormation, CommonTouch events drive it: OnTouchDrag
 * marks a drag and records the world touch point and the grid cell under it, Update eases the card
 * toward the touch and moves it between the list grid and the free drag panel as it crosses half a
 * cell height, and OnTouchUp either places the card through the formation manager or cancels the
 * drop. When the manager reports this card registered, it fades out, leaves the list and stops
 * taking touches; when unregistered, it reappears at its stage card's screen position and listens
 * again.
 */
using UnityEngine;

public class DominionBattleUICard : MonoBehaviour
{
	/// <summary>
	/// The start event fires when a drag pulls the card out of the list; the end event fires on
	/// every release that ends a drag, whether or not the card was placed.
	/// </summary>
	public DominionEventDelegates.CardDataHandler dragCardStartEvent;
	public DominionEventDelegates.CardDataHandler dragCardEndEvent;

	[SerializeField] private UITexture _texture_Front;
	[SerializeField] private UITexture _texture_Back;
	[SerializeField] private UISprite _sprite_Frame;
	[SerializeField] private DominionBattlePlayer _player;
	private DominionBattleFormationManager _formationManager;

	[SerializeField] private CommonTouch _commonTouch;
	private TweenAlphaChildren _tweenAlpha;
	private bool _isDragging;

	/// <summary>
	/// The grid cell under the last drag point, or -1 when there is none; DropCard places the card
	/// only when the index is 0 or more, then resets it.
	/// </summary>
	private int _cellIndex;

	private Vector2 _lastDragPoint;

	public DominionCardListPanel draggableListPanel;
	public UIPanel dragMovePanel;
	public DominionCardGrid draggableGrid;
	
	private Vector3 _lastTouchPosition;
	private Transform _transform;

	/// <summary>
	/// autoReplaceX is cleared by each drag event and set again when a drag is released.
	/// </summary>
	public bool autoReplaceX = true;
	public bool autoReplaceY = true;
	public bool autoReplace
	{
		set
		{
			autoReplaceX = value;
			autoReplaceY = value;
		}
	}
	
	public TDCardData cardData { get; private set; }
	public Vector2 lastDragPoint { get { return _lastDragPoint; } }

	private void Awake()
	{
		_transform = transform;
		_tweenAlpha = GetComponent<TweenAlphaChildren>();
	}

	public void InitializeResouce(TDCardData cardData, DominionBattlePlayer player)
	{
		_player = player;
		this.cardData = cardData;

		_texture_Front.mainTexture = player.resource.loader.GetAsset<Texture2D>(TDAssetName.GetCardTexture(cardData.cardId, Card.CardSize.M));
	}

	public void InitializeBattleFormation(DominionBattleFormationManager formationManager)
	{
		_formationManager = formationManager;

		// 좌우 보정
		GetComponent<ReversibleBillboard>().viewCamera = Camera.main;

		_formationManager.onRegistedFormationEvent += OnRegistedFormation;
		_formationManager.onUnregistedFormationEvent += OnUnregistedFormation;

		// Touches on this card are read through the UI camera.
		_commonTouch.viewCamera = UICamera.mainCamera;
		_commonTouch.enabled = true;
		_commonTouch.onDownEvent += OnTouchDown;
		_commonTouch.onUpEvent += OnTouchUp;
		_commonTouch.onDragEvent += OnTouchDrag;
	}

	// upEvent -> click, drag, press, dropCard...
	private void OnDropDominionCardFinished()
	{
		// Reached on a release outside the list: the card is placed only if a cell was found, and
		// the end event fires either way.
		DropCard();
		if (dragCardEndEvent != null) dragCardEndEvent(this.cardData);

	}

	private void OnDropDominionCardCancel()
	{
		if (dragCardEndEvent != null) dragCardEndEvent(cardData);
	}

	private void DropCard()
	{
		// A release off the stage grid leaves the index at -1, so nothing is placed.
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

		_tweenAlpha.from = _tweenAlpha.alpha;
		_tweenAlpha.to = 0f;
		// Fades from the current alpha at 0.2 seconds per full unit, so a half-faded card takes
		// 0.1 seconds.
		_tweenAlpha.duration = 0.2f * (_tweenAlpha.from - _tweenAlpha.to);
		_tweenAlpha.Reset();
		_tweenAlpha.Play(true);
		// A card still in the list is moved onto the drag panel before it is removed from the
		// grid's targets.
		if (_transform.parent == draggableGrid.transform)
		{
			ChangeParent(dragMovePanel.transform);
		}
		draggableGrid.RemoveTarget(this);
		_commonTouch.enabled = false;
		// Handlers are removed here and added back on unregister, so they stay attached only once
		// as long as the two events alternate.
		_commonTouch.onDownEvent -= OnTouchDown;
		_commonTouch.onUpEvent -= OnTouchUp;
		_commonTouch.onDragEvent -= OnTouchDrag;
		// Disabling the component stops Update, and OnTouchDown and OnTouchUp check enabled before
		// forwarding presses to the list.
		this.enabled = false;
	}

	/// <summary>
	/// Called after every reparent in ChangeParent, for the frame and both textures.
	/// </summary>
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

		DominionBattleUnit unit = DominionBattleResource.GetUnit(cardData.seqId, _player.resource.allyUnits);
		DominionBattleStageCard stageCard = unit.stageCard;
		// The stage card's screen position is used as the card's return point, so it reappears
		// where the unit stood.
		Vector3 position = _player.stageCamera.WorldToScreenPoint(stageCard.transform.position);

		if (draggableGrid.targets.Length == 0)
		{
			draggableListPanel.Recenter();
		}
		if (_transform.parent == draggableGrid.transform)
		{
			// The depth is the z distance from the main camera to the new parent, which puts the
			// card on that panel's plane; its local z is then zeroed.
			Vector3 resPos = Camera.mainCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, draggableGrid.transform.position.z - Camera.mainCamera.transform.position.z));
			transform.position = resPos;
		}
		else
		{
			Vector3 resPos = Camera.mainCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, dragMovePanel.transform.position.z - Camera.mainCamera.transform.position.z));
			transform.position = resPos;
			
		}
		Vector3 localPos = transform.localPosition;
		localPos.z = 0f;
		transform.localPosition = localPos;

		_tweenAlpha.from = _tweenAlpha.alpha;
		_tweenAlpha.to = 1f;
		// Fades back up at 0.2 seconds per unit of missing alpha.
		_tweenAlpha.duration = 0.2f * (_tweenAlpha.to - _tweenAlpha.from);
		_tweenAlpha.Reset();
		_tweenAlpha.Play(true);
		_commonTouch.enabled = true;
		_commonTouch.onDownEvent += OnTouchDown;
		_commonTouch.onUpEvent += OnTouchUp;
		_commonTouch.onDragEvent += OnTouchDrag;
		this.enabled = true;
	}
	
	public void StartDragCard(int fingerId, Vector2 toushPoint)
	{
		ChangeParent(dragMovePanel.transform);
		// Forces CommonTouch into a pressed state at the given point, passing fingerId minus one,
		// so the drag goes on without a new touch-down.
		_commonTouch.ForceTouchDown(fingerId - 1, toushPoint);
		_cellIndex = -1;
		_isDragging = true;
	}
	
	//드래그 시작시, 에어리어 밖으로 벗어날 시
	private void ChangeParent(Transform parent)
	{
		// Reparenting to the current parent does nothing.
		if (_transform.parent == parent)
		{
			return;
		}

		//하위 위젯에 적용 시키는 버그 있음.
		if (_transform.parent == draggableGrid.transform)
		{
			 // The textures are removed from the panel they are leaving, the list panel's for the
			 // grid and the drag panel for the free state, before the card is reparented.
			 draggableListPanel.panel.RemoveWidget(_texture_Front);
             draggableListPanel.panel.RemoveWidget(_texture_Back);
		}
		else if (_transform.parent == dragMovePanel.transform)
		{
			dragMovePanel.RemoveWidget(_texture_Front);
			dragMovePanel.RemoveWidget(_texture_Back);
		}

		_transform.parent = parent;
		Vector3 localPos = _transform.localPosition;
		localPos.z = 0f;
		_transform.localPosition = localPos;
		CheckParent();
	}

	private void Update()
	{
		if (_isDragging)
		{
			// 영역 밖으로 벗어나면 parent를 바꿈
			Vector3 localPos = draggableGrid.transform.InverseTransformPoint(_lastTouchPosition);
			// The card leaves the list when the touch is more than half a cell height above the
			// grid's origin while the card is still a grid target; it then raises the start event
			// and the list recentres.
			if (draggableGrid.ContainsTarget(this) && localPos.y > draggableGrid.cellHeight / 2f)
			{
				draggableListPanel.UpdateLastPos(_lastTouchPosition);
				if (dragCardStartEvent != null) dragCardStartEvent(this.cardData);
				draggableGrid.RemoveTarget(this);
				ChangeParent(dragMovePanel.transform);
				draggableListPanel.Recenter();
			}

			Vector3 dest;

			if (draggableGrid.ContainsTarget(this))
			{
				dest = draggableGrid.transform.InverseTransformPoint(_lastTouchPosition);
				dest.z = 0f;
				// While in the list, the card cannot move below the grid's baseline.
				if (dest.y < 0f)
				{
					dest.y = 0f;
				}
			}
			else
			{
				dest = dragMovePanel.transform.InverseTransformPoint(_lastTouchPosition);
				dest.z = 0f;
			}


			float dist = Vector3.Distance(transform.localPosition, dest);
			Vector3 direction = Vector3.Normalize(dest - transform.localPosition);

			// Moves 20 × distance × deltaTime, capped at the remaining distance; at 60 fps this
			// covers a third of the gap each frame.
			float amount = 20f * dist * Time.deltaTime;
			if (amount > dist)
			{
				amount = dist;
			}
			transform.localPosition += amount * direction;
			return;
		}

		// When not dragging and in the list, y eases toward 0 by 5% a frame, so 40 becomes 38.
		if (_transform.parent == draggableGrid.transform)
		{
			float oriYPos = transform.localPosition.y;

			Vector3 tmpPos = transform.localPosition;
			tmpPos.y += -0.05f * tmpPos.y;
			transform.localPosition = tmpPos;
		}
		else
		{
			//드래그 x
			Vector3 localPos = draggableGrid.transform.InverseTransformPoint(transform.position);

			Vector3 tmpPos = transform.localPosition;
			tmpPos.y += -0.05f * localPos.y;
			transform.localPosition = tmpPos;

			if (localPos.y <= draggableGrid.cellHeight / 2f)
			{
				draggableGrid.InsertTarget(this);
				ChangeParent(draggableGrid.transform);
			}
		}
	}

	private void OnTouchDown(CommonTouchEvent ev)
	{
		// Presses go to the list for scrolling only while the card is enabled and the list holds
		// at least canSlideCount cards.
		if(this.enabled && draggableListPanel != null && draggableGrid != null && draggableGrid.targets.Length >= canSlideCount)
			draggableListPanel.Press(true, ev.fingerId, ev.rayCastHit.point);
		_lastTouchPosition = UICamera.mainCamera.ScreenToWorldPoint(ev.touchPoint);
		// A touch-down alone is not a drag; only OnTouchDrag sets the flag.
		_isDragging = false;
	}
	private void OnTouchUp(CommonTouchEvent ev)
	{
		if(this.enabled && draggableListPanel != null && draggableGrid != null && draggableGrid.targets.Length >= canSlideCount)
			draggableListPanel.Press(false, ev.fingerId, ev.rayCastHit.point);
		
		// Only a drag ends in a drop: a release outside the list places the card, and one still
		// inside it cancels.
		if (_isDragging)
		{
			autoReplaceX = true;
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

		Vector3 screenTouch = ev.touchPoint;
		Vector3 newWorldPos = UICamera.mainCamera.ScreenToWorldPoint(screenTouch);
		Vector3 delta = newWorldPos - _lastTouchPosition;
		_lastTouchPosition = newWorldPos;
		// The list scrolls by the touch delta only while the card is still one of its targets.
		if (draggableGrid.ContainsTarget(this) && draggableGrid != null && draggableGrid.targets.Length >= canSlideCount)
			draggableListPanel.Drag(delta, _lastTouchPosition, ev.fingerId);

		_lastDragPoint = ev.touchPoint;

		// On a hit the ref argument receives the cell and on a miss it is set to -1, so the index
		// always matches the latest drag point.
		if (!_formationManager.player.allyGrid.TryScreenToCellIndex(ev.touchPoint, ref _cellIndex))
		{
			_cellIndex = -1;
		}
    }


	/// <summary>
	/// The minimum number of cards in the list before touches scroll it.
	/// </summary>
	private static int canSlideCount = 2;
}
