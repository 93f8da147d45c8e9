/*
 * Keeps the BoxCollider matched to its UILabel: Update marks it dirty when the text or pivot
 * changed since the last frame or the components were just fetched, and LateUpdate then sizes the
 * collider to the label's relative size and shifts its centre by the pivot offset. OnDisable drops
 * the cached components so they are fetched again on re-enable.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
[AddComponentMenu("TD/UI/TextColliderUpdater")]
public class UITextColliderUpdater : MonoBehaviour
{
	UILabel			_label		= null;
	BoxCollider		_collider	= null;
	string			_prevLabel	= null;
	UIWidget.Pivot	_prevPivot;
	bool			_isDirty	= false;

	void OnDisable() {
		_label		= null;
		_collider	= null;
	}

	void Update()
	{
		if (enabled == false || gameObject.active == false) {
			return;
		}

		if (_label == null) {
			_label		= GetComponent<UILabel>();
			_collider	= GetComponent<BoxCollider>();

			_isDirty	= true;
		} else {
			_isDirty = ( (_prevLabel != _label.text) || 
							(_prevPivot != _label.pivot) );
		}

		_prevLabel	= _label.text;
		_prevPivot	= _label.pivot;
	}

	void LateUpdate(){
		if(gameObject == null || _isDirty == false || enabled == false || gameObject.active == false) {
			return;
		}

		_isDirty = false;
		
		if (_collider != null) {
			Vector3	size	= _collider.size;
			Vector3	center	= _collider.center;
			Vector2	relSize = _label.relativeSize;
			Vector2	offset	= _label.pivotOffset;
			
			size.x = relSize.x;
			size.y = relSize.y;
			
			// Relative size (100, 20) with offset (0, 0) gives centre (50, -10).
			center.x = relSize.x * ( 0.5f + offset.x);
			center.y = relSize.y * (-0.5f + offset.y);
			
			_collider.size	 = size;
			_collider.center = center;
		}
	}
}
