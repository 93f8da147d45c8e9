/*
 * Shows touch-driven placement markers on the quest grid: a touch ray hits the quest area, the hit
 * is snapped to a grid cell, and one marker per finger is created or moved there, optionally
 * carrying attack or heal tiles for a unit's range. Removing a finger's marker returns its cell
 * and hides the grid once no markers remain. It also draws warning cells and line warnings, and
 * exposes itself through a single static instance.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class UIRoot_S201_Area : MonoBehaviour {
	[SerializeField] private GameObject    _grid;
	[SerializeField] private GameObject    _select;
	[SerializeField] private GameObject    _attack;
	[SerializeField] private GameObject    _heal;
	[SerializeField] private GameObject    _flash;
	[SerializeField] private GameObject    _warningCell;
	[SerializeField] private GameObject    _warningCellBase;
	[SerializeField] private List<S201_WarningBehaviour>	  _warning;
	[SerializeField] private S201_GridBlock				  _block;
	
	//touchdata check
	private Dictionary<int,OnGridObject> selectDictionary;
	private Dictionary<int,S201_UnitData> characterDictionary;
	

	private static UIRoot_S201_Area _instance = null;
	public  static UIRoot_S201_Area instance{
		get{ return _instance; }
	}
	
	void Awake(){
		// The first instance owns the dictionaries; any later one destroys its own object.
		if(_instance == null) {
			_instance = this;
			selectDictionary = new Dictionary<int, OnGridObject>();
			characterDictionary = new Dictionary<int, S201_UnitData>();
		}else{
			Destroy(gameObject);
			return;
		}
	}
	
	// Use this for initialization
	void Start () {
		_grid.SetActiveRecursively(false);
	}
	
	// Update is called once per frame
	void Update () {}
	
	
	public void CreateSelectAndAttackArea(CommonTouchEvent e, S201_UnitData charaData = null){
		List<Vector2> limitGrids =  TDQuestManager.instance.limitGrids;
		
		int fingerId = e.fingerId;
		Ray ray = TDQuestManager.instance.QuestCamera.ScreenPointToRay(e.touchPoint);
		RaycastHit raycastHit;
		// Only colliders on the quest area layer within 5000 units count; a miss hides the blocked
		// cells.
		if(Physics.Raycast(ray,out raycastHit,5000f,1 << TDLayer.QuestArea)){
			Vector3 offset = raycastHit.point;
			
			if(_select != null){
				// The height is fixed to 10 before the grid checks and snapping, whatever height
				// was hit.
				offset.y = 10.0f;
				if(Grid.IsInGrid(offset, 0)){
				if(!_grid.active){
					_grid.SetActiveRecursively(true);
				}
				
					if(limitGrids != null && limitGrids.Count > 0){
						_block.ShowBlock(limitGrids);
						Vector2 v = Grid.WorldPositionToGridLocale(offset);
						// Limited cells are listed one column lower than the converted cell, e.g.
						// cell (3, 2) is looked up as (2, 2); touching one leaves any existing
						// marker where it was.
						v.x--;
						if(limitGrids.Contains(v)){
							return;
						}
					}else{
						_block.HideBlock();
					}
					
					// A finger that already has a marker just moves it; its range tiles move with
					// it as children.
					if(selectDictionary.ContainsKey(fingerId)){
						OnGridObject o = selectDictionary[fingerId];
						if(o != null) {
							o.gameObject.transform.position = Grid.FixToGridCenter(offset);
							o.gridPosition = Grid.WorldPositionToGridLocale(offset);
						}
					}else{
						GameObject g = (GameObject)Instantiate(_select,_select.transform.position,_select.transform.rotation);
						g.transform.position = Grid.FixToGridCenter(offset);
						OnGridObject go = g.GetComponent<OnGridObject>();
						go.gridPosition = Grid.WorldPositionToGridLocale( g.transform.position);
						
						if(charaData != null){
							Vector2 originPos = Grid.WorldPositionToGridLocale(offset);
							
							List<Vector4> atkAreaList = charaData.GetAtkAreaList();
							if(atkAreaList != null){
								foreach(Vector4 member in atkAreaList){
									// The z component holds the area flags, and x and y the cell
									// offset from the touched cell.
									AtkAreaFlags attackArRange = (AtkAreaFlags)(int)member.z;
									if((attackArRange & AtkAreaFlags.AttackOnly) == AtkAreaFlags.AttackOnly){
										if(member.x == 0 && member.y == 0){	//攻撃アプローチマスは無視（TDQuestTagetであたり判定に入っていないのでcontinue扱いにする)
											continue;
										}
										
										//攻撃範囲(UI表示)
										int gridLocationX = (int)(originPos.x + member.x);
										int gridLocationY = (int)(originPos.y + member.y);
										GameObject attack;
										AtkTypeDetail atkDetail = TDCardUtility.GetAtkTypeDetail (charaData.atkType);
										// Healing attack types get heal tiles instead of attack
										// tiles; only x and z are then moved to the target cell,
										// keeping the prefab's height.
										if(!atkDetail.isHeal){
											attack = (GameObject)Instantiate(_attack,_attack.transform.position,_attack.transform.rotation);
										}else{
											attack = (GameObject)Instantiate(_heal,_attack.transform.position,_attack.transform.rotation);
										}
										Vector3 newOffset = Grid.GridLocaleToWorldPosition(new Vector2(gridLocationX,gridLocationY), 0f);
										Vector3 attackOffset = attack.transform.position;
										attackOffset.x = newOffset.x;
										attackOffset.z = newOffset.z;
										attack.transform.position = attackOffset;
										attack.transform.parent = g.gameObject.transform;
									}
								}
							}
							
							// characterDictionary gains a finger only here, together with its
							// marker, so it never holds a finger missing from selectDictionary.
							characterDictionary.Add(fingerId,charaData);
						}
						
						selectDictionary.Add(fingerId,go);
					}
				}else{
					_block.HideBlock();
				}
			}else{
				_block.HideBlock();
			}
		}else{
			_block.HideBlock();
		}
	}
	
	public Vector2 RemoveSelectAndAttackArea(CommonTouchEvent e){
		// Returns the removed marker's cell, or zero when the event is null or the finger has no
		// marker, so a real cell (0, 0) cannot be told apart.
		Vector2 ret = Vector2.zero;
		if(e != null){
			int fingerId = e.fingerId;
			
			if(selectDictionary.ContainsKey(fingerId)){
				ret = selectDictionary[fingerId].gridPosition;
				GameObject.Destroy(selectDictionary[fingerId].gameObject);	//子も削除されるよね
				selectDictionary.Remove(fingerId);
				if(characterDictionary.ContainsKey(fingerId)){
					characterDictionary.Remove(fingerId);
				}
				if(selectDictionary.Count == 0){
					_block.HideBlock();
					_grid.SetActiveRecursively(false);
				}
			}
		}
		return ret;
	}
	
	
	public void DrawWarningCell(S201_AreaEvenDetail_WarningCell e){
		GameObject g = TDGameObjectUtility.CreateObjectFromPrefab (_warningCell, _warningCellBase.transform);
		g.transform.localPosition = Grid.GridLocaleToWorldPosition (e.position, g.transform.localPosition.y);
		S201_WarningCellBehaviour behaviour = g.GetComponent <S201_WarningCellBehaviour>();
		behaviour.SetDetail(e);
	}
	
	public void DrawWarning(S201_AreaEvenDetail_Warning e){
		// e.line must be a valid index into the warning list.
		S201_WarningBehaviour behaviour = _warning[e.line];
		behaviour.SetDetail(e);
	}
	
	
	
}
