/*
 * Holds one content entry for a table row; AddWidget fills a pooled widget with it and parents the
 * widget under this row.
 */
using UnityEngine;

public class TDUITableItem : MonoBehaviour
{
	private object _content;
	public int seqId;

	public virtual object content
	{
		set {
			_content = value;
		}
		
		get {
			return _content;
		}
	}
	
	public void AddWidget(TDUITableItemWidget widget) {
		widget.SetItemContent(content);
		widget.parent = null;
		widget.parent = gameObject;
	}
}
