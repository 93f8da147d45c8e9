using UnityEngine;

/// <summary>
/// Holds a mesh renderer and box collider, both set in the inspector or through these properties.
/// </summary>
public class TextureSprite : MonoBehaviour
{
	[SerializeField]
	private MeshRenderer _meshRenderer = null;
	[SerializeField]
	private BoxCollider	_boxCollider = null;

	public MeshRenderer meshRenderer
	{
		get { return _meshRenderer; }
		set { _meshRenderer = value; }
	}

	public BoxCollider boxCollider
	{
		get { return _boxCollider; }
		set { _boxCollider = value; }
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
