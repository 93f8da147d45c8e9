/*
 * Animates the private-room entry and exit UI with iTween MoveBy. Entering shifts the header,
 * footer, several named views and the event banner by 10 units and moves the enter and leave
 * buttons down; leaving applies the opposite offsets, so one enter followed by one leave restores
 * the layout. Objects other than the serialized buttons are found by name on every call. The
 * button that will be pressed next is disabled when the transition starts and re-enabled by the
 * oncomplete callback named in its iTween hash.
 */
using UnityEngine;

public class S101_PrivateButton : MonoBehaviour
{
	[SerializeField]
	private GameObject PrivateRoom;
	
	[SerializeField]
	private GameObject LeaveButton;

	[SerializeField]
	private GameObject EnterButton;



	///////////////////////////////////////////////////////////////////////////////
	//
	//　プライベートルーム処理
	//
	//////////////////////////////////////////////////////////////////////////////
	public void HidePrivateRoomUI()
	{
		// Falls back to a lookup by name when no button was assigned in the inspector.
		if(EnterButton == null)
				EnterButton = GameObject.Find("EnterRoomButton");
		// Moves only the enter button up by 10, reusing the same completion callback that
		// re-enables it.
		iTween.MoveBy (EnterButton, iTween.Hash ("y", 10, "oncomplete", "OnCompEnterBtnAnimation"));
	}

	private void EnterThePrivateRoom()
	{
		// Entering is skipped while a protocol request is running.
		if( TDProtocolManager.isWorking )
		{
			return;
		}
		
		// The leave button stays disabled until its move completes and OnCompLeaveBtnAnimation
		// runs.
		UIButton btn = (UIButton)LeaveButton.GetComponent("UIButton");
		btn.isEnabled = false;
		
		iTween.MoveBy (LeaveButton, iTween.Hash ("y", -10, "easeType", "easeInOutExpo", "oncomplete", "OnCompLeaveBtnAnimation"));
		iTween.MoveBy (EnterButton, iTween.Hash ("y", -10, "easeType", "easeInOutExpo"));
		
		GameObject headerObj = GameObject.Find("01_Header");
		iTween.MoveBy(headerObj, iTween.Hash("y", 10, "easeType", "easeInOutExpo"));
		
		GameObject footerObj = GameObject.Find("02_Footer");
		iTween.MoveBy(footerObj, iTween.Hash("y", -10, "easeType", "easeInOutExpo"));
		
		GameObject viewNameObj = GameObject.Find("View_Name");
		iTween.MoveBy(viewNameObj, iTween.Hash("x", -10, "easeType", "easeInOutExpo"));
		
		GameObject viewIconObj = GameObject.Find("View_Icon");
		iTween.MoveBy(viewIconObj, iTween.Hash("x", -10, "easeType", "easeInOutExpo"));
		
		GameObject viewBattleObj = GameObject.Find("View_Battle");
		iTween.MoveBy(viewBattleObj, iTween.Hash("x", -10, "easeType", "easeInOutExpo"));
			
		GameObject EventBannerObj = GameObject.Find("EventBanner");
	  	iTween.MoveBy (EventBannerObj, iTween.Hash ("x", 10, "easeType", "easeInOutExpo"));
         
	}
	
	private void LeaveThePrivateRoom()
	{
		// Mirror of entering: the enter button is disabled until OnCompEnterBtnAnimation runs.
		UIButton btn = (UIButton)EnterButton.GetComponent("UIButton");
		btn.isEnabled = false;
		
		iTween.MoveBy (LeaveButton, iTween.Hash ("y", 10, "easeType", "easeInOutExpo"));
		iTween.MoveBy (EnterButton, iTween.Hash ("y", 10, "oncomplete", "OnCompEnterBtnAnimation"));
	
		GameObject headerObj = GameObject.Find("01_Header");
		// The return moves use iTween's default easing, unlike the exponential easing used when
		// entering.
		iTween.MoveBy(headerObj, iTween.Hash("y", -10));
		
		GameObject footerObj = GameObject.Find("02_Footer");
		iTween.MoveBy(footerObj, iTween.Hash("y", 10));
		
		GameObject viewNameObj = GameObject.Find("View_Name");
		iTween.MoveBy(viewNameObj, iTween.Hash("x", 10));
		
		GameObject viewIconObj = GameObject.Find("View_Icon");
		iTween.MoveBy(viewIconObj, iTween.Hash("x", 10));
		
		GameObject viewBattleObj = GameObject.Find("View_Battle");
		iTween.MoveBy(viewBattleObj, iTween.Hash("x", 10));
		
		GameObject EventBannerObj = GameObject.Find("EventBanner");
		iTween.MoveBy (EventBannerObj, iTween.Hash ("x", -10));
	}

	public void OnCompLeaveBtnAnimation()
	{
		// Stops any move still running on the button before re-enabling it.
		iTween.Stop( LeaveButton, "move" );
		
		UIButton btn = (UIButton)LeaveButton.GetComponent("UIButton");
		btn.isEnabled = true;
	}
	
	public void OnCompEnterBtnAnimation()
	{
		iTween.Stop( EnterButton, "move" );
		
		UIButton btn = (UIButton)EnterButton.GetComponent("UIButton");
		btn.isEnabled = true;
	}
}
