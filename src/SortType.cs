/// <summary>
/// ソートタイプ
/// </summary>
public enum SortType {
	
	/**時間順(降順)*/
	TimeDesc = 1,
	
	/**時間順(昇順)*/
	TimeAsc  = 2,
	
	/**レア順(降順)*/
	RareDesc = 3,
	
	/**レア順(昇順)*/
	RareAsc  = 4,
	
	/**コスト順(降順)*/
	CostDesc = 5,
	
	/**コスト順(昇順)*/
	CostAsc  = 6,
	
	/**レベル順(降順)*/
	LvDesc   = 7,
	
	/**レベル順(昇順)*/
	LvAsc    = 8,
	
	/**攻撃力順(降順)*/
	AtkDesc  = 9,
	
	/**攻撃力順(昇順)*/
	AtkAsc   = 10,
	
	/**体力順(降順)*/
	LifeDesc = 11,
	
	/**体力順(昇順)*/
	LifeAsc  = 12,
	
	/**クールタイム順(降順)*/
	CCDesc   = 13,
	
	/**クールタイム順(昇順)*/
	CCAsc    = 14,
	
	/**売却額順(降順)*/
	SellVmDesc = 15,
	
	/**売却額順(昇順)*/
	SellVmAsc  = 16,
	
	/**攻撃タイプ順(降順)*/
	AtkType = 17,
	
	/**スキルID順(昇順)*/
	SkillId = 18,
	
	/**キャラID順(昇順)*/
	UnitID  = 19,
}
