/*
 * Combinable attack-area bits; Attack (0x3) sets both AttackOnly and ZoC.
 */
using UnityEngine;
using System;

/// <summary>
/// アタックエリア
/// </summary>
[Flags]
public enum AtkAreaFlags{
	None		= 0,
	AttackOnly	= 1<<0,
	ZoC			= 1<<1,
	Attack		= 0x3,
	Self		= 1<<2,
}
