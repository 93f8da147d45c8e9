/*
 * Binds a BaseUnitBehaviour to an SMUnit, fetched from the same game object in Start before the
 * base Start uses it.
 */
using SmoothMoves;
using UnityEngine;

public class SMUnitBehaviour : BaseUnitBehaviour {
	public override BaseUnit unit { get { return _smUnit; } }
	
	private SMUnit _smUnit;
	public SMUnit smUnit
	{
		get{return _smUnit;}
		set{_smUnit = value;}
	}

	protected override void Start() {
		_smUnit = this.gameObject.GetComponent<SMUnit> ();

		base.Start();
	}

	public override void SetUnit (BaseUnit unit)
	{
		this._smUnit = unit as SMUnit;
		base.SetUnit (unit);
	}
}
