/*
 * Shows a supplied string in the name label.
 */
using UnityEngine;

[AddComponentMenu("OlympusBattle/ItemDetail")]
public class S201_ItemDetail : MonoBehaviour
{
	[SerializeField] UILabel _name;
	
	public void name(string str)
	{
		_name.text = str;
	}
}
