/*
 * Plain data holder with public item fields and no logic; flags such as isSetItem are ints, not
 * bools.
 */
namespace ProtocolStruct
{
    public class PossessedItems
    {
		public int		itemId;			
		public int		isSetItem;		
		public int		category;
		public int		iconType;		
		public string 	itemName;		
		public string 	desc;	
		public string 	detailDesc;	
		public int		possessNum;		
	}
}
