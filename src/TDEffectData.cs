/*
 * Holds an effect id and its ratio value copied from a protocol effect record. It also maps a
 * battle attribute to the effect id used to show an attack.
 */
using UnityEngine;

public class TDEffectData
{
	/// <summary>
	/// 効果id
	/// </summary>
	public int effectId;

	/// <summary>
	/// 効果割合値
	/// </summary>
	public int param;

	/// <summary>
	/// 効果情報
	/// </summary>
	public TDEffectData(ProtocolStruct.Effect effect)
	{
		this.effectId = effect.effectId;
		this.param = effect.param;
	}

	public static EffectId GetAttackEffectIdFromAttribute(Attribute attribute)
	{
		// Any attribute other than Normal, Fire, Water and Wind returns EffectId.None, so callers
		// must handle None.
		switch(attribute) {
		case Attribute.Normal:
			return EffectId.E00011Attack;
		case Attribute.Fire:
			return EffectId.E00022AttackFire;
		case Attribute.Water:
			return EffectId.E00024AttackWater;
		case Attribute.Wind:
			return EffectId.E00026AttackWind;
		default:
			return EffectId.None;
		}
	}

	public static EffectId GetDamageEffectIdFromAttribute(Attribute attribute)
	{
		return EffectId.E00012Damage;
	}
}
