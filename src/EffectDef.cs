/// <summary>
/// Empty MonoBehaviour with no behaviour; nothing in the scenario model reads it.
/// </summary>
public class IActDef : UnityEngine.MonoBehaviour {
	// Use this for initialization
	void Start() {
	
	}
	
	// Update is called once per frame
	void Update() {
	
	}
}

public class IEffectDef : UnityEngine.MonoBehaviour {
	// Use this for initialization
	void Start() {
	
	}
	
	// Update is called once per frame
	void Update() {
	
	}
}
