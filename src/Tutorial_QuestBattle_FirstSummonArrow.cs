/*
 * Positions and rotates a tutorial arrow. rotX, rotY and rotZ each read or overwrite one local
 * Euler angle and keep the other two, and MarkFrom moves the arrow to a point.
 */
using UnityEngine;

using P31RestKit;

public class Tutorial_QuestBattle_FirstSummonArrow : MonoBehaviour
{
	[SerializeField] private GameObject	_body;					///	物体本体

	/// Z軸の回転
	public float rotZ
	{
		get
		{
			// The getters read Euler degrees of this transform, as the
			// setters write Euler degrees on this transform.
			return transform.localRotation.eulerAngles.z;
		}
		set
		{
			// Rebuilding from all three angles keeps the untouched axes. Reads come back in 0 to
			// 360, so setting -90 later reads as 270.
			Vector3 rot	= transform.localRotation.eulerAngles;
			rot.z		= value;
			transform.localRotation = Quaternion.Euler(rot);
		}
	}

	/// X軸の回転
	public float rotX
	{
		get
		{
			return transform.localRotation.eulerAngles.x;
		}
		set
		{
			Vector3 rot	= transform.localRotation.eulerAngles;
			rot.x		= value;
			transform.localRotation	= Quaternion.Euler(rot);
		}
	}

	/// Y軸の回転
	public float rotY
	{
		get
		{
			return transform.localRotation.eulerAngles.y;
		}
		set
		{
			Vector3 rot = transform.localRotation.eulerAngles;
			rot.y		= value;
			transform.localRotation = Quaternion.Euler(rot);
		}
	}

	public void MarkFrom(Vector2 markPos)
	{
		// Only world x and y are replaced; z keeps its current value.
		Vector3 bonitaPos	= transform.position;
		bonitaPos.x			= markPos.x;
		bonitaPos.y			= markPos.y;
		transform.position	= bonitaPos;
	}
}
