/*
 * Plays the movie to completion, then changes to the menu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S129_Movie : MonoBehaviour
{
	private IEnumerator OnStartScene()
	{
		yield return TDSceneManager.instance.PlayMovie("movie_001.mp4", true);
		TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
	}


}
