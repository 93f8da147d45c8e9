using UnityEngine;

/// <summary>
/// シーンマネージャ: windows opened over the current scene.
/// </summary>
public partial class TDSceneManager
{
	/// <summary>
	/// Opens a window of the given type over the current scene and returns its controller. A
	/// SECOND_WINDOW is a DialogController on a new object under the scene manager; the caller
	/// destroys its game object when it is done with it.
	/// </summary>
	public MonoBehaviour OpenScene(TDSceneType type)
	{
		switch (type)
		{
			case TDSceneType.SECOND_WINDOW:
			{
				var go = new GameObject("SecondWindow");
				go.transform.parent = this.transform;
				go.layer = this.gameObject.layer;
				return go.AddComponent<DialogController>();
			}
			default:
				return null;
		}
	}
}
