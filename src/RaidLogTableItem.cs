/*
 * Table row item for a raid log entry; content passes straight through.
 */
using UnityEngine;

public class RaidLogTableItem : TDUITableItem
{
	public override object content {
		get {
			return base.content;
		}
		set {
			base.content = value;
		}
	}
}
