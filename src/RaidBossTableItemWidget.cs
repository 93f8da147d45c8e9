/*
 * Row widget that hands its TDRaidBoss to a RaidBossDetail and forwards taps to the enclosing
 * Raid. SetItemContent and OnEnable both refresh the detail, and the Raid is found in Start.
 */
using UnityEngine;

public class RaidBossTableItemWidget : TDUITableItemWidget 
{
	private TDRaidBoss boss;
	private Raid _raid;

	[SerializeField]
	private RaidBossDetail detail;
	
	private bool reposition;
	
	void Start () 
	{
		_raid = NGUITools.FindInParents<Raid>(gameObject);

	}
	
	void Update () 
	{
	}
	
	public override void SetItemContent(object content)
	{
		// For content that is not a TDRaidBoss, this gives null, which SetData stores without
		// drawing anything.
		boss = content as TDRaidBoss;
		UpdateObject();
	}
	
	public void OnEnable()
	{
		//ここではまだ親が設定されてない
		UpdateObject();
	}
	
	public void UpdateObject()
	{
		detail.SetData(boss);
	}
	
	public void OnTap()
	{
		Debug.Log("RaidBossTableItemWidget::OnTap");
		_raid.OnSelectRaidBoss(boss);
	}
}
