using UnityEngine;

/// <summary>
/// Holds a reference to a debug label and nothing more.
/// </summary>
public class UnitDebug : MonoBehaviour
{
	public UILabel debugLabel = null;
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
}
