/// <summary>
/// エフェクトID
/// </summary>
public enum EffectId{
	None					=0,
	/// <summary>
	/// Leading zeros are decimal in C#, not octal, so E00011Attack is 11 and each value equals the
	/// digits in its name.
	/// </summary>
	E00001SummonUnit		=00001,
	E00002DeadUnit			=00002,
	
    E00011Attack            =00011, 
	E00012Damage            =00012, 
	E00013Heal              =00013, 

	E00021Skill				=00021, 
	E00022AttackFire		=00022, 
	E00023DamageFire		=00023, 
	E00024AttackWater		=00024, 
	E00025DamageWatar		=00025, 
	E00026AttackWind		=00026, 
	E00027DamageWind		=00027,

	E00031Knockback			=00031, 
	E00032Stop				=00032,
	E00033SkillHeal			=00033,
	
	E00041LeaderSkill		=00041,
	E00042AttackUp 			=00042,
	E00043AttadkDown		=00043,
	E00044LSSlash			=00044,
	E00045LSFire			=00045,
	E00046LSLaser			=00046,
	
	E00051BossPop			=00051,
	E00052BossStep			=00052,
    /// <summary>
    /// Values group by tens (1x, 2x and so on); E00064SummonEnemy jumps to 64, past the 50s.
    /// </summary>
    E00064SummonEnemy = 00064,
}
