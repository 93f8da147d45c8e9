/*
 * On OnRemoveScene, destroys the children one at a time, spaced by the delay, while holding the
 * scene-change lock that removal waits on.
 */
using UnityEngine;
using System.Collections;

public class TDSceneDestroyChildren : MonoBehaviour
{
	[SerializeField]
	private	float	_destroyDelay		= -1f;
	[SerializeField]
	private bool	_destroyOnRemove	= true;

	private IEnumerator OnRemoveScene()
	{
		if(_destroyOnRemove == true)
		{
			TDSceneManager.instance.LockSceneChange();

			Transform	trans	= this.transform;
			while(trans.childCount > 0)
			{
				Transform	child	= trans.GetChild(0);
				// Detaching the child first lowers childCount at once. Destroy only takes effect
				// at frame end, so without this GetChild(0) keeps returning the same child.
				child.transform.parent	= null;
				Destroy(child.gameObject);

				if(_destroyDelay > 0f)
				{
					yield return new WaitForSeconds(_destroyDelay);
				}

				if(_destroyDelay < 0f)
				{
					yield return 0;
				}
			}

			TDSceneManager.instance.UnlockSceneChange();
		}
	}
}
