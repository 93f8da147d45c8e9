/*
 * Declares a ranking-specific subclass of UIDraggablePanel that adds no members.
 */
using UnityEngine;

public class S107_002_RankingDragList : UIDraggablePanel {
	
}
