/*
 * Shows one reward: its icon, value icons and full name. UpdateObject fills them from the stored
 * TDRewardData and asks the value icons to reposition now, then again on the next Update through
 * the reposition flag. _rewardIcon is reloaded even when no data is set.
 */
using UnityEngine;

public class RaidRewardContent : MonoBehaviour 
{
	
	[SerializeField]
	private RewardIcons _rewardIcon;
	
	[SerializeField]
	private ValueIcons _valueIcon;
	
	[SerializeField]
	private UILabel _valueLabel;
		
	private TDRewardData _data;
	private bool reposition;
	
	void Update () 
	{
		
		if (reposition)
		{
			reposition = false;
			_valueIcon.repositionNow = true;
		}
	}
	
	public void SetItemContent(TDRewardData content)
	{
		_data = content;
		UpdateObject();
	}
	
	public void OnEnable()
	{
		UpdateObject();
	}
	
	public void UpdateObject()
	{
		if (_data != null)
		{
			_rewardIcon.data = _data;
			
			_valueIcon.data = _data;
			_valueIcon.gameObject.SetActiveRecursively(true);
			
			_valueLabel.text = _data.GetFullName();
			
			reposition = true;
			
			_valueIcon.repositionNow = true;
		}
		_rewardIcon.Reload();
	}
}
