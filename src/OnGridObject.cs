using UnityEngine;

public class OnGridObject : MonoBehaviour
{
	/// <summary>
	/// Grid cell coordinates, not world units.
	/// </summary>
	public Vector2 gridPosition { get; set; }// Gridの位置

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
