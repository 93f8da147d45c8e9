/*
 * Base for pooled row widgets: subclasses render content in SetItemContent, and assigning parent
 * reparents the widget keeping its local transform and the parent's layer and activates it, while
 * null deactivates it.
 */
using UnityEngine;

public abstract class TDUITableItemWidget : MonoBehaviour
{
	private GameObject _parent = null;

	public GameObject parent {
		set {
			_parent = value;
			if(_parent != null) {
				Transform t = transform;
				Vector3 pos = t.localPosition;
				Quaternion rot = t.localRotation;
				Vector3 scale = t.localScale;
				t.parent = _parent.transform;
				t.localPosition = pos;
				t.localRotation = rot;
				t.localScale = scale;
				gameObject.layer = _parent.layer;
				gameObject.SetActiveRecursively(true);
			} else {
				gameObject.SetActiveRecursively(false);
			}
		}
		get {
			return _parent;
		}
	}

	public abstract void SetItemContent(object content);
}
