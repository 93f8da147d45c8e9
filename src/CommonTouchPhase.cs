using UnityEngine;
using System;

[Flags]
public enum CommonTouchPhase{
	None		= 0,
	Up			= 1<<0,
	Over		= 1<<1,
	Down		= 1<<2,
	Drag		= 1<<3,
	Stationary	= 1<<4,
	Hand		= 1<<5,	//!< 掴み (only ever cleared, with the other phases, when the finger leaves)
	/// <summary>
	/// IsDisactives is only Up (1); IsActives is 2 | 4 | 8 | 16 = 30, every phase but Up.
	/// </summary>
	IsDisactives= Up,
	IsActives	= (Over | Down | Drag | Stationary),
}
