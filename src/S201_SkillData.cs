/*
 * Converts a skill master record into ready-to-use values for one side. Rate fields are divided by
 * 10000 and time-like fields by 1000. The attack area list is built on the first request and then
 * cached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class S201_SkillData{
	#region property
	public int skillId {get;private set;}
	public int level {get;private set;}
	public string skillName {get;private set;}
	public Attribute attribute {get;private set;}
	public AtkType atkType {get;private set;}
	public AtkRange atkRange {get;private set;}
	public float atkBaseRate {get;private set;}
	public int tgtAtb {get;private set;}
	public float tgtWeakRate {get;private set;}
	public float knockback {get;private set;}
	public float stop {get;private set;}
	public float charge {get;private set;}
	public int mp {get;private set;}
	public int skillUser {get;private set;}
	public int passive {get;private set;}
	public int actCondition {get;private set;}
	public int effectId {get;private set;}
	public EnchantEffect addEffectType {get;private set;}
	public float addEffectTime {get;private set;}
	public float addEffectRate {get;private set;}
	#endregion
	#region variable
	private Side _side;
	private List<Vector4> _atkAreaList;
	#endregion
	#region constructor
    public S201_SkillData(SkillMap map, Side side) {
		this.skillId		  = map.skillId;
		this.level			  = map.level;
		this.skillName        = map.skillName;
		this.attribute        = (Attribute)map.attribute;
		this.atkType          = (AtkType)map.atkType;
		this.atkRange         = (AtkRange)map.atkRange;
		// Rates are stored scaled by 10000, e.g. 15000 becomes 1.5.
		this.atkBaseRate      = map.atkBaseRate/10000f;
		this.tgtAtb           = map.tgtAtb;
		this.tgtWeakRate      = map.tgtWeakRate/10000f;
		// These fields are scaled by 1000, e.g. 2500 becomes 2.5.
		this.knockback        = map.knockback/1000f;
		this.stop             = map.stop/1000f;
		this.charge           = map.charge/1000f;
		this.mp               = map.mp;
		this.skillUser        = map.skillUser;
		this.passive          = map.passive;
		this.actCondition     = map.actCondition;
		this.effectId         = map.effectId;
		this.addEffectType    = (EnchantEffect)map.addEffectType;
		this.addEffectTime    = map.addEffectTime/1000f;
		this.addEffectRate    = map.addEffectRate/10000f;

		this._side = side;
	}
	#endregion
	#region methods
	/// <summary>
	/// Built once from atkType and the side fixed at construction; later calls return the same list
	/// object, so a caller that changes it changes it for every later caller.
	/// </summary>
	public List<Vector4> GetAtkAreaList() {
		if(null == _atkAreaList) {
			_atkAreaList = S201_QuestUtil.GetAtkAreaList(atkType, _side);
		}
		return _atkAreaList;
	}
	#endregion
}
