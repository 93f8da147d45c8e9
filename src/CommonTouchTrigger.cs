/*
 * Touch events by name; None is 0, the rest follow in order.
 */
using UnityEngine;


public enum CommonTouchTrigger{
	None,
	OnOver,
	OnDown,
	OnUp,
	OnDrag,
	OnDrop,
	OnStationary,
	OnOut,
	OnCanceled,
	OnTap,
	OnDoubleTap,
}
