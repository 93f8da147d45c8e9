/*
 * Quest condition window that fills its title, win and condition labels.
 */
using UnityEngine;

public class S201_ConditionWindow : FadeWindow
{
	[SerializeField]
	private UILabel		_titleLabel;
	[SerializeField]
	private UILabel		_winLabel;
	[SerializeField]
	private UILabel		_condLabel;
	[SerializeField]
	private UILabel		_debugLabel;
	
	public void SetLabel( string title, string win, string cond, string reward )
	{
		_titleLabel.text = title;
		_winLabel.text = win;
		_condLabel.text = cond;
		// The debug label is filled only in debug builds, and only when both the label and a
		// parent P001_LoadAsset exist.
		if( Debug.isDebugBuild )
		{
			P001_LoadAsset asset = NGUITools.FindInParents<P001_LoadAsset>(gameObject);
			if( asset != null && _debugLabel )
			{
				_debugLabel.text = asset.loadingLog;
			}
		}
	}
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
	}
}
