/*
 * Shows an integer as up to two digit sprites: SetValue sets a sprite name for each digit and
 * shows the tens sprite only above 9, and Update re-applies that visibility every frame from the
 * stored value.
 */
using UnityEngine;

public class BitmapNumber
	: MonoBehaviour 
{
	[SerializeField] private UISprite _number001;
	[SerializeField] private UISprite _number010;
	
	private int _value;
	

	void Start () 
	{
	}
	
	void Update () 
	{
		if(_value > 9){
			_number010.gameObject.SetActiveRecursively(true);
			
		}
		else{
			_number010.gameObject.SetActiveRecursively(false);
		}
		_number001.gameObject.SetActiveRecursively(true);
	}
	
	public void SetValue(int value)
	{
		_value = value;
		if(value > 9){
			_number010.gameObject.SetActiveRecursively(true);
			// Only the last two digits appear, so 123 shows as 23: (123 % 100) / 10 = 2 here and
			// 123 % 10 = 3 below.
			int n = (value%100)/10;
			_number010.spriteName = "icon_cost_number_" + n.ToString();
		}
		else{
			_number010.gameObject.SetActiveRecursively(false);
		}
		_number001.gameObject.SetActiveRecursively(true);
		int n1 = value%10;
		_number001.spriteName = "icon_cost_number_" + n1.ToString();
	}
}
