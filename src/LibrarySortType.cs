/// <summary>
/// Library sort keys, mostly in descending/ascending pairs; CardId stands alone.
/// </summary>
public enum LibrarySortType
{
	CardId,
	CreatedTimeDesc,
	CreatedTimeAsc,
	RarityDesc,
	RarityAsc,
	CostDesc,
	CostAsc,
	MaxLvDesc,
	MaxLvAsc,
	AttackDesc,
	AttackAsc,
	HitPointDesc,
	HitPointAsc,
}
