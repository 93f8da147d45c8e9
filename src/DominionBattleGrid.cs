/*
 * Maps one player's battlefield grid between cell indices, cell coordinates, local positions and
 * screen points, and draws cell highlights on it. Its size comes from the collider's local scale
 * divided by the fixed 64 by 80 cell size, so setting countCellX rescales the collider and view
 * and shifts the grid. Cells are numbered row by row, index = x + y * countCellX. The grid view
 * fades in when the player's formation manager raises its start event, which Start subscribes to.
 * InitializeGrid must run before SetHighlight or ClearHighlight, because it allocates the
 * highlight array.
 */
using UnityEngine;

public class DominionBattleGrid : MonoBehaviour
{
	public enum Direction
	{
		LeftSide = 0,
		RightSode
	}

	[SerializeField] private DominionBattlePlayer _player;
	[SerializeField] private Direction _girdDirection;
	[SerializeField] private DominionBattleGridHighlighting _prefab_Highlighting;
	[SerializeField] private GameObject _viewRoot;
	[SerializeField] private UISprite _gridView;
	/// <summary>
	/// One slot per cell index, sized by countCell in InitializeGrid; a null slot means that cell
	/// has no highlight object.
	/// </summary>
	private DominionBattleGridHighlighting[] _highlightings;
	private DominionBattleFormationManager _manager;

	[SerializeField] private BoxCollider _gridCollider;

	public readonly float CellWidth = 64f;
	public readonly float CellHeight = 80f;

	public GameObject view { get { return _viewRoot; } }

	private void Start()
	{
		_gridView.enabled = false;
		_player.formation.onStartFormationEvent += OnStartFormation;
	}

	public void OnStartFormation(DominionBattleFormationManager formation)
	{
		_gridView.enabled = true;
		_gridView.alpha = 0f;
		ShowGridView(1f);
	}

	/// <summary>
	/// Mirrors cell x positions in GetUnitPos, so column 0 is at the left edge of a left-side grid
	/// and at the right edge of the other.
	/// </summary>
	public int gridDirectionMath { get { return _girdDirection == Direction.LeftSide ? 1 : -1; } }

	public int countCellX
	{
		// The division truncates: a collider 200 wide gives 3 columns (200 / 64 = 3.125).
		get { return (int)(_gridCollider.transform.localScale.x / CellWidth); }
		set
		{
			if (value != countCellX)
			{
				int bef = countCellX;
				Vector3 pos = transform.localPosition;
				// Shifts the position by half the change in width: going from 3 to 5 columns
				// widens the grid by 128 and moves x by 64.
				pos.x += CellWidth * 0.5f * (value - bef);
				transform.localPosition = pos;

				Vector3 scale = _gridCollider.transform.localScale;
				scale.x = value * CellWidth;
				_gridCollider.transform.localScale = scale;
				// The view gets the same scale as the collider, so both stay the same size.
				_gridView.transform.localScale = scale;
			}
		}
	}
	public int countCellY { get { return (int)(_gridCollider.transform.localScale.y / CellHeight); } }
	/// <summary>
	/// Counts one row more than countCellY: 3 columns and 2 rows give 3 * 3 = 9, the length
	/// InitializeGrid gives the highlight array.
	/// </summary>
	public int countCell { get { return countCellX * (countCellY + 1); } }

	public int GetCellIndex(Vector2 xy)
	{
		return GetCellIndex((int)xy.x, (int)xy.y);
	}

	public int GetCellIndex(int x, int y)
	{
		// Cell (2, 1) on a 3-column grid is index 5.
		return x + y * countCellX;
	}

	public Vector2 GetCellIndex(int index)
	{
		// The inverse of GetCellIndex: index 5 on 3 columns gives x 2 (5 % 3) and y 1 (5 / 3).
		return new Vector2(GetCellIndexX(index), GetCellIndexY(index));
	}

	public int GetCellIndexX(int index)
	{
		return index % countCellX;
	}

	public int GetCellIndexY(int index)
	{
		return index / countCellX;
	}

	public float gridWidth { get { return _gridCollider.transform.localScale.x; } }

	public float gridHeight { get { return _gridCollider.transform.localScale.y; } }

	public Vector3 GetUnitPos(int x, int y)
	{
		return GetUnitPos(GetCellIndex(x, y));
	}

	public Vector3 GetUnitPos(int cellIndex)
	{
		int x = GetCellIndexX(cellIndex);
		int y = GetCellIndexY(cellIndex);

		var result = Vector3.zero;
		// With the grid at x 0 and 3 columns (width 192), column 0 of a left-side grid is at 0 -
		// 96 + 32 = -64, while on the other side it is at +64.
		result.x = transform.localPosition.x - gridDirectionMath * (gridWidth / 2f) + gridDirectionMath * (CellWidth * x + CellWidth / 2f);
		// Row 0 is the largest z: with height 160, row 0 is at z + 80 - 40 = z + 40 and row 1 is
		// at z - 40.
		result.z = transform.localPosition.z + gridHeight / 2f - CellHeight * y - CellHeight / 2f;

		return result;
	}

