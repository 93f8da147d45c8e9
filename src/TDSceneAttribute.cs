/*
 * Applies the activation state chosen in the inspector to this GameObject when CoBootScene
 * broadcasts OnPreStartScene, after OnAwakeScene and before OnStartScene.
 */
using UnityEngine;

[AddComponentMenu("TD/Scene/TDSceneAttribute")]
public class TDSceneAttribute : MonoBehaviour
{
	private enum Activate
	{
		None,
		Activate,
		ActivateRecursively,
		Disactivate,
		DisactivateRecursively
	}

	[SerializeField]
	private Activate	_activateOnStart	= Activate.ActivateRecursively;

	private void OnPreStartScene()
	{
		// None matches no case, so activation is left as it is.
		switch(_activateOnStart)
		{
		case Activate.Activate:

			this.gameObject.SetActive(true);
			break;

		case Activate.ActivateRecursively:

			this.gameObject.SetActiveRecursively(true);
			break;

		case Activate.Disactivate:

			this.gameObject.SetActive(false);
			break;

		case Activate.DisactivateRecursively:

			this.gameObject.SetActiveRecursively(false);
			break;

		}
	}
}
