/*
 * Adds the my-page scene through the scene manager when this object starts.
 */
using UnityEngine;

public class TDRootScene :  MonoBehaviour 
{
	void Start()
	{
		TDSceneManager.instance.AddScene(TDSceneId.S102_MyPage);
	}
}
