/*
 * Holds a reward type that starts as VM; its Start, Update and Remove methods do nothing.
 */
using UnityEngine;

[AddComponentMenu("OlympusBattle/DropItemContent")]
public class S201_DropItemContent : MonoBehaviour
{
	private RewardType reward = RewardType.VM;

	//-----------------------------------------------------
	// MonoBehaviour
	//-----------------------------------------------------
	void Start()
	{
	}
	
	void Update()
	{
	}

	private void Remove()
	{
	}
}
