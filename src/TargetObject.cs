/*
 * Holds one attack target: the unit, its area-attack flags and the rate applied to it. ToString
 * joins the unit's index, flags and rate with commas.
 */
using UnityEngine;

public class TargetObject {

	public BaseUnitBehaviour target;
	
	/// <summary>
	/// エリア攻撃量のフラグ
	/// </summary>
	public AtkAreaFlags flag;

	/// <summary>
	/// エリア攻撃フラグが複数重なった場合の攻撃倍率
	/// </summary>
	public float rate;
	
	public TargetObject(BaseUnitBehaviour target, AtkAreaFlags flag, float rate) {
		this.target = target;
		this.flag = flag;
		this.rate = rate;
	}

	public override string ToString ()
	{
		return this.target.index.ToString() + "," + this.flag.ToString() + "," + this.rate.ToString();
	}
}
