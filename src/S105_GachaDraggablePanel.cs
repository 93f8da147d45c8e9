using UnityEngine;

/// <summary>
/// The gacha menu's horizontal list. RecenterIndex springs it onto the index-th menu button (the
/// footer's carousel calls it when it centres on a pack), and sGachaDraggablePanelPosX keeps the
/// position it was last centred at, so a rebuilt menu opens there.
/// </summary>
public class S105_GachaDraggablePanel : UIDraggablePanel
{
	public static float sGachaDraggablePanelPosX = 0f;

	public void RecenterIndex(int index)
	{
		UITable table = GetComponentInChildren<UITable>();
		if (table == null || panel == null) return;
		var buttons = table.children;
		if (index < 0 || index >= buttons.Count) return;

		// The panel's centre, in the coordinates of the panel's parent.
		Transform dt = panel.cachedTransform;
		Vector4 clip = panel.clipRange;
		Vector3 localCenter = dt.localPosition;
		localCenter.x += clip.x;
		localCenter.y += clip.y;
		Vector3 worldCenter = dt.parent.TransformPoint(localCenter);

		Vector3 offset = dt.InverseTransformPoint(buttons[index].position) - dt.InverseTransformPoint(worldCenter);
		if (scale.x == 0f) offset.x = 0f;
		if (scale.y == 0f) offset.y = 0f;
		if (scale.z == 0f) offset.z = 0f;

		Vector3 target = dt.localPosition - offset;
		sGachaDraggablePanelPosX = target.x;
		SpringPanel.Begin(gameObject, target, 8f);
	}
}
