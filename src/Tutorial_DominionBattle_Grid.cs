/*
 * Lays out and queries the battle grid of one side. It turns cell indices, stored row by row, into
 * columns and rows and into local unit positions, mirrored for the right side. Grid size comes
 * from the collider's scale divided by a fixed cell size. It also maps screen points to cells by
 * raycasting against that collider, and shows and clears per-cell highlights for an attack type.
 * InitializeGrid must run before highlighting, and the grid view fades in when the formation
 * manager raises its start event.
 */
using UnityEngine;

/**
 * 領地争奪戦のグリッド.
 *
 * @version 2011.10.19 作成.
 * 
 */
public class Tutorial_DominionBattle_Grid : MonoBehaviour
{
    #region Enums

    /// <summary>
    /// Chooses the horizontal mirroring used by gridDirectionMath and GetUnitPos.
    /// </summary>
    public enum Direction
    {
        LeftSide    = 0,
        RightSode   = 1,
    }

    #endregion

    #region Inspector Fields

    [SerializeField] private Tutorial_DominionBattle_Player _player = null;
    [SerializeField] private Direction _girdDirection = Direction.LeftSide;

    [SerializeField] private DominionBattleGridHighlighting _prefab_Highlighting = null;

    [SerializeField] private GameObject _viewRoot = null;

    [SerializeField] private UISprite _gridView = null;

    #endregion

    #region Private Variables

    private DominionBattleGridHighlighting[] _highlightings = null;

    private Tutorial_DominionBattle_FormationManager _manager = null;

    [SerializeField]
    private BoxCollider _gridCollider = null;

	#endregion

	/// <summary>
	/// Size of one cell in collider units; the collider's x and y scale divided by these give the
	/// column and row counts.
	/// </summary>
	public readonly float CellWidth = 64.0f;
	public readonly float CellHeight = 80.0f;

    public GameObject view { get { return _viewRoot; } }

    #region Private Methods

    /// <summary>
    /// The grid view stays hidden until the formation manager reports that editing has started.
    /// </summary>
    void Start()
    {
        _gridView.enabled = false;
        _player.formation.onStartFormationEvent += OnStartFormation;
    }

    public void OnStartFormation(Tutorial_DominionBattle_FormationManager formation)
    {
        // Alpha is set to 0 first so the delayed fade-in does not flash the view at full alpha.
        _gridView.enabled = true;
        _gridView.alpha = 0.0f;

        ShowGridView(1.0f);
    }

    /// <summary>
    /// +1 for the left side and -1 for the right, so the same position formula mirrors the columns.
    /// </summary>
    public int gridDirectionMath { get { return (_girdDirection == Direction.LeftSide) ? 1 : -1; } }

    public int countCellX
    {
        get
        {
            // Truncated division: a scale of 192 gives 3 columns, and so does 200.
            return (int)(_gridCollider.transform.localScale.x / CellWidth);
        }
        set
        {
            if (value != countCellX)
            {
                int old = countCellX;
                Vector3 pos = this.transform.localPosition;

                // Shifts the position by half the change in width: going from 3 to 4 columns adds
                // 64 to the width and 32 to x. The collider and the view get the same new scale.
                pos.x += CellWidth * 0.5f * (value - old);

                this.transform.localPosition = pos;

                Vector3 scale = _gridCollider.transform.localScale;
                scale.x = value * CellWidth;
                _gridCollider.transform.localScale = scale;
                _gridView.transform.localScale = scale;
            }
        }
    }

    public int countCellY
    {
        get
        {
            return (int)(_gridCollider.transform.localScale.y / CellHeight);
        }
    }

    /**
     * 最大セル数.
     */
    public int countCell
    {
        get
        {
            // Counts one row more than countCellY: 3 columns and 3 rows give 12 slots. The
            // formation manager sizes its placement array from this value.
            return countCellX * (countCellY + 1);
        }
    }

    /**
     * フォーメーションの磨かれた位置のインデックスを取得する.
     */
    public int GetCellIndex(Vector2 xy)
    {
        return GetCellIndex((int)xy.x, (int)xy.y);
    }
    /**
     * フォーメーションの磨かれた位置のインデックスを取得する.
     */
    public int GetCellIndex(int x, int y)
    {
        // Row-major: with 3 columns, (2, 1) gives 5, and GetCellIndexX(5) = 2 and GetCellIndexY(5)
        // = 1 reverse it.
        return x + (y * countCellX);
    }

    /**
     * フォーメーションの磨かれた位置のxyを取得する.
     */
    public Vector2 GetCellIndex(int index)
    {
        return new Vector2(GetCellIndexX(index), GetCellIndexY(index));
    }

    /**
     * フォーメーションの磨かれた位置のインデックスを取得する.
     */
    public int GetCellIndexX(int index)
    {
        return index % countCellX;
    }

    /**
     * フォーメーションの磨かれた位置のインデックスを取得する.
     */
    public int GetCellIndexY(int index)
    {
        return index / countCellX;
    }

    /**
     * グリッド横幅.
     */
    public float gridWidth
    {
        get
        {
            return _gridCollider.transform.localScale.x;
        }
    }

    /**
     * グリッド縦幅.
     */
    public float gridHeight
    {
        get
        {
            return _gridCollider.transform.localScale.y;
        }
    }

    /**
     * ユニットのシーン内のローカル位置を取得する.
     */
    public Vector3 GetUnitPos(int x, int y)
    {
        return GetUnitPos(GetCellIndex(x, y));
    }

