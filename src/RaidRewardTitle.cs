/*
 * Holds a reference to a title UILabel; Start and Update are empty.
 */
using UnityEngine;

public class RaidRewardTitle : MonoBehaviour 
{
	public UILabel label;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
