// Stand-in for NGUI's drag-and-drop example scripts: DragDropRoot (where a dragged item is parented
// while it moves) and DragDropContainer (marks an object that accepts a drop).
using UnityEngine;

public class DragDropRoot : MonoBehaviour
{
	static public Transform root;

	void Awake() { root = transform; }

	void OnDestroy() { if (root == transform) root = null; }
}

public class DragDropContainer : MonoBehaviour
{
}