    /**
     * ユニットのシーン内のローカル位置を取得する.
     */
    public Vector3 GetUnitPos(int cellIndex)
    {
        // x starts at the grid's near edge and adds whole cells plus half a cell, in the
        // direction's sign. z starts at the top and goes down by rows. With width 192, height 240
        // and cell (0, 0) on the left side, the result is x − 64 and z + 80 from the grid's own
        // position; on the right side x becomes x + 64.
        int indexX = GetCellIndexX(cellIndex);
        int indexY = GetCellIndexY(cellIndex);

		Vector3 pos = Vector3.zero;
		pos.x = this.transform.localPosition.x - (gridDirectionMath * (gridWidth / 2.0f)) + (gridDirectionMath * ((CellWidth * indexX) + (CellWidth / 2.0f)));
		pos.z = this.transform.localPosition.z + (gridHeight / 2.0f) - (CellHeight * indexY) - (CellHeight / 2.0f);

        return pos;
    }


    /**
     * 座標からグリッド位置を取得.
     */
    public bool TryScreenToGrid( Vector2 screenPoint, ref Vector3 gridPos)
    {
        // Uses the stage camera and tests only the grid collider, enabling it just for the
        // raycast. On a hit, gridPos is the hit point in the collider's local space; on a miss it
        // is left unchanged.
        Ray uiRay = _player.stageCamera.ScreenPointToRay(screenPoint);

        _gridCollider.enabled = true;
        RaycastHit hitInfo;
        bool isHit = _gridCollider.Raycast(uiRay, out hitInfo, 100000000f);
        if (isHit)
        {
            gridPos = _gridCollider.transform.InverseTransformPoint(hitInfo.point);
        }
        _gridCollider.enabled = false;

        return isHit;
    }

    public bool TryScreenToCellIndex(Vector2 screenPoint, ref int cellIndex)
    {
        Vector3 gridPoint = Vector3.zero;

        if (TryScreenToGrid(screenPoint, ref gridPoint))
        {
            // Local x and y run from −0.5 to 0.5 across the collider, so the x offset is shifted
            // to 0..1 and y is flipped so row 0 is at the top. With 3 columns, x = 0.1 gives
            // (int)(0.6 × 3) = 1. The counts are read from the player's ally grid.
            cellIndex = GetCellIndex((int)((gridPoint.x + 0.5f) * _player.allyGrid.countCellX), (int)((1 - gridPoint.y - 0.5f) * _player.allyGrid.countCellY));

            return true;
        }

        return false;
    }

    public bool IsBonusCell(int index, AtkType atkType)
    {
        // True when the index appears in the attack type's highlight list, the same list
        // SetHighlight draws.
        bool isBonus = false;
        DominionAtktypeDetail detail = TDCardUtility.GetDominionDetail(atkType);
        int[] indexList = detail.heighlightIndex;
        foreach (int frameCell in indexList)
        {
            
            if(frameCell == index)
            {
              isBonus = true;
              break;
            }
        }

        return isBonus;
    }

	#endregion

	#region Public Methods
    /**
     * 初期化.
     */
    public void InitializeGrid(Tutorial_DominionBattle_FormationManager manager)
    {
        _manager = manager;
        // One highlight slot per cell, all empty. SetHighlight and ClearHighlight depend on this
        // array existing.
        _highlightings = new DominionBattleGridHighlighting[countCell];
    }

    public void SetHighlight(AtkType atkType)
    {
        DominionAtktypeDetail detail = TDCardUtility.GetDominionDetail(atkType);
        Vector3 scale = new Vector3(CellWidth, CellHeight, 1);


        // Offsets centre the cells on the view root: with 3 columns ox = −64, which puts the
        // columns at −64, 0 and 64; with 3 rows the rows sit at 80, 0 and −80.
        float ox = ((1 - countCellX) * CellWidth) * 0.5f;
        float oy = ((countCellY - 1) * CellHeight) * 0.5f;

        int[] indexList = detail.heighlightIndex;
        foreach(int index in indexList)
        {
            // Highlights are created lazily and reused until ClearHighlight. Only the colour is
            // refreshed on later calls, and every listed index must be below countCell.
            if (_highlightings[index] == null)
            {
                _highlightings[index] = Instantiate(_prefab_Highlighting) as DominionBattleGridHighlighting;
                _highlightings[index].transform.parent = _viewRoot.transform;
                _highlightings[index].transform.localScale = scale;
                _highlightings[index].transform.localRotation = Quaternion.Euler(Vector3.zero);
                _highlightings[index].transform.localPosition = new Vector3(ox + (GetCellIndexX(index) * CellWidth), oy - (GetCellIndexY(index) * CellHeight), 0);
            }

            _highlightings[index].GetComponent<UISprite>().color = detail.heighlightColor;
        }
    }


    public void ClearHighlight()
    {
        for(int i=0; i < _highlightings.Length; i++)
        {
            if(_highlightings[i] != null)
            {
                // Flags each highlight for destruction and empties its slot, so the next
                // SetHighlight creates fresh objects.
                _highlightings[i].isDestroy = true;
                _highlightings[i] = null;
            }
        }
    }
    
    public void ShowGridView(float delay = 0.0f)
    {
        TweenAlpha tween = _gridView.GetComponent<TweenAlpha>();

        // Always fades from 0 to 1 over 1 s after the given delay, whatever the current alpha.
        tween.from = 0.0f;
        tween.to = 1.0f;
        tween.delay = delay;
        tween.duration = 1.0f;
        tween.Reset();
        tween.Play(true);
    }
    
    public void HideGridView(float delay = 0.0f)
    {
        TweenAlpha tween = _gridView.GetComponent<TweenAlpha>();

        // Mirror of ShowGridView: always fades from 1 to 0 over 1 s after the delay.
        tween.from = 1.0f;
        tween.to = 0.0f;
        tween.delay = delay;
        tween.duration = 1.0f;
        tween.Reset();
        tween.Play(true);
    }

#endregion
}
