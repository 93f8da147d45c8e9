/*
 * Empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class RaidOutbreak : MonoBehaviour {

	void Start () 
	{
	
	}
	
	void Update () 
	{
	}
}
