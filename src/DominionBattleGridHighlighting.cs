/*
 * Destroys its own GameObject at the next animation loop end, once isDestroy is set.
 */
using UnityEngine;

public class DominionBattleGridHighlighting : MonoBehaviour
{
	public bool isDestroy
	{
		get;
		set;
	}
	private void Awake()
	{
		isDestroy = false;
	}

	private void OnAnimationLoopEnd()
	{
		if (isDestroy)
		{
			Destroy(gameObject);
		}
	}
}
