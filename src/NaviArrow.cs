using UnityEngine;

/// <summary>
/// チュートリアルの指差し矢印. The object follows chaseTarget (or stays where MarkObject or a
/// tween put it), and the arrow child stands far units away from that point in the direction
/// rotZ, pointing at it (Mode.To) or away from it (Mode.From).
/// </summary>
public class NaviArrow : MonoBehaviour
{
	public enum Mode
	{
		To,
		From,
	}

	private const float DefaultFar = 50f;
	private const float DefaultArrowSize = 100f;

	[SerializeField] private Transform _arrow;

	// Set by the tutorial's code, never by the scene.
	[System.NonSerialized] public Transform chaseTarget;
	public float far = DefaultFar;
	public float rotZ = 0f;
	public Vector3 offset = Vector3.zero;
	public float arrowSize = DefaultArrowSize;
	public Mode mode = Mode.To;

	public void ResetParamaters()
	{
		chaseTarget = null;
		far = DefaultFar;
		rotZ = 0f;
		offset = Vector3.zero;
		arrowSize = DefaultArrowSize;
		mode = Mode.To;
	}

	public void ShowArrow()
	{
		if (!gameObject.active) {
			gameObject.SetActiveRecursively(true);
		}
		UpdateArrow();
	}

	/// <summary>
	/// immediate is kept from the art's fade; nothing fades here, so both hide at once.
	/// </summary>
	public void HideArrow(bool immediate = false)
	{
		gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Points at a fixed spot (local to the arrow's parent) instead of an object.
	/// </summary>
	public void MarkObject(Vector2 position, float rotZ, float far)
	{
		chaseTarget = null;
		this.rotZ = rotZ;
		this.far = far;
		transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
		UpdateArrow();
	}

	void LateUpdate()
	{
		UpdateArrow();
	}

	private void UpdateArrow()
	{
		if (chaseTarget != null) {
			transform.position = chaseTarget.position;
			transform.localPosition += offset;
		}
		if (_arrow == null) {
			return;
		}
		// rotZ 0 puts the arrow above the point, pointing down at it; 180 puts it below.
		float rad = rotZ * Mathf.Deg2Rad;
		Vector3 dir = new Vector3(-Mathf.Sin(rad), Mathf.Cos(rad), 0f);
		_arrow.localPosition = dir * far;
		_arrow.localEulerAngles = new Vector3(0f, 0f, mode == Mode.To ? rotZ : rotZ + 180f);
		_arrow.localScale = Vector3.one * (arrowSize / DefaultArrowSize);
	}
}
