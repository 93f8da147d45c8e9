/*
 * Draws an immediate-mode GUI label about iTween and a button that opens its site.
 */
using UnityEngine;
 
/// <summary>
/// Info
/// Displays the iTween sample GUI label
/// </summary>
public class SampleInfo : MonoBehaviour{
	private void OnGUI (){
		GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
		// The horizontal group keeps the text and the link button on one row until EndHorizontal.
		GUILayout.BeginHorizontal();
			GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
			if(GUILayout.Button("http://itween.pixelplacement.com")){
				Application.OpenURL("http://itween.pixelplacement.com");
			}
		GUILayout.EndHorizontal();
	}
}
