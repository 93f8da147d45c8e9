/*
 * Plain data holder with public item fields and no logic; unlike ProductItems it has an iconName
 * string instead of an iconType int.
 */
namespace ProtocolStruct
{
    public class WidgetItems
    {
		public int		itemId;			
		public int		isSetItem;		
		public int		category;		
		public int		buyType;		
		public int		buyPrice;		
		public string 	iconName;		
		public string 	itemName;		
		public string 	desc;	
		public string 	detailDesc;	
		public int		possessNum;		
	}
}
