using UnityEngine;

public class DamageNumber : MonoBehaviour
{
	public UISprite sprite = null;
	public Animation animation = null;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Receives one character of the value, such as "7" or "-".
	/// </summary>
	public void SetSpriteName(string name)
	{
		TDGameObjectUtility.ChangeSpriteName(sprite, name);
	}
}
