/*
 * In every LateUpdate, moves this object to the target widget's pivot-corrected local position
 * plus _offset.
 */
using UnityEngine;

public class SnapTarget : MonoBehaviour {

	public Vector3 _offset;
	public UIWidget _target;
	
	// Use this for initialization
	void Start () {
	}
	
	void LateUpdate () {
		gameObject.transform.localPosition = getFitPoint() + _offset;
	}
	
	Vector3 getFitPoint() {
		Vector3 point = _target.gameObject.transform.localPosition;
		Vector3 scale = _target.gameObject.transform.localScale;
		Vector2 pivot = _target.pivotOffset;
		
		// The pivot offset is multiplied by the widget's localScale.
		point.x += scale.x * pivot.x;
		point.y += scale.y * pivot.y;
		
		return point;
	}
}
