using UnityEngine;

/// <summary>
/// アイテムデータクラス
/// </summary>
public class TDItemData
{
	/// <summary>
	/// 所持アイテムIDと数 指定でアイテム作成
	/// </summary>
	/// <param name='itemId'>
	/// アイテムID.
	/// </param>
	/// <param name='itemCnt'>
	/// アイテム数.
	/// </param>
	public TDItemData( int itemId , int itemCnt )
	{
		this.itemId = itemId;
		this.itemCnt = itemCnt;
		// The master lookup is done once here; every property below reads through itemMap and
		// fails if the lookup returned null.
		this.itemMap = ItemMap.GetItem(this.itemId);
	}
	
	public TDItemData(ProtocolStruct.ItemInfo itemInfo)
	{
		this.itemId  = itemInfo.itemId;
		this.itemCnt = itemInfo.itemCnt;
		this.itemMap = ItemMap.GetItem(this.itemId);
	}
	
	/// <summary>
	/// TD設定 スキル獲得 reward Construct
	/// </summary>
	/// <param name="reward"></param>
	public TDItemData( ProtocolStruct.stageRewards reward )
	{
		// For stage rewards the reward field holds the item id.
		itemId  = reward.reward;
		itemCnt = reward.count;
		
		this.itemMap = ItemMap.GetItem(this.itemId);
	}
	
	/// <summary>
	/// アイテム固定ID
	/// </summary>
    public int itemId;

	/// <summary>
	/// アイテム所持数
	/// </summary>
	public int itemCnt;
	
	/// <summary>
	/// MasterData参照 ItemMap
	/// </summary>
	public ItemMap itemMap { get; private set; }
	
	/// <summary>
	///  アイテムの種類
	/// </summary>
	public TDItemType type
	{
		// Throws when the id has no master entry, since itemMap is then null.
		get{ return (TDItemType)itemMap.type;}
	}
	
	/// <summary>
	/// アイテム名
	/// </summary>
	public string name
	{
		get{ return itemMap.name; }
	}
	
	/// <summary>
	/// アイテムキャプション
	/// </summary>
	public string desc
	{
		get{return itemMap.desc;}
	}
	
	/// <summary>
    /// スキルアイテムの場合 SkillMapのIDが対応したものに変換する。
	/// </summary>
	public int value
	{
		// For skill items this holds a SkillMap id, which getSkillMap relies on.
		get{return itemMap.value;}
	}
	
	/// <summary>
	/// 開始日 
	/// </summary>
	public string startDate
	{
		get{return itemMap.startDate;}
	}
	
	/// <summary>
	/// 終了日
	/// 終了日設定なしなら NULL
	/// </summary>
	public string endDate
	{
		get{return itemMap.endDate;}
	}
	
	/// <summary>
	/// 交換可能フラグ 0:不可 1:可
	/// </summary>
	public int trade
	{
		get{return itemMap.trade;}
	}
	
	/// <summary>
	/// プレゼント可能フラグ 0:不可 1:可
	/// </summary>
	public int present
	{
		get{return itemMap.present;}
	}
	
	/// <summary>
	/// 売却価格
	/// </summary>
	public int sellVm
	{
		get{return itemMap.sellVm;}
	}
	
	/// <summary>
	/// TD設定 スキル事前確認用
	/// </summary>
	/// <returns></returns>
	public SkillMap getSkillMap(){
		// Non-skill items return null, so callers must check before using the result.
		if( type == TDItemType.Skill){
			var skill = SkillMap.GetSkill(value);
			return skill;
		}
		return null;
	}

	/// <summary>
	/// クローン生成.
	/// </summary>
	public object Clone()
	{
		// Shallow copy that shares the same itemMap instance.
		return this.MemberwiseClone();
	}
}
