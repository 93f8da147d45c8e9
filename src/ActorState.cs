using UnityEngine;
using System;

/// <summary>
/// アクターのステートをビット値で表現します。
/// バトル_アクター_演出_　まで共通部分です。
/// </summary>
[Flags]
public enum ActorState{
	None		= 0,
	/// <summary>
	/// 1&gt;&gt;0 evaluates to 1, so this takes bit 0 as 1&lt;&lt;0 would; the flags are 1, 2, 4
	/// and 8.
	/// </summary>
	Initializing= 1>>0,
	Waiting		= 1<<1,
	Playing		= 1<<2,
	Stepping	= 1<<3,
}
