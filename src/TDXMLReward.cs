/*
 * Reward element data: pivot, id, count and reward type, which defaults to VM.
 */
using UnityEngine;


public class TDXMLReward : TDXMLItem
{
	public UIWidget.Pivot pivot;
	public int id;
	public int count;
	public RewardType type = RewardType.VM;
}
