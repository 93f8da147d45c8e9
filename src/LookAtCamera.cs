using UnityEngine;

/// <summary>
/// Billboard: every frame turns this object to the rotation of the target camera, so its face
/// stays toward the view. direction back turns it half round, showing its other side.
/// </summary>
public class LookAtCamera : MonoBehaviour
{
	public Camera target;
	public Vector3 direction = Vector3.forward;

	void LateUpdate()
	{
		if (target == null) {
			return;
		}
		Vector3 euler = target.transform.rotation.eulerAngles;
		if (Vector3.Dot(direction, Vector3.forward) < 0f) {
			euler.y += 180f;
		}
		transform.rotation = Quaternion.Euler(euler);
	}
}
