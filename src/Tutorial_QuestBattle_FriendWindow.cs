/*
 * Tutorial friend prompt whose Yes and No buttons start disabled. OnClickYes disables both again
 * and sends OnCloseFriendWindow with Dialog.YES to the assigned component.
 */
using UnityEngine;

public class Tutorial_QuestBattle_FriendWindow : FadeWindow
{
	[SerializeField] private Tutorial_QuestBattle_P003_Playing _reciever;
	[SerializeField] private UIButton	_yesButton;
	[SerializeField] private UIButton	_noButton;

	[SerializeField]
	public S106_TableItemWidget			widget;

	public UIButton yesButton { get{ return _yesButton; } }
	public UIButton noButton { get{ return _noButton; } }

	private void Start() {
		_yesButton.isEnabled = false;
		_noButton.isEnabled = false;
	}
	
	private void Update() {
	}
	
	public void OnClickYes()
	{
		// Disabling both buttons first stops a second tap from sending the message again.
		_yesButton.isEnabled = false;
		_noButton.isEnabled = false;
		_reciever.SendMessage( "OnCloseFriendWindow", Dialog.YES );
	}
}
