/*
 * Hides the header, footer and NaviCharacter when the credit scene starts.
 */
using UnityEngine;

public class S128_Credit : MonoBehaviour
{
	private void OnStartScene()
	{
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		
		NaviCharacter navi = NaviCharacter.main;
		navi.HideCharacter(NaviCharacter.Position.None, true);
	}
}
