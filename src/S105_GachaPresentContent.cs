/*
 * Shows one reward entry: it copies its reward data into the reward icon, value icon and name
 * label, then asks for a value-icon relayout now and again on the next Update.
 */
using UnityEngine;

public class S105_GachaPresentContent : MonoBehaviour
{
	[SerializeField]
	RewardIcons _rewardIcon;

	[SerializeField]
	ValueIcons _valueIcon;

	[SerializeField]	
	UILabel _valueLabel;

	TDRewardData _data;

	bool reposition;

	void Update(){

		if (reposition) {
			// The flag is cleared first so the deferred relayout runs once per refresh.
			reposition = false;
			_valueIcon.repositionNow = true;
		}

	}

	public void SetItemContent (TDRewardData content)
	{
		_data = content;
		UpdateObject ();
	}

	public void OnEnable ()
	{
		UpdateObject ();
	}

	public void UpdateObject ()
	{
		if (_data != null) {
			_rewardIcon.data = _data;
			_valueIcon.data = _data;
			_valueIcon.gameObject.SetActiveRecursively (true);
			_valueLabel.text = _data.GetFullName ();
			reposition = true;
			_valueIcon.repositionNow = true;
		}
		_rewardIcon.Reload ();
	}
}
