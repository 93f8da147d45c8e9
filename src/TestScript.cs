using UnityEngine;

public class TestScript : MonoBehaviour {
	
	private string showLabel = "init";

	// Use this for initialization
	void Start () {
	
	}
	
	void OnGUI()
	{
		// Draws showLabel in a fixed 200 by 200 box at the top left of the screen.
		GUI.TextArea(new Rect(0, 0, 200, 200), showLabel);
	}
	
	// Update is called once per frame
	void Update () {
	
	    if(Input.inputString != null && Input.inputString.Length > 0)
		{
			
		}
	}
}
