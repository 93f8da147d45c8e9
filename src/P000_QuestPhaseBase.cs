using UnityEngine;
using System.Collections;

public class P000_QuestPhaseBase : MonoBehaviour
{
	/// <summary>Quest 下の生コンポーネント</summary>
	protected S201_Quest _s201_Quest;

	// Use this for initialization
	void Start()
	{
		// Set in Start, so it is null until the first frame; a subclass with its own Start hides
		// this one.
		_s201_Quest = gameObject.GetComponent<S201_Quest>();
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	/// <summary>
	/// Waits for a left click or tap that begins after the coroutine starts; a press in the frame
	/// it starts ends it at once.
	/// </summary>
	protected IEnumerator CoWaitForKey()
	{
		while (true)
		{
			if (Input.GetMouseButtonDown(0))
			{
				break;
			}
			yield return 0;
		}
	}
}
