using UnityEngine;

public class TDFrontScreen : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Keeps this object alive across scene loads.
		DontDestroyOnLoad( gameObject );
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
