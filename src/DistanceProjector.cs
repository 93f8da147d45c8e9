/*
 * Each frame, places this object depth units beyond its target on the line from the camera, copies
 * the target's rotation and scales the object by the ratio of the new distance to the old, so it
 * keeps the target's apparent size, all per axis.
 */
using UnityEngine;

[AddComponentMenu("TD/UI/DistanceProjector")]
[ExecuteInEditMode]
public class DistanceProjector : MonoBehaviour
{
	public Camera viewCamera;
	public GameObject target;
	Transform _transform;
	public float depth = 1000.0f;
	public Vector3 position = Vector3.one;
	public Vector3 scale = Vector3.one;
	public Vector3 rotation = Vector3.one;
	
	void OnEnable()
	{
		_transform = transform;
	}
	
	void Update ()
	{
		if (viewCamera == null || target == null)
			return;
		
		var targetPosition = target.transform.position;
		var viewCameraPosition = viewCamera.transform.position;
		var direction = Vector3.Normalize(viewCameraPosition - targetPosition);
		var distance = Vector3.Distance(viewCameraPosition, targetPosition);
		// The direction points from target to camera, so subtracting it moves the point away from
		// the camera.
		var virtualPosition = targetPosition - direction * depth;

		// On every axis below, a zero factor leaves the current value as it is and any other
		// factor multiplies the derived value.
		var p = transform.position;
		if (position.x != 0) p.x =  position.x * virtualPosition.x;
		if (position.y != 0) p.y =  position.y * virtualPosition.y;
		if (position.z != 0) p.z =  position.z * virtualPosition.z;
		transform.position = p;

		var r = transform.rotation.eulerAngles;
		var targetRotation = target.transform.rotation.eulerAngles;
		if (rotation.x != 0) r.x = rotation.x * targetRotation.x;
		if (rotation.y != 0) r.y = rotation.y * targetRotation.y;
		if (rotation.z != 0) r.z = rotation.z * targetRotation.z;
		transform.rotation = Quaternion.Euler(r);
		
		// Example: depth 1000 and distance 500 give rate (1000 + 500) / 500 = 3.
		var rate = (depth + distance) / distance;
		var s = transform.localScale;
		if (scale.x != 0) s.x = scale.x * rate;
		if (scale.y != 0) s.y = scale.y * rate;
		if (scale.z != 0) s.z = scale.z * rate;
		transform.localScale = s;
	}
}
