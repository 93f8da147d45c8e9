/// <summary>
/// Data helpers of the quest screens.
/// </summary>
public static class TDGameDataManager
{
	/// <summary>
	/// The item a quest dropped: one of the item of that id, named from the item master.
	/// </summary>
	public static TDItemData dropItemWithID(int itemId)
	{
		return new TDItemData(itemId, 1);
	}
}
