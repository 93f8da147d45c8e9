using UnityEngine;

/// <summary>
/// The dominion ranking list, shown one line (a page of ranks) at a time. Two grids take turns:
/// a flick up or down moves the list to the next or previous line, puts the hidden grid there as
/// the new current one and raises onFlickStart so the screen fills it; RecenterIndex jumps to the
/// line holding a rank.
/// </summary>
public class S107_002_RankingDraggablePanel : S107_002_RankingDragList
{
	public delegate void OnFlick();

	public event OnFlick onFlickStart;

	[SerializeField] private UIGrid _grid_A;
	[SerializeField] private UIGrid _grid_B;

	/// <summary>
	/// Ranks in one line, and the height of a line; 0 takes the grid's cells.
	/// </summary>
	[SerializeField] private int _cellsPerLine = 10;
	[SerializeField] private float _lineHeight = 0f;

	/// <summary>
	/// How far (in pixels) a drag must go to count as a flick.
	/// </summary>
	[SerializeField] private float _flickDistance = 40f;

	private bool _isCurrentA = true;
	private Vector2 _dragAmount;
	private Vector3 _startPosition;
	private bool _isStartPositionSet;

	public int currentLine { get; private set; }

	/// <summary>
	/// The last line index that holds ranks.
	/// </summary>
	public int maxLines { get; set; }

	public UIGrid currentGrid { get { return _isCurrentA ? _grid_A : _grid_B; } }
	public UIGrid hideGrid { get { return _isCurrentA ? _grid_B : _grid_A; } }

	private float lineHeight
	{
		get
		{
			if (_lineHeight > 0f) return _lineHeight;
			UIGrid grid = currentGrid;
			return grid != null ? grid.cellHeight * _cellsPerLine : 0f;
		}
	}

	void Start()
	{
		RememberStart();
		PlaceGrids();
	}

	public new void Press(bool pressed)
	{
		if (pressed)
		{
			_dragAmount = Vector2.zero;
			base.Press(true);
			return;
		}
		// A long enough drag flicks to the next line (dragging up) or the previous (down); any
		// other release springs back onto the current line.
		int step = 0;
		if (_dragAmount.y > _flickDistance && currentLine < maxLines) step = 1;
		else if (_dragAmount.y < -_flickDistance && currentLine > 0) step = -1;
		_dragAmount = Vector2.zero;
		if (step != 0)
		{
			currentLine += step;
			_isCurrentA = !_isCurrentA;
			PlaceGrids();
			Recenter();
			if (onFlickStart != null) onFlickStart();
		}
		else
		{
			Recenter();
		}
	}

	public new void Drag(Vector2 delta)
	{
		_dragAmount += delta;
		base.Drag(delta);
	}

	/// <summary>
	/// Springs the list onto the current line.
	/// </summary>
	public void Recenter()
	{
		RememberStart();
		SpringPanel.Begin(gameObject, _startPosition + new Vector3(0f, currentLine * lineHeight, 0f), 13f);
	}

	/// <summary>
	/// Jumps to the line holding the rank at index (0 is rank 1).
	/// </summary>
	public void RecenterIndex(int index)
	{
		int line = _cellsPerLine > 0 ? index / _cellsPerLine : 0;
		if (line < 0) line = 0;
		if (line > maxLines && maxLines > 0) line = maxLines;
		if (line != currentLine)
		{
			currentLine = line;
			PlaceGrids();
		}
		Recenter();
	}

	private void RememberStart()
	{
		if (_isStartPositionSet) return;
		_startPosition = transform.localPosition;
		_isStartPositionSet = true;
	}

	/// <summary>
	/// The current grid sits at its line; the hidden one is put out of the way below it.
	/// </summary>
	private void PlaceGrids()
	{
		float height = lineHeight;
		if (currentGrid != null)
		{
			currentGrid.transform.localPosition = new Vector3(currentGrid.transform.localPosition.x, -currentLine * height, currentGrid.transform.localPosition.z);
		}
		if (hideGrid != null)
		{
			hideGrid.transform.localPosition = new Vector3(hideGrid.transform.localPosition.x, -(currentLine + 1) * height, hideGrid.transform.localPosition.z);
		}
	}
}
