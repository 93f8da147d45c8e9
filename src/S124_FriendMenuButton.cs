/*
 * When clicked, sets the shared dialog's function mode to the type configured on this button.
 */
using UnityEngine;


public class S124_FriendMenuButton : MonoBehaviour {

	public S124_Friend_FuncType type;
	public S124_Friend_Dialog dialog;


	public void OnClick()
	{
		dialog.type = type;
	}
}
