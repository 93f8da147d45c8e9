using UnityEngine;

/// <summary>
/// Footer of the gacha menu holding the card pack carousel. scrollEnable switches its dragging on
/// and off while a confirm or detail panel is in front; sCenterCardPackIndex is the pack the
/// carousel is centred on.
/// </summary>
public class S105_GachaFooter : MonoBehaviour
{
	public static int sCenterCardPackIndex = 0;

	private bool _scrollEnable = true;

	public bool scrollEnable
	{
		get { return _scrollEnable; }
		set
		{
			_scrollEnable = value;
			foreach (UIDraggablePanel panel in GetComponentsInChildren<UIDraggablePanel>(true))
			{
				panel.enabled = value;
			}
		}
	}
}
