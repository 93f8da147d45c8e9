/*
 * Each LateUpdate sets the sliced sprite's scale to the widget bounds of _parent plus _padding on
 * each side, e.g. bounds 200x50 with padding (10, 5) give (220, 60). Update fetches the sprite
 * lazily and OnDisable drops it, so nothing is resized until Update has run.
 */
using UnityEngine;

[RequireComponent(typeof(UISlicedSprite))]
[ExecuteInEditMode]
[AddComponentMenu("TD/UI/UISpriteScaleFiller")]
public class UISpriteScaleFiller : MonoBehaviour
{
	UISlicedSprite			_sprite	= null;
	public Transform		_parent	= null;
	public Vector2			_padding = Vector2.zero;
	
	void OnDisable() {
		_sprite = null;
	}

	void Update()
	{
		if (enabled == false || gameObject.active == false) {
			return;
		}
		
		if (_sprite == null) {
			_sprite = GetComponent<UISlicedSprite>();
		}
	}

	void LateUpdate(){
		if( gameObject == null ||	_parent == null || enabled == false || gameObject.active == false) {
			return;
		}

		if (_sprite != null) {
			Bounds	bounds	= NGUIMath.CalculateRelativeWidgetBounds(_parent);
			Vector3	scale	= transform.localScale;
			scale.x = bounds.size.x  + _padding.x * 2;
			scale.y = bounds.size.y  + _padding.y * 2;
			transform.localScale = scale;
		}
	}
}