	public bool TryScreenToGrid(Vector2 screenPoint, ref Vector3 gridPos)
	{
		Ray ray = _player.stageCamera.ScreenPointToRay(screenPoint);
		// The collider is switched on only for this single raycast and is switched off again
		// before returning.
		_gridCollider.enabled = true;
		RaycastHit hit;
		bool result = _gridCollider.Raycast(ray, out hit, 100000000f);
		if (result)
		{
			// The hit is taken into the collider's local space; TryScreenToCellIndex reads this
			// point as running from -0.5 to 0.5 across the grid.
			gridPos = _gridCollider.transform.InverseTransformPoint(hit.point);
		}
		_gridCollider.enabled = false;
		return result;
	}
	
	public bool TryScreenToCellIndex(Vector2 screenPoint, ref int cellIndex)
	{
		Vector3 gridPos = Vector3.zero;

		if (TryScreenToGrid(screenPoint, ref gridPos))
		{
			// Adding 0.5 to x moves it into 0..1, and 0.5 - y flips y so the top row is 0; each is
			// then scaled by the ally grid's counts, not this grid's. Example: x 0.1 on 3 columns
			// gives (int)(0.6 * 3) = 1.
			cellIndex = GetCellIndex((int)((gridPos.x + 0.5f) * _player.allyGrid.countCellX), (int)((1f - gridPos.y - 0.5f) * _player.allyGrid.countCellY));
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only if index appears in the highlight index list of the attack type's detail.
	/// </summary>
	public bool IsBonusCell(int index, AtkType atkType)
	{
		bool result = false;
		var detail = TDCardUtility.GetDominionDetail(atkType);
		int[] indexs = detail.heighlightIndex;
		foreach (var idx in indexs)
		{
			if (idx == index)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	public void InitializeGrid(DominionBattleFormationManager manager)
	{
		_manager = manager;
		_highlightings = new DominionBattleGridHighlighting[countCell];
	}

	public void SetHighlight(AtkType atkType)
	{
		var detail = TDCardUtility.GetDominionDetail(atkType);
		Vector3 size = new Vector3(CellWidth, CellHeight, 1f);
		// x and y place cell (0, 0) relative to the view centre: with 3 columns and 2 rows, x =
		// -64 and y = 40, and each index then steps 64 to the right and 80 down.
		float x = (1 - countCellX) * CellWidth * 0.5f;
		float y = (countCellY - 1) * CellHeight * 0.5f;
		foreach (var index in detail.heighlightIndex)
		{
			// A cell keeps its highlight object between calls, so a later call with a different
			// attack type only changes that object's colour.
			if (_highlightings[index] == null)
			{
				_highlightings[index] = Instantiate(_prefab_Highlighting) as DominionBattleGridHighlighting;
				_highlightings[index].transform.parent = _viewRoot.transform;
				_highlightings[index].transform.localScale = size;
				_highlightings[index].transform.localRotation = Quaternion.Euler(Vector3.zero);
				_highlightings[index].transform.localPosition = new Vector3(x + GetCellIndexX(index) * CellWidth, y - GetCellIndexY(index) * CellHeight, 0f);
			}
			_highlightings[index].GetComponent<UISprite>().color = detail.heighlightColor;
		}
	}

	public void ClearHighlight()
	{
		for (int i = 0; i < _highlightings.Length; i++)
		{
			if (_highlightings[i] != null)
			{
				// The object is not destroyed here: it destroys itself at the end of its current
				// animation loop. Clearing the slot makes the next SetHighlight create a new one.
				_highlightings[i].isDestroy = true;
				_highlightings[i] = null;
			}
		}
	}

	public void ShowGridView(float delay = 0f)
	{
		// ShowGridView and HideGridView both reset the same TweenAlpha to a fixed starting alpha,
		// so a fade already running jumps to that start.
		TweenAlpha twAlp = _gridView.GetComponent<TweenAlpha>();
		twAlp.from = 0f;
		twAlp.to = 1f;
		twAlp.delay = delay;
		twAlp.duration = 1f;
		twAlp.Reset();
		twAlp.Play(true);
	}

	public void HideGridView(float delay = 0f)
	{
		TweenAlpha twAlp = _gridView.GetComponent<TweenAlpha>();
		twAlp.from = 1f;
		twAlp.to = 0f;
		twAlp.delay = delay;
		twAlp.duration = 1f;
		twAlp.Reset();
		twAlp.Play(true);
	}
}
