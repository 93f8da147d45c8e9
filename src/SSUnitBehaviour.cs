/*
 * Binds a BaseUnitBehaviour to an SSUnit given through SetUnit, checking the attack motion both
 * through the base wrapper and the typed unit.
 */
using UnityEngine;

public class SSUnitBehaviour : BaseUnitBehaviour {

	public override BaseUnit unit { get { return _ssUnit; } }
	
	private SSUnit _ssUnit;

	public override bool IsAttacking()
	{
		if(IsPlaying(attackAnimeName))
		{
			return _ssUnit.IsPlaying(attackAnimeName);
		}

		return false;
	}

	public override void SetUnit (BaseUnit unit)
	{
		_ssUnit = unit as SSUnit;
		base.SetUnit (unit);
	}
}
