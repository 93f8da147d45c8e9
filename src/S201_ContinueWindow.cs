/*
 * Continue prompt that shows the orb count and reports the choice by sending OnCloseContinueWindow
 * with YES or No to the playing scene.
 */
using UnityEngine;

public class S201_ContinueWindow : FadeWindow
{
	[SerializeField]
	private P003_Playing		_reciever;
	[SerializeField]
	private UILabel				_orbLabel;
	[SerializeField]
	private UIButton			_continueButton;
	[SerializeField]
	private UIButton			_retireButton;
	
	private int						_orbCount;
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
		// Continue is enabled only while the count from SetOrb is above zero, so zero or negative
		// counts leave only Retire.
		if( _orbCount > 0 )
		{
			_continueButton.isEnabled = true;
		}
		else
		{
			_continueButton.isEnabled = false;
		}
	}
	
	public void SetOrb( int orb )
	{
		_orbLabel.text = "所持寶珠數：" + orb.ToString()+"個";
		_orbCount = orb;
	}
	
	public void OnClickContinue()
	{
		_reciever.SendMessage("OnCloseContinueWindow", Dialog.YES);
	}
	
	public void OnClickRetire()
	{
		_reciever.SendMessage("OnCloseContinueWindow", Dialog.No);
	}
}
