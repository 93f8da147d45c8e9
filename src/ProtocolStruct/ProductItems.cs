/*
 * Plain data holder with public item fields and no logic; the int flags and codes are kept as
 * received, with no checks or conversions.
 */
namespace ProtocolStruct
{
    public class ProductItems
    {
		public int		itemId;			
		public int		isSetItem;		
		public int		isRecommend;
        public int      category;
		public int		buyType;
        public int		buyPrice;		
		public int		iconType;		
		public string 	itemName;		
		public string 	desc;	
		public string 	detailDesc;	
		public int		possessNum;		
	}
}
