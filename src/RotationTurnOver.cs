using UnityEngine;

/// <summary>
/// Runs in the editor too, so the counter-rotation can be seen while the scene is being edited.
/// </summary>
[ExecuteInEditMode]
public class RotationTurnOver : MonoBehaviour {
	
	public GameObject parent;
	
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 v = this.parent.transform.localEulerAngles;
		// Negates the parent angles so that the child cancels the carousel rotation.
		gameObject.transform.localEulerAngles = v * -1;
	}
}
