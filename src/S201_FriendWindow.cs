/*
 * Relays a yes or no answer to the receiver's OnCloseFriendWindow message. Both buttons are
 * disabled first, so further taps are ignored.
 */
using UnityEngine;

public class S201_FriendWindow : FadeWindow {
	[SerializeField] P003_Playing _reciever;
	[SerializeField] UIButton _yesButton;
	[SerializeField] UIButton _noButton;
	[SerializeField] public S106_TableItemWidget widget;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnClickYes()
	{
		_yesButton.isEnabled = false;
		_noButton.isEnabled = false;
		_reciever.SendMessage("OnCloseFriendWindow",Dialog.YES);
	}
	
	public void OnClickNo()
	{
		_yesButton.isEnabled = false;
		_noButton.isEnabled = false;
		_reciever.SendMessage("OnCloseFriendWindow",Dialog.No);
	}
}
