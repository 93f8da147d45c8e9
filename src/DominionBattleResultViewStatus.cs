/*
 * Shows a battle result on four labels: BP gained now, BP gained today, total BP, and the reward
 * amount inside a fixed text format.
 */
using UnityEngine;

public class DominionBattleResultViewStatus : MonoBehaviour
{
	[SerializeField] private UILabel _label_getBP_Now;
	[SerializeField] private UILabel _label_GetBP_Today;
	[SerializeField] private UILabel _label_HasBP;
	[SerializeField] private UILabel _label_Reward;
	
	public void SetLabelValue(DominionBattleResultBootParam param)
	{
		_label_getBP_Now.text = param.getBpNow.ToString(); 
		_label_GetBP_Today.text = param.getBpToday.ToString();
		_label_HasBP.text = param.totalBP.ToString();
		_label_Reward.text = string.Format("{0}金幣", param.getVM);
	}
}
