/*
 * Tutorial battle overlay that follows touches. Each finger gets one selection marker on the
 * touched grid cell, with attack or heal tiles around it for the chosen unit, plus optional
 * blocked-cell and recommended-cell highlights. One instance is kept in a static field and reached
 * through instance. CreateSelectAndAttackArea creates or moves a finger's marker, and
 * RemoveSelectAndAttackArea destroys it and returns its cell. The two dictionaries keyed by finger
 * id carry that state between those calls. The grid root is hidden in Start, shown on the first
 * touch that lands inside the grid, and hidden again once the last marker is removed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using P31RestKit;

public class Tutorial_QuestBattle_Area : MonoBehaviour
{
	[SerializeField] private GameObject				_grid;
	[SerializeField] private GameObject				_select;
	[SerializeField] private GameObject				_attack;
	[SerializeField] private GameObject				_heal;
	[SerializeField] private GameObject				_flash;

	[SerializeField] private List<S201_WarningBehaviour> 		_warning;

	[SerializeField] private Tutorial_QuestBattle_GridBlock				_block;					///	マス目制限表示 
	[SerializeField] private Tutorial_QuestBattle_GridNotice			_notice;				///	マス目推奨表示 

	private static Tutorial_QuestBattle_Area _instance = null;
	public static Tutorial_QuestBattle_Area instance { get { return _instance; } }

	/// <summary>
	/// Maps a finger id to the marker created for it, so each finger has at most one marker.
	/// </summary>
	private Dictionary<int, OnGridObject>		selectDictionary;					///　　選択オブジェクトリスト
	/// <summary>
	/// Maps a finger id to the unit whose range was drawn; entries exist only for touches that
	/// passed unit data.
	/// </summary>
	private Dictionary<int, S201_UnitData>		characterDictionary;

	private void Awake()
	{
		// A later copy destroys its own game object and leaves instance and the first copy's
		// dictionaries untouched.
		if (_instance == null) {
			_instance = this;
			
			selectDictionary	= new Dictionary<int, OnGridObject>();
			characterDictionary	= new Dictionary<int, S201_UnitData>();
		}
		else {
			Destroy(this.gameObject);
			return;
		}
	}

	// Use this for initialization
	private void Start () {
		_grid.SetActiveRecursively(false);
	}

	// Update is called once per frame
	private void Update () {
	
	}

	///------------------------------------------------------------------------------------------------
	/// マス目推奨表示 
	///------------------------------------------------------------------------------------------------
	public void ShowNoticeGrid( List<Vector2> noticeGrids = null )
	{
		// A null or empty list hides the recommendation layer, so every call either refreshes or
		// clears it.
		if( noticeGrids != null && noticeGrids.Count > 0 ) {
			_notice.gameObject.SetActiveRecursively( true );
			_notice.ShowNotice( noticeGrids );
		}
		else {
			_notice.gameObject.SetActiveRecursively( false );
			_notice.HideNotice();
		}
	}

	///------------------------------------------------------------------------------------------------
	/// マス目推奨を隠す
	///------------------------------------------------------------------------------------------------
	public void HideNoticeGrid()
	{
		_notice.gameObject.SetActiveRecursively( false );
		_notice.HideNotice();
	}

	///------------------------------------------------------------------------------------------------
	/// マス目制限表示を隠す
	///------------------------------------------------------------------------------------------------
	public void HideBlockGrid()
	{
		_block.HideBlock();
	}

	///------------------------------------------------------------------------------------------------
	/// 選択位置＆選択したキャラの攻撃範囲の生成
	///------------------------------------------------------------------------------------------------
	public void CreateSelectAndAttackArea( CommonTouchEvent e, S201_UnitData charaData = null, 
										   List<Vector2> blockGrids = null, List<Vector2> noticeGrids = null )
	{
		// Repeated events with the same finger id move one marker instead of creating another.
		int fingerIndex = e.fingerId;

		// 推奨　を表示していいか
		ShowNoticeGrid( noticeGrids );

		Ray ray = TDQuestManager.instance.QuestCamera.ScreenPointToRay( e.touchPoint );
		RaycastHit hit;
		
		// Gridタグのついたオブジェクトだけあたり判定を出す
		if (Physics.Raycast(ray, out hit, 5000, 1 << TDLayer.QuestArea)) { // Gridタグ(10番)だけ当たる
			// A miss hides the blocked cells but leaves any existing marker in place.
			Vector3 position = hit.point;

			if ( _select != null ) {
				// The hit height is replaced with 10 before the grid check and conversions, so
				// only x and z of the hit decide the cell.
				position.y = 10;

				// Bad Workaround: たまにグリッド上にあるとならないケースがある
				if (Grid.IsInGrid (position, 0)) {

					// 選択アクティブ化
					if(_grid.active == false){
						_grid.SetActiveRecursively(true);
					}

					if (blockGrids != null && blockGrids.Count > 0) {
						_block.ShowBlock(blockGrids);

						Vector2 location = Grid.WorldPositionToGridLocale (position);
						location.x -= 1; // 列を半ずらししてみる

						// When the shifted cell is in the blocked list the call ends here: no
						// marker is created or moved, while the blocked cells stay shown.
						if(blockGrids.Contains(location)){
							return;
						}
					} else {
						_block.HideBlock();
					}

					// 表示済みのオブジェクトを移動のみさせる
					if (selectDictionary.ContainsKey(fingerIndex))
					{
						// The range tiles are children of the marker, so moving it carries them
						// along; the range is not redrawn for a new charaData.
						OnGridObject obj = selectDictionary[fingerIndex];
						
						if (obj != null) {
							obj.gameObject.transform.position = Grid.FixToGridCenter (position);
							obj.gridPosition = Grid.WorldPositionToGridLocale(position);
						}
					}
					else
					{
						// 選択エリアの生成-------------------------------------------------------------------
						GameObject clone = (GameObject)GameObject.Instantiate(_select, _select.transform.position, _select.transform.rotation);
						// The clone is snapped to the cell centre, and its cell is read back from
						// that snapped position.
						clone.transform.position = Grid.FixToGridCenter (position);
						OnGridObject component = clone.GetComponent<OnGridObject>();
						component.gridPosition = Grid.WorldPositionToGridLocale(clone.transform.position);

						// 選択キャラの攻撃範囲表示
						if (charaData != null) {
							Vector2 pos = Grid.WorldPositionToGridLocale(position);
							List<Vector4> AtkArea = charaData.GetAtkAreaList();
						
							if (AtkArea != null) {
								//----攻撃範囲を先に出して回復範囲を上書き
								foreach (Vector4 atkArea in AtkArea) {
									// Only entries whose z flags include AttackOnly are drawn, and
									// offset (0,0) is skipped as the marker's own cell. Example: a
									// marker on cell (3,2) with entry (1,-1) draws a tile on cell
									// (4,1).
									AtkAreaFlags flags = (AtkAreaFlags)(int)atkArea.z;
									if ((flags & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly) {
										if (atkArea.x == 0 && atkArea.y == 0) {
											continue;
										}
										int x = (int)(pos.x + atkArea.x);
										int y = (int)(pos.y + atkArea.y);
										
										GameObject quad;

										AtkTypeDetail atk = TDCardUtility.GetAtkTypeDetail(charaData.atkType);

										if (atk.isHeal == false) {

											quad = (GameObject)GameObject.Instantiate(_attack, _attack.transform.position, _attack.transform.rotation);

										} else {

											quad = (GameObject)GameObject.Instantiate(_heal, _attack.transform.position, _attack.transform.rotation);

										}
										Vector3 gripPos = Grid.GridLocaleToWorldPosition(new Vector2(x, y),0.0f);
										// The tile keeps its prefab height and takes only x and z
										// from the cell, then becomes a child of the marker, so
										// destroying the marker removes it too.
										Vector3 quadPos = quad.transform.position;

										quadPos.x = gripPos.x;
										quadPos.z = gripPos.z;

										quad.transform.position = quadPos;
										quad.transform.parent = clone.gameObject.transform;						
									}
								}
							}

							// Add throws on a duplicate key. This branch runs only when the finger
							// has no marker, and removal drops both entries together, so the two
							// dictionaries stay in step.
							characterDictionary.Add(fingerIndex, charaData);							
						}
						
						selectDictionary.Add(fingerIndex, component);
					}
				} else {
					// 選択エリアがなければ制限場所も隠す
					HideBlockGrid();
				}
			}
			else {
				HideBlockGrid();
			}
		}
		else {
			// ray が Grid 上になかったとき
			// マス目制限表示を隠す
			HideBlockGrid();
		}
	}

	///------------------------------------------------------------------------------------------------
	/// 攻撃範囲の削除
	///------------------------------------------------------------------------------------------------
	public Vector2 RemoveSelectAndAttackArea(CommonTouchEvent e)
	{
		// Returns Vector2.zero when the event is null or the finger has no marker, which reads the
		// same as cell (0,0).
		Vector2 trans = Vector2.zero;
		if (e != null) {
			int fingerIndex = e.fingerId;
			if (selectDictionary.ContainsKey(fingerIndex))
			{
				trans = selectDictionary[fingerIndex].gridPosition;
				
				Destroy(selectDictionary[fingerIndex].gameObject);
				selectDictionary.Remove(fingerIndex);
				if (characterDictionary.ContainsKey(fingerIndex))
				{
					characterDictionary.Remove(fingerIndex);
				}
				
				// Hiding happens only when no finger holds a marker; with two fingers down,
				// lifting one keeps the grid visible.
				if (selectDictionary.Count == 0) {
					// 選択非アクティブ化
					_block.HideBlock();
					_notice.HideNotice();
					_grid.SetActiveRecursively(false);
				}
			}
		}
		return trans;
	}

	///------------------------------------------------------------------------------------------------
	/// 指定ラインの警戒色表示
	///------------------------------------------------------------------------------------------------
	public S201_WarningBehaviour DrawWarning(S201_AreaEvenDetail_Warning e)
	{
		// e.line indexes the inspector list directly, so a line outside it throws. The same
		// behaviour object is returned for the caller to keep driving.
		S201_WarningBehaviour warning = _warning[e.line];

		warning.SetDetail(e);

		return warning;
	}
}
